/*
 * Declares generic add, delete and lookup operations for entities derived from MongoEntityLogBase.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ILogAppService <TEntity>
        where TEntity : MongoEntityLogBase
    {

        bool Incluir(TEntity entity);
        bool Excluir(TEntity entity);
        /// <summary>
        /// Takes an Expression, not a Func, so a query provider can translate the predicate.
        /// </summary>
        IList<TEntity> BuscarPor(Expression<Func<TEntity, bool>> predicate);
        IList<TEntity> RetornarTodos();
        TEntity RetornarPorId(Guid id);
    }
}
