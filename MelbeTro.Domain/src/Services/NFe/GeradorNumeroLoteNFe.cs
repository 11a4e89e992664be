using System;
using System.Threading;

namespace MelbeTro.Domain.Services.NFe
{
    public static class GeradorNumeroLoteNFe
    {
        private static int _ultimo;

        /// <summary>
        /// Número do lote de envio (idLote), tirado da hora com milissegundos (HHmmssfff) e sempre
        /// maior que o último gerado neste processo.
        /// </summary>
        public static int Gerar()
        {
            int numero = int.Parse(DateTime.Now.ToString("HHmmssfff"));
            int anterior;
            do
            {
                anterior = _ultimo;
                if (numero <= anterior)
                    numero = anterior + 1;
            } while (Interlocked.CompareExchange(ref _ultimo, numero, anterior) != anterior);
            return numero;
        }
    }
}
