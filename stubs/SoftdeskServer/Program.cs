// Stand-in for the Softdesk help-desk API: starts ServidorSoftdesk on the prefix given as the first argument
// (default http://127.0.0.1:8094/, whose api/api.php/ and modulos/incidente/api.php appSettings Softdesk.UrlApi and
// Softdesk.UrlIncidente point at). Clients and branches are registered with POST api/api.php/cliente and .../filial.
using System;
using System.Threading;

namespace SoftdeskServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : "http://127.0.0.1:8094/";
            using (var servidor = new ServidorSoftdesk(prefixo))
            {
                servidor.Iniciar();
                Console.WriteLine("SoftdeskServer atendendo em " + prefixo);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
