// Stand-in for the Octadesk help-desk API: starts ServidorOctadesk on the prefix given as the first argument
// (default http://127.0.0.1:8093/api/, the address appSettings Octadesk.UrlBase points at).
using System;
using System.Threading;

namespace OctadeskServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : "http://127.0.0.1:8093/api/";
            using (var servidor = new ServidorOctadesk(prefixo))
            {
                servidor.Iniciar();
                Console.WriteLine("OctadeskServer atendendo em " + prefixo);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
