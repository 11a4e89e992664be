// Stand-in for the MailGun HTTP API: starts ServidorMailGun on the prefix given as the first argument (default
// http://127.0.0.1:8092/v3/, the address appSettings MailGun.UrlBase points at), writing each message it accepts
// into the folder given as the second argument, if any.
using System;
using System.Threading;

namespace MailGunServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : "http://127.0.0.1:8092/v3/";
            using (var servidor = new ServidorMailGun(prefixo, args.Length > 1 ? args[1] : null))
            {
                servidor.Iniciar();
                Console.WriteLine("MailGunServer atendendo em " + prefixo);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
