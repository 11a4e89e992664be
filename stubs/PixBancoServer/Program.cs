// Stand-in for a bank's PIX API: starts ServidorPixBanco on the prefix given as the first argument or in
// appSettings "PixBancoServer.Prefixo" (default http://127.0.0.1:8095/pix/homologacao/, the homologation baseUrl
// of MelbeTro.Application/EmissorSettings/Bancos/041.json), accepting the clients "id:segredo;..." given as the second argument or
// in appSettings "PixBancoServer.Clientes".
using System;
using System.Configuration;
using System.Linq;
using System.Threading;

namespace PixBancoServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["PixBancoServer.Prefixo"] ?? "http://127.0.0.1:8095/pix/homologacao/";
            string clientes = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["PixBancoServer.Clientes"] ?? "";
            using (var servidor = new ServidorPixBanco(prefixo, clientes.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Split(new[] { ':' }, 2)).ToDictionary(c => c[0], c => c.Length > 1 ? c[1] : "")))
            {
                servidor.Iniciar();
                Console.WriteLine("PixBancoServer atendendo em " + prefixo);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
