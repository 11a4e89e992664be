// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served): the provider services, which turn
// EF's command trees into PostgreSQL commands run by the Npgsql driver, and create, find and drop databases.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using Npgsql;

namespace EntityFramework6.PostgreSql
{
    public class PostgreSqlProviderServices : DbProviderServices
    {
        public static readonly PostgreSqlProviderServices Instance = new PostgreSqlProviderServices();

        private static readonly PostgreSqlProviderManifest Manifesto = new PostgreSqlProviderManifest();

        /// <summary>
        /// Ignores the connection and always gives the same token, so the manifest chosen never
        /// varies with the server's version.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "PostgreSQL";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return Manifesto;
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var gerador = new GeradorSql(providerManifest ?? Manifesto);
            string texto = gerador.Gerar(commandTree);
            var parametros = new List<NpgsqlParameter>();
            foreach (var p in commandTree.Parameters)
                parametros.Add(CriarParametro(p.Key, p.Value, null));
            parametros.AddRange(gerador.Parametros);
            return new ComandoPostgreSql(texto, parametros);
        }

        internal static NpgsqlParameter CriarParametro(string nome, TypeUsage tipo, object valor)
        {
            var parametro = new NpgsqlParameter { ParameterName = nome, Value = valor ?? DBNull.Value };
            var primitivo = tipo.EdmType as PrimitiveType;
            if (primitivo != null)
                parametro.DbType = TipoDb(primitivo.PrimitiveTypeKind);
            return parametro;
        }

        private static DbType TipoDb(PrimitiveTypeKind tipo)
        {
            switch (tipo)
            {
                case PrimitiveTypeKind.Binary: return DbType.Binary;
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.Byte: return DbType.Int16;
                case PrimitiveTypeKind.SByte: return DbType.Int16;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                case PrimitiveTypeKind.DateTimeOffset: return DbType.DateTimeOffset;
                case PrimitiveTypeKind.Decimal: return DbType.Decimal;
                case PrimitiveTypeKind.Double: return DbType.Double;
                case PrimitiveTypeKind.Guid: return DbType.Guid;
                case PrimitiveTypeKind.Int16: return DbType.Int16;
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Single: return DbType.Single;
                case PrimitiveTypeKind.Time: return DbType.Time;
                default: return DbType.String;
            }
        }

        protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value)
        {
            // Bytes have no PostgreSQL type of their own; they travel as smallint.
            if (value is byte)
                value = (short)(byte)value;
            else if (value is sbyte)
                value = (short)(sbyte)value;
            parameter.Value = value ?? DBNull.Value;
        }

        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            return GeradorDdl.Script(storeItemCollection);
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var dados = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
            ExecutarNoServidor(connection, "CREATE DATABASE " + GeradorSql.Nome(dados.Database), commandTimeout);

            bool fechada = connection.State != ConnectionState.Open;
            if (fechada)
                connection.Open();
            try
            {
                using (var comando = connection.CreateCommand())
                {
                    comando.CommandText = GeradorDdl.Script(storeItemCollection);
                    if (commandTimeout.HasValue)
                        comando.CommandTimeout = commandTimeout.Value;
                    comando.ExecuteNonQuery();
                }
            }
            finally
            {
                if (fechada)
                    connection.Close();
            }
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var dados = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
            using (var servidor = AbrirServidor(connection))
            using (var comando = servidor.CreateCommand())
            {
                comando.CommandText = "SELECT count(*) FROM pg_database WHERE datname = @nome";
                comando.Parameters.AddWithValue("nome", dados.Database);
                return Convert.ToInt64(comando.ExecuteScalar()) > 0;
            }
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var dados = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
            if (connection.State == ConnectionState.Open)
                connection.Close();
            NpgsqlConnection.ClearAllPools();
            ExecutarNoServidor(connection, "DROP DATABASE IF EXISTS " + GeradorSql.Nome(dados.Database) + " WITH (FORCE)", commandTimeout);
        }

        /// <summary>A connection to the server's maintenance database, for commands on whole databases.</summary>
        private static NpgsqlConnection AbrirServidor(DbConnection connection)
        {
            var dados = new NpgsqlConnectionStringBuilder(connection.ConnectionString) { Database = "postgres", Pooling = false };
            var servidor = new NpgsqlConnection(dados.ConnectionString);
            servidor.Open();
            return servidor;
        }

        private static void ExecutarNoServidor(DbConnection connection, string sql, int? commandTimeout)
        {
            using (var servidor = AbrirServidor(connection))
            using (var comando = servidor.CreateCommand())
            {
                comando.CommandText = sql;
                if (commandTimeout.HasValue)
                    comando.CommandTimeout = commandTimeout.Value;
                comando.ExecuteNonQuery();
            }
        }
    }

    /// <summary>A prepared command text with its parameters; each CreateCommand gives a fresh Npgsql command.</summary>
    internal class ComandoPostgreSql : DbCommandDefinition
    {
        private readonly string texto;
        private readonly List<NpgsqlParameter> parametros;

        public ComandoPostgreSql(string texto, List<NpgsqlParameter> parametros)
        {
            this.texto = texto;
            this.parametros = parametros;
        }

        public override DbCommand CreateCommand()
        {
            var comando = new NpgsqlCommand(texto);
            foreach (var p in parametros)
                comando.Parameters.Add(p.Clone());
            return comando;
        }
    }
}
