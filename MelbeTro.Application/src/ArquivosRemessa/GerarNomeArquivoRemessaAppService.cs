using System;
using MelbeTro.Helpers;

namespace MelbeTro.Application.ArquivosRemessa
{
    /// <summary>
    /// Name of a remittance file when the boleto definition names none. Sicredi (748) asks for the
    /// beneficiary code (5 digits), the month (1 to 9, O, N, D) and the day; the other banks get
    /// "CB" followed by the day, month and year.
    /// </summary>
    public class GerarNomeArquivoRemessaAppService
    {
        public string GerarNomeArquivoRemessa(string codigoBanco, string contaCorrente)
        {
            var hoje = DateTime.Now;

            if (codigoBanco == "748")
            {
                var conta = (contaCorrente.RetornaNumeros() ?? "").PadLeft(5, '0');
                var mes = hoje.Month < 10 ? hoje.Month.ToString() : "OND".Substring(hoje.Month - 10, 1);
                return conta.Substring(conta.Length - 5) + mes + hoje.ToString("dd");
            }

            return "CB" + hoje.ToString("ddMMyy");
        }
    }
}
