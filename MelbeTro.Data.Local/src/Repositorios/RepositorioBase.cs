/*
 * Reads and writes one entity type in the local SQLite database through sqlite-net, using the
 * connection that the given BancoDados exposes. Filtered, ordered and paged reads all go through
 * Consulta, which first tries to run them as SQL. If sqlite-net cannot translate an expression,
 * Consulta loads the whole table and applies compiled delegates in memory instead. Every result is
 * already loaded into a list, so further LINQ on the returned IQueryable runs in memory.
 * IncluirOuEditar matches rows by their indexed columns before choosing between insert and
 * replace. Dispose releases the BancoDados.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;

namespace MelbeTro.Data.Local.Repositorios
{
    /// <summary>
    /// Repositório genérico do banco local. T é uma entidade (tabela) ou, em ComandoSql, uma
    /// projeção qualquer cujas propriedades têm os nomes das colunas do SELECT.
    /// O argumento de tipo de Consultar&lt;TX&gt; e ConsultarComPaginacao&lt;TX&gt; não é usado.
    /// </summary>
    public class RepositorioBase<T> : IRepositorio<T> where T : new()
    {
        /// <summary>
        /// The repository owns this instance: Dispose disposes it even when it was passed in by the
        /// caller.
        /// </summary>
        private readonly BancoDados _bancoDados;

        public RepositorioBase(BancoDados bancoDados)
        {
            _bancoDados = bancoDados;
        }

        /// <summary>
        /// Opens its own BancoDados, which Dispose later releases.
        /// </summary>
        public RepositorioBase() : this(new BancoDados())
        {
        }

        /// <summary>
        /// Read again on every call, so every operation uses whatever connection BancoDados holds
        /// at that moment.
        /// </summary>
        private SQLiteConnection Conexao => _bancoDados.Conexao;

        public T Buscar(Expression<Func<T, bool>> filtro)
        {
            // Skip 0 and Take 1 fetch at most one row, and FirstOrDefault returns default(T) when
            // none matches. A null filter is allowed and returns the table's first row.
            return Consulta(filtro, null, 0, 1).FirstOrDefault();
        }

        public T Buscar<TX>(Expression<Func<T, bool>> filtro)
        {
            return Buscar(filtro);
        }

        public T BuscarPorId(long? id)
        {
            // A null id returns default(T) without touching the database.
            if (!id.HasValue)
                return default(T);
            return Conexao.Find<T>(id.Value);
        }

        public IQueryable<T> ComandoSql(string sql)
        {
            // The SQL runs as given, with no parameters. Each column is matched by name to a
            // property of T.
            return Conexao.Query<T>(sql).AsQueryable();
        }

        public T Incluir(T entidade)
        {
            // The same instance is returned, so any key that sqlite-net sets on insert is visible
            // to the caller.
            Conexao.Insert(entidade);
            return entidade;
        }

        public T Editar(T entidade)
        {
            Conexao.Update(entidade);
            return entidade;
        }

        public T IncluirOuEditar(T entidade)
        {
            // Only the primary key and the columns marked [Indexed] in the mapping are used to
            // pick the write mode.
            var mapa = Conexao.GetMapping<T>();
            var chave = mapa.PK;
            // A linha baixada do ERP sem Id local edita a linha local de mesma chave do ERP (as colunas [Indexed]: as duas chaves de um vínculo).
            var chavesErp = mapa.Columns.Where(c => c.Indices.Any()).ToList();
            // The lookup runs only when the auto-increment key is 0 and every indexed column is
            // non-zero. For example, with Id 0, indexed columns 5 and 9, and a stored row with
            // those values and Id 12, Id becomes 12. Indexed columns are read through
            // Convert.ToInt64, so they must hold numeric values. If any indexed column is 0, no
            // lookup is made.
            if (chave != null && chave.IsAutoInc && Convert.ToInt64(chave.GetValue(entidade)) == 0 && chavesErp.Any() && chavesErp.All(c => Convert.ToInt64(c.GetValue(entidade)) != 0))
                chave.SetValue(entidade, Conexao.ExecuteScalar<int?>("SELECT \"" + chave.Name + "\" FROM \"" + mapa.TableName + "\" WHERE " + string.Join(" AND ", chavesErp.Select(c => "\"" + c.Name + "\" = ?")), chavesErp.Select(c => c.GetValue(entidade)).ToArray()));
            // A key that is still 0 means a new row, so it is inserted. Any other key, or a key
            // that is not auto-increment, goes through InsertOrReplace, which overwrites the row
            // with that key.
            if (chave != null && chave.IsAutoInc && Convert.ToInt64(chave.GetValue(entidade)) == 0)
                Conexao.Insert(entidade);
            else
                Conexao.InsertOrReplace(entidade);
            return entidade;
        }

        public void Deletar(T entidade)
        {
            // The row is found by the entity's primary key.
            Conexao.Delete(entidade);
        }

        public IQueryable<T> ListarTodos()
        {
            // Loads the whole table into memory.
            return Conexao.Table<T>().ToList().AsQueryable();
        }

        public IQueryable<T> Consultar(Expression<Func<T, bool>> filtro, Expression<Func<T, object>> ordem = null)
        {
            return Consulta(filtro, ordem, null, null);
        }

        public IQueryable<T> Consultar<TX>(Expression<Func<T, bool>> filtro, Expression<Func<T, object>> ordem = null)
        {
            return Consultar(filtro, ordem);
        }

        public IQueryable<T> ConsultarComPaginacao(int pagina, int nroRegistros, Expression<Func<T, bool>> filtro, Expression<Func<T, object>> ordem)
        {
            // Pages start at 1, and values below 1 count as page 1. For example, pagina 3 with
            // nroRegistros 20 gives skip 40 and take 20, while pagina 0 gives skip 0.
            return Consulta(filtro, ordem, (Math.Max(pagina, 1) - 1) * nroRegistros, nroRegistros);
        }

        public IQueryable<T> ConsultarComPaginacao<TX>(int pagina, int nroRegistros, Expression<Func<T, bool>> filtro, Expression<Func<T, object>> ordem)
        {
            return ConsultarComPaginacao(pagina, nroRegistros, filtro, ordem);
        }

        public IQueryable<T> ListarTodosComPaginacao(int pagina, int nroRegistros, Expression<Func<T, object>> ordem)
        {
            // Same as ConsultarComPaginacao with no filter, so every row is counted for paging.
            return ConsultarComPaginacao(pagina, nroRegistros, null, ordem);
        }

        public int TotalRegistros()
        {
            // The count runs in SQL without loading rows.
            return Conexao.Table<T>().Count();
        }

        public int TotalRegistros(Expression<Func<T, bool>> filtro)
        {
            try
            {
                // The count is tried in SQL first.
                return Conexao.Table<T>().Where(filtro).Count();
            }
            catch (NotSupportedException)
            {
                // Como em Consulta: o filtro que o sqlite-net não traduz é aplicado em memória.
                return Conexao.Table<T>().ToList().Count(filtro.Compile());
            }
        }

        /// <summary>
        /// When pular has a value, quantidade must have one too, because both are read together.
        /// Consultar passes neither and Buscar passes 0 and 1.
        /// </summary>
        private IQueryable<T> Consulta(Expression<Func<T, bool>> filtro, Expression<Func<T, object>> ordem, int? pular, int? quantidade)
        {
            try
            {
                var consulta = Conexao.Table<T>();
                if (filtro != null)
                    consulta = consulta.Where(filtro);
                // Ordering is always ascending.
                if (ordem != null)
                    consulta = consulta.OrderBy(ordem);
                if (pular.HasValue)
                    consulta = consulta.Skip(pular.Value).Take(quantidade.Value);
                // ToList runs the SQL. A translation failure surfaces here and is still inside the
                // try.
                return consulta.ToList().AsQueryable();
            }
            catch (NotSupportedException)
            {
                // O sqlite-net não traduz para SQL todo filtro (ex.: x.data.Value.Date == hoje): filtra em memória.
                IEnumerable<T> registros = Conexao.Table<T>().ToList();
                // The order here is filter, then sort, then page, which matches the SQL path so
                // both give the same rows.
                if (filtro != null)
                    registros = registros.Where(filtro.Compile());
                if (ordem != null)
                    registros = registros.OrderBy(ordem.Compile());
                if (pular.HasValue)
                    registros = registros.Skip(pular.Value).Take(quantidade.Value);
                return registros.ToList().AsQueryable();
            }
        }

        public void Dispose()
        {
            // Also closes a BancoDados that other repositories may share.
            _bancoDados.Dispose();
        }
    }
}
