// Stand-in for the SEFAZ NF-e/NFC-e web services: starts ServidorSefaz on the prefix given as the
// first argument or in appSettings "SefazServer.Prefixo" (default http://127.0.0.1:8091/nfe/), the
// address the ERP's and the PDV's appSettings NFe.UrlBase point at.
using System;
using System.Configuration;
using System.Threading;

namespace SefazServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["SefazServer.Prefixo"] ?? "http://127.0.0.1:8091/nfe/";
            using (var servidor = new ServidorSefaz(prefixo))
            {
                servidor.Iniciar();
                Console.WriteLine("SefazServer atendendo em " + prefixo);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
