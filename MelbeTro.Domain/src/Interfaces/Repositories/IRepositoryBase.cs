/*
 * Declares the generic repository contract for a class entity. It covers lookup by int, string or
 * long id or by predicate, and filtered or paged queries. It also covers raw SQL with optional
 * parameter lists, insert, edit and delete, a Commit that returns an int, and loading related data
 * by name.
 */
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Domain.Interfaces.Repositories
{
    public interface IRepositoryBase<TEntity> where TEntity : class
    {
        TEntity BuscarPorId(int id);
        TEntity BuscarPorId(string id);
        TEntity BuscarPorId(long id);
        TEntity Buscar(Expression<Func<TEntity, bool>> expr);
        IQueryable<TEntity> Consultar(Expression<Func<TEntity, bool>> filtros);
        /// <summary>
        /// Predicate paging defaults to page 1 with 10 records, while ComandoSqlPaginacao defaults
        /// both values to 0.
        /// </summary>
        RetornoHttp<TEntity> ConsultarPaginacao(Expression<Func<TEntity, bool>> filtros, int pagina = 1, int nroRegistros = 10, string order = null);
        IQueryable<TEntity> ListarTodos();
        void Inserir(TEntity obj);
        void Editar(TEntity obj);
        void Deletar(TEntity obj);
        IQueryable<TEntity> ComandoSql(string comandoSql);
        IQueryable<TEntity> ComandoSql(string comandoSql, List<dynamic> parametros);
        RetornoHttp<TEntity> ComandoSqlPaginacao(string comandoSql, List<dynamic> parametros = null, int pagina = 0, int nroRegistros = 0, string order = null);
        int Commit();
        void carregarDadosRelacionados(TEntity obj, string colecaoRelacionada);
        void carregarEntidadeRelacionada(TEntity obj, string entidadeRelacionada);
        /// <summary>
        /// Dispose is declared directly rather than through IDisposable, so a using statement
        /// cannot take this interface type.
        /// </summary>
        void Dispose();
    }
}
