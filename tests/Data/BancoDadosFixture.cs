using System;
using System.Configuration;
using MelbeTro.Data.Context;
using MongoServer;
using Xunit;

namespace MelbeTro.Tests.Data
{
    /// <summary>
    /// Shared by every test that reaches the databases: a fresh PostgreSQL database (the one App.config's
    /// BancoDadosMelbeTro names) created from MelbeTroContext's model with the functions of FuncoesBancoDados.sql, and
    /// the MongoDB stand-in listening on the loopback port that App.config's MongoDbConexao names. Use it with
    /// [Collection("BancoDados")]; the tests of that collection run one at a time.
    /// </summary>
    public class BancoDadosFixture : IDisposable
    {
        public ServidorMongo Mongo { get; private set; }

        public BancoDadosFixture()
        {
            using (var contexto = new MelbeTroContext())
            {
                if (contexto.Database.Exists())
                    contexto.Database.Delete();
                contexto.Database.Create();
                FuncoesBancoDados.Criar(contexto);
            }

            Mongo = new ServidorMongo(new Uri(ConfigurationManager.AppSettings["MongoDbConexao"]).Port);
        }

        public void Dispose()
        {
            Mongo.Dispose();
            using (var contexto = new MelbeTroContext())
                contexto.Database.Delete();
        }
    }

    [CollectionDefinition("BancoDados")]
    public class BancoDadosColecao : ICollectionFixture<BancoDadosFixture>
    {
    }
}
