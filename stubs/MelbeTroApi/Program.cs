// Starts the stand-in for the ERP's web API (see ServidorApi.cs) on the loopback prefix of App.config's PrefixoApi,
// with the MongoDB stand-in on the loopback port of MongoDbConexao (the Mongo repositories' server). The database of
// BancoDadosMelbeTro is created from MelbeTroContext's model when missing, and gets the functions its SQL calls.
using System;
using System.Configuration;
using System.Threading;
using MelbeTro.Data.Context;

namespace MelbeTroApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var contexto = new MelbeTroContext())
            {
                contexto.Database.CreateIfNotExists();
                FuncoesBancoDados.Criar(contexto);
            }

            var prefixo = ConfigurationManager.AppSettings["PrefixoApi"];
            var horas = double.Parse(ConfigurationManager.AppSettings["HorasValidadeToken"] ?? "12", System.Globalization.CultureInfo.InvariantCulture);
            using (new MongoServer.ServidorMongo(new Uri(ConfigurationManager.AppSettings["MongoDbConexao"]).Port))
            using (var servidor = new ServidorApi(prefixo, TimeSpan.FromHours(horas)))
            {
                servidor.Iniciar();
                Console.WriteLine("API do ERP ouvindo em " + prefixo + " (Ctrl+C encerra)");
                var fim = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; fim.Set(); };
                fim.WaitOne();
            }
        }
    }
}
