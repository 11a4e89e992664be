using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using SQLite;

namespace MelbeTro.Data.Local
{
    /// <summary>
    /// O banco local do PDV (um arquivo SQLite). As tabelas de todas as entidades são criadas
    /// (ou recebem as colunas novas) na primeira vez que o arquivo é aberto no processo.
    /// Os repositórios criados com a mesma instância dividem a conexão e a transação.
    /// </summary>
    public class BancoDados : IDisposable
    {
        private static readonly object _lockCriacao = new object();
        private static readonly HashSet<string> _bancosCriados = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Caminho do arquivo: a chave "ArquivoBancoDadosLocal" do App.config, ou MelbeTroPdv.db ao lado do executável.</summary>
        public static string CaminhoArquivo { get; set; } =
            ConfigurationManager.AppSettings["ArquivoBancoDadosLocal"]
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelbeTroPdv.db");

        private SQLiteConnection _conexao;

        public string arquivoBancoDados { get; private set; }

        public BancoDados()
        {
            arquivoBancoDados = CaminhoArquivo;
            CriarTabelas(arquivoBancoDados);
        }

        public SQLiteConnection Conexao
        {
            get
            {
                // Datas gravadas como texto "yyyy-MM-dd HH:mm:ss", a forma que o SQL do PDV compara
                // (strftime e DataHelpers.RetornaDataHoraPesquisaSql).
                // O servidor REST e a janela usam o mesmo arquivo: uma escrita espera a outra terminar.
                if (_conexao == null)
                {
                    _conexao = new SQLiteConnection(new SQLiteConnectionString(arquivoBancoDados, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false, dateTimeStringFormat: "yyyy-MM-dd HH:mm:ss"));
                    _conexao.BusyTimeout = TimeSpan.FromSeconds(30);
                }
                return _conexao;
            }
        }

        public void BeginTransaction()
        {
            Conexao.BeginTransaction();
        }

        public void Commit()
        {
            Conexao.Commit();
        }

        public void Rollback()
        {
            Conexao.Rollback();
        }

        public int ExecutaComando(string sql)
        {
            return Conexao.Execute(sql);
        }

        public int IncluirRegistros<T>(IEnumerable<T> registros)
        {
            return Conexao.InsertAll(registros, typeof(T), !Conexao.IsInTransaction);
        }

        public void ZerarTabela(string tabela)
        {
            Conexao.Execute("DELETE FROM \"" + tabela.Replace("\"", "\"\"") + "\"");
        }

        public void CompactarBanco()
        {
            Conexao.Execute("VACUUM");
        }

        public void Dispose()
        {
            if (_conexao != null)
            {
                _conexao.Dispose();
                _conexao = null;
            }
        }

        private static void CriarTabelas(string arquivo)
        {
            lock (_lockCriacao)
            {
                if (_bancosCriados.Contains(arquivo))
                    return;

                var pasta = Path.GetDirectoryName(Path.GetFullPath(arquivo));
                if (!Directory.Exists(pasta))
                    Directory.CreateDirectory(pasta);

                var entidades = typeof(BancoDados).Assembly.GetTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && !t.IsNested && t.Namespace == "MelbeTro.Data.Local.Entidades"
                        && t.GetCustomAttribute<TableAttribute>() != null)
                    .ToArray();

                using (var conexao = new SQLiteConnection(arquivo, false))
                {
                    conexao.CreateTables(CreateFlags.None, entidades);
                }
                _bancosCriados.Add(arquivo);
            }
        }
    }
}
