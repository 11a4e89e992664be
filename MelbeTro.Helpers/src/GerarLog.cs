using System;
using System.IO;

namespace MelbeTro.Helpers
{
    /// <summary>Text logs of the application, one file per log name and day, under the Log folder of the program.</summary>
    public static class GerarLog
    {
        public static void Escreverlog(string mensagem)
        {
            Escreverlog("Log", mensagem);
        }

        /// <summary>A line of the general log about one record, identified by its id.</summary>
        public static void Escreverlog(string mensagem, long codigoRegistro)
        {
            Escreverlog("Log", "[" + codigoRegistro + "] " + mensagem);
        }

        public static void Escreverlog(string nomeLog, string mensagem)
        {
            var pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            Directory.CreateDirectory(pasta);
            var arquivo = Path.Combine(pasta, nomeLog + "_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            File.AppendAllText(arquivo, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + mensagem + Environment.NewLine);
        }
    }
}
