/*
 * Declares read-only access to IBPT Mongo entities: a list by predicate or all records, both
 * returned as IList.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MelbeTro.Domain.Interfaces.Repository
{
    public interface IMongoDbIbptRepository<TEntity> where TEntity : MongoEntityIbptBase
    {
        IList<TEntity> BuscarPor(Expression<Func<TEntity, bool>> predicate);
        IList<TEntity> RetornarTodos();
    }
}
