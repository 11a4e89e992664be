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

        // A conexão com transação aberta nesta thread: um BancoDados criado dentro dela (as chamadas
        // aninhadas de uma sincronização) usa a mesma conexão, e a sua transação vira um savepoint.
        [ThreadStatic] private static WeakReference<SQLiteConnection> _conexaoEmTransacao;
        private readonly SQLiteConnection _conexaoDaTransacao;
        private string _savepoint;

        public string arquivoBancoDados { get; private set; }

        public BancoDados()
        {
            arquivoBancoDados = CaminhoArquivo;
            CriarTabelas(arquivoBancoDados);
            SQLiteConnection emTransacao = null;
            if (_conexaoEmTransacao != null && _conexaoEmTransacao.TryGetTarget(out emTransacao) && emTransacao.IsInTransaction && emTransacao.DatabasePath == arquivoBancoDados)
                _conexaoDaTransacao = emTransacao;
        }

        public SQLiteConnection Conexao
        {
            get
            {
                // Datas gravadas como texto "yyyy-MM-dd HH:mm:ss", a forma que o SQL do PDV compara
                // (strftime e DataHelpers.RetornaDataHoraPesquisaSql).
                // O servidor REST e a janela usam o mesmo arquivo: uma escrita espera a outra terminar.
                if (_conexaoDaTransacao != null)
                    return _conexaoDaTransacao;
                if (_conexao == null)
                {
                    _conexao = new SQLiteConnection(new SQLiteConnectionString(arquivoBancoDados, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false, dateTimeStringFormat: "yyyy-MM-dd HH:mm:ss"));
                    _conexao.BusyTimeout = TimeSpan.FromSeconds(30);
                }
                return _conexao;
            }
        }

        /// <summary>
        /// Até o valor devolvido ser descartado, um BancoDados criado nesta thread não usa a conexão da transação
        /// aberta nela: abre a sua, como fora de uma sincronização.
        /// </summary>
        public static IDisposable ForaDaTransacao()
        {
            var anterior = _conexaoEmTransacao;
            _conexaoEmTransacao = null;
            return new Restauracao(() => _conexaoEmTransacao = anterior);
        }

        private sealed class Restauracao : IDisposable
        {
            private readonly Action _restaurar;
            public Restauracao(Action restaurar) { _restaurar = restaurar; }
            public void Dispose() { _restaurar(); }
        }

        public void BeginTransaction()
        {
            if (Conexao.IsInTransaction)
                _savepoint = Conexao.SaveTransactionPoint();
            else
                Conexao.BeginTransaction();
            _conexaoEmTransacao = new WeakReference<SQLiteConnection>(Conexao);
        }

        public void Commit()
        {
            if (_savepoint != null)
                Conexao.Release(_savepoint);
            else
                Conexao.Commit();
        }

        public void Rollback()
        {
            if (_savepoint != null)
                Conexao.RollbackTo(_savepoint);
            else
                Conexao.Rollback();
        }

        public int UpdateAll(System.Collections.IEnumerable registros)
        {
            return Conexao.UpdateAll(registros);
        }

        public void Close()
        {
            Dispose();
        }

        public int ExecutaComando(string sql)
        {
            return Conexao.Execute(sql);
        }

        public int IncluirRegistros<T>(IEnumerable<T> registros) where T : new()
        {
            var repositorio = new Repositorios.RepositorioBase<T>(this);
            return registros.Count(r => repositorio.IncluirOuEditar(r) != null);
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
