/*
 * Gives typed access to one entity set through the context passed to the constructor: key lookups,
 * LINQ filters, paged queries, raw SQL and change tracking. Inserir, Editar and Deletar only stage
 * changes in that context; nothing reaches the database until Commit or Salvar calls SaveChanges.
 * The paged methods fill a RetornoHttp with page number, page size, rows and total count.
 * QueryDinamica alone opens its own context instead of the shared one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Data.Repositories
{
    public class RepositoryBase<TEntity> : IRepositoryBase<TEntity> where TEntity : class
    {
        /// <summary>
        /// Set by the constructor; every method except QueryDinamica goes through this context, and
        /// Dispose disposes it.
        /// </summary>
        protected readonly MelbeTroContext BancoDados;

        public RepositoryBase(MelbeTroContext bancoDados)
        {
            BancoDados = bancoDados;
        }

		public TEntity BuscarPorId(int id)
		{
			// Find checks entities the context already tracks before querying, so an entity added
			// by Inserir but not yet saved can be returned; the id's type must match the entity's
			// key type.
			return BancoDados.Set<TEntity>().Find(id);
		}

		public TEntity BuscarPorId(string id)
		{
			return BancoDados.Set<TEntity>().Find(id);
		}

		public TEntity BuscarPorId(long id)
		{
			return BancoDados.Set<TEntity>().Find(id);
		}

		public TEntity Buscar(Expression<Func<TEntity, bool>> expr)
        {
            return BancoDados.Set<TEntity>().DefaultIfEmpty(null).FirstOrDefault(expr);
		}

		public IQueryable<TEntity> Consultar(Expression<Func<TEntity, bool>> filtros)
		{
			// ToList runs the query at once; the returned IQueryable wraps the loaded list, so any
			// further operators on it run in memory rather than in SQL.
			return BancoDados.Set<TEntity>().Where(filtros).ToList().AsQueryable();
		}

		/// <summary>
		/// Pages start at 1: pagina 3 with nroRegistros 10 skips 20 rows and takes 10. total comes
		/// from a second query and counts every row matching filtros, not just the page.
		/// </summary>
		public RetornoHttp<TEntity> ConsultarPaginacao(Expression<Func<TEntity, bool>> filtros, int pagina = 1, int nroRegistros = 10, string order = null)
		{
			RetornoHttp<TEntity> retorno = new RetornoHttp<TEntity>();

			IEnumerable<TEntity> dados = null;

			retorno.paginaAtual = pagina;

			retorno.registrosPorPagina = nroRegistros;

			if (filtros == null)
			{
				dados = BancoDados.Set<TEntity>().OrdenarPor(order).Skip((pagina - 1) * nroRegistros).Take(nroRegistros).ToList();

				retorno.total = BancoDados.Set<TEntity>().Count();
			}
			else
			{
				dados = BancoDados.Set<TEntity>().Where(filtros).OrdenarPor(order).Skip((pagina - 1) * nroRegistros).Take(nroRegistros).ToList();

				retorno.total = BancoDados.Set<TEntity>().Where(filtros).Count();
			}

			retorno.dados = dados.AsQueryable();

			return retorno;
		}

		public int TotalRegistros(Expression<Func<TEntity, bool>> filtros)
		{
			return BancoDados.Set<TEntity>().Where(filtros).Count();
		}

		public IQueryable<TEntity> ListarTodos()
		{
			return BancoDados.Set<TEntity>();
		}

		public void Inserir(TEntity obj)
		{
			BancoDados.Set<TEntity>().Add(obj);
		}

		public void Editar(TEntity obj)
		{
			// Attaches obj if it is detached and marks all of its properties as changed, so
			// SaveChanges writes every column.
			BancoDados.Entry(obj).State = EntityState.Modified;
		}

		public void Deletar(TEntity obj)
		{
			BancoDados.Set<TEntity>().Remove(obj);
		}

		public IQueryable<TEntity> ComandoSql(string comandoSql)
		{
			return BancoDados.Database.SqlQuery<TEntity>(comandoSql).AsQueryable();
		}

		/// <summary>
		/// Runs comandoSql on a new context and connection rather than BancoDados, returning each
		/// row as a dictionary of column name to value; database nulls come back as DBNull.Value.
		/// </summary>
		public List<Dictionary<string, object>> QueryDinamica(string comandoSql)
		{
			var retorno = new List<Dictionary<string, object>>();

			using (var context = new MelbeTroContext())
			{
				context.Database.Connection.Open();

				using (DbCommand cmd = context.Database.Connection.CreateCommand())
				{
					cmd.CommandText = comandoSql;
								
					using (DbDataReader dataReader = cmd.ExecuteReader())
					{
						while (dataReader.Read())
						{
							var linha = new Dictionary<string, object>();

							for (int i = 0; i < dataReader.FieldCount; i++)
							{
								// When a column name repeats, the later column's value overwrites
								// the earlier one.
								linha[dataReader.GetName(i)] = dataReader[i];
							}

							retorno.Add(linha);
						}
					}
				}
			}

			return retorno;
		}

		public IQueryable<TEntity> ComandoSql(string comandoSql, List<object> parametros)
		{
			object[] parametrosFinal = parametros.Cast<object>().ToArray();

			return BancoDados.Database.SqlQuery<TEntity>(comandoSql, parametrosFinal).AsQueryable();
		}

		/// <summary>
		/// Appends ORDER BY and OFFSET/FETCH clauses to comandoSql; a pagina or nroRegistros of 0
		/// or less leaves paging off, so every row is returned.
		/// </summary>
		public RetornoHttp<TEntity> ComandoSqlPaginacao(string comandoSql, List<object> parametros = null, int pagina = 0, int nroRegistros = 0, string order = null)
		{
			RetornoHttp<TEntity> retorno = new RetornoHttp<TEntity>();

			string ordenacao = "";

			if (!string.IsNullOrEmpty(order))
			{
				// The first character of order sets the direction: "-nome" gives " ORDER BY nome
				// DESC", while any other first character, as in "+nome", gives ASC.
				string coluna = order.Substring(1, order.Length - 1);

				// A column name with any character other than a letter, digit, underscore or dot
				// is dropped, and no ORDER BY is added.
				if (coluna.Length > 0 && coluna.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.'))
				{
					ordenacao = " ORDER BY " + coluna + " " + (order[0] == '-' ? "DESC" : "ASC");
				}
			}

			if (pagina > 0 && nroRegistros > 0)
			{
				// pagina 2 with nroRegistros 10 appends " OFFSET 10 ROWS FETCH NEXT 10 ROWS ONLY".
				ordenacao = ordenacao + " OFFSET " + ((pagina - 1) * nroRegistros).ToString() + " ROWS FETCH NEXT " + nroRegistros.ToString() + " ROWS ONLY";
			}

			IQueryable<TEntity> listaComPesquisa = null;

			if (parametros != null)
			{
				object[] parametrosFinal = parametros.Cast<object>().ToArray();
				
				listaComPesquisa = BancoDados.Database.SqlQuery<TEntity>(comandoSql, parametrosFinal).AsQueryable();

				retorno.dados = BancoDados.Database.SqlQuery<TEntity>(comandoSql + ordenacao, parametrosFinal).AsQueryable();
			}
			else
			{
				listaComPesquisa = BancoDados.Database.SqlQuery<TEntity>(comandoSql).AsQueryable();

				retorno.dados = BancoDados.Database.SqlQuery<TEntity>(comandoSql + ordenacao).AsQueryable();
			}

            retorno.paginaAtual = pagina;

            retorno.registrosPorPagina = nroRegistros;
            
            // total counts the rows of comandoSql without ordering or paging; retorno.dados is not
            // run until it is enumerated.
            retorno.total = listaComPesquisa.Count();
    

			return retorno;
		}

		/// <summary>
		/// Commit and Salvar both save every staged change and return the number of entries
		/// written.
		/// </summary>
		public int Commit()
		{
			return BancoDados.SaveChanges();
		}

		public int Salvar()
		{
			return BancoDados.SaveChanges();
		}

		public void carregarDadosRelacionados(TEntity obj, string colecaoRelacionada)
		{
			// colecaoRelacionada names a collection navigation property of TEntity; its related
			// rows are loaded into obj.
			BancoDados.Entry(obj).Collection(colecaoRelacionada).Load();
		}

		public void carregarEntidadeRelacionada(TEntity obj, string entidadeRelacionada)
		{
			BancoDados.Entry(obj).Reference(entidadeRelacionada).Load();
		}
        
		/// <summary>
		/// Disposes the injected context, so any other object holding the same instance can no
		/// longer use it.
		/// </summary>
		public void Dispose()
		{
			if (BancoDados != null)
			{
				BancoDados.Dispose();
			}
		}

		public void CloseConnection()
		{
			BancoDados.Database.Connection.Close();
		}

		public void ExecutarSql(string comandoSql, List<object> parametros = null)
		{
			if (parametros != null)
			{
				object[] parametrosFinal = parametros.Cast<object>().ToArray();

				BancoDados.Database.ExecuteSqlCommand(comandoSql, parametrosFinal);
			}
			else
			{
				BancoDados.Database.ExecuteSqlCommand(comandoSql);
			}
		}

		/// <summary>
		/// Returns the ExecuteSqlCommandAsync task without awaiting it; when it completes, it
		/// yields the affected row count.
		/// </summary>
		public Task<int> ExecutarSqlAsync(string comandoSql, List<object> parametros)
		{
			if (parametros != null)
			{
				object[] parametrosFinal = parametros.Cast<object>().ToArray();

				return BancoDados.Database.ExecuteSqlCommandAsync(comandoSql, parametrosFinal);
			}
			else
			{
				return BancoDados.Database.ExecuteSqlCommandAsync(comandoSql);
			}
		}
	}
}
