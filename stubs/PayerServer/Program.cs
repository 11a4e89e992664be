// Stand-in for the Payer agent (a card terminal's local service): starts ServidorPayer on the prefix given as the first
// argument (default http://localhost:6060/, where the PDV's PayerPagamentoAppService calls Client/Request and Client/Response).
using System;
using System.Threading;

namespace PayerServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : "http://localhost:6060/";
            using (var servidor = new ServidorPayer(prefixo))
            {
                servidor.Iniciar();
                Console.WriteLine("PayerServer atendendo em " + prefixo);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
