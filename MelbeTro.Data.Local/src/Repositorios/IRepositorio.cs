/*
 * Declares a generic data-access contract for one entity type. It covers lookup by filter or id,
 * raw SQL, insert, edit, insert-or-edit and delete, filtered, ordered and paged queries, and
 * counts. Implementations are disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Data.Local.Repositorios
{
    /// <summary>
    /// The new() constraint lets implementations create T instances when reading rows.
    /// </summary>
    public interface IRepositorio<T> : IDisposable where T : new()
    {
        T Buscar(Expression<Func<T, bool>> filtro);
        T BuscarPorId(long? id);
        IQueryable<T> ComandoSql(string sql);
        T Incluir(T entidade);
        T Editar(T entidade);
        T IncluirOuEditar(T entidade);
        void Deletar(T entidade);
        IQueryable<T> ListarTodos();
        IQueryable<T> Consultar(Expression<Func<T, bool>> filtro, Expression<Func<T, object>> ordem = null);
        IQueryable<T> ConsultarComPaginacao(int pagina, int nroRegistros, Expression<Func<T, bool>> filtro, Expression<Func<T, object>> ordem);
        IQueryable<T> ListarTodosComPaginacao(int pagina, int nroRegistros, Expression<Func<T, object>> ordem);
        int TotalRegistros();
        int TotalRegistros(Expression<Func<T, bool>> filtro);
    }
}
