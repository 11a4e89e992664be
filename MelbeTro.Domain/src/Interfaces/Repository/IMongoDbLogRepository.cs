/*
 * Declares log repository access for MongoEntityLogBase types: insert and delete report success as
 * a bool, plus listing by predicate or all and fetching by Guid.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MelbeTro.Domain.Interfaces.Repository
{
    public interface IMongoDbLogRepository<TEntity> where TEntity : MongoEntityLogBase
    {
        bool Incluir(TEntity entity);
        bool Excluir(TEntity entity);
        IList<TEntity> BuscarPor(Expression<Func<TEntity, bool>> predicate);
        IList<TEntity> RetornarTodos();
        TEntity RetornarPorId(Guid id);
    }
}
