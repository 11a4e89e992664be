/*
 * Generic application service for log entities derived from MongoEntityLogBase that passes each
 * query, insert and delete straight to a MongoDbLogRepository of the same type. Every method
 * builds a new repository and returns its result unchanged, so calls share no state and can be
 * made in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Interfaces.Repositories;



namespace MelbeTro.Application
{
    public class LogAppService<TEntity> : ILogAppService<TEntity> where TEntity : MongoEntityLogBase
    {
        public IList<TEntity> BuscarPor(Expression<Func<TEntity, bool>> predicate)
        {
            MongoDbLogRepository<TEntity> logRepository = new MongoDbLogRepository<TEntity>();
            return logRepository.BuscarPor(predicate);
        }

        /// <summary>
        /// Excluir and Incluir return the repository's bool as it is; this class adds no checks or
        /// exception handling of its own.
        /// </summary>
        public bool Excluir(TEntity entity)
        {
            MongoDbLogRepository<TEntity> logRepository = new MongoDbLogRepository<TEntity>();
            return logRepository.Excluir(entity);
        }

        public bool Incluir(TEntity entity)
        {
            MongoDbLogRepository<TEntity> logRepository = new MongoDbLogRepository<TEntity>();
            return logRepository.Incluir(entity);
        }

        public TEntity RetornarPorId(Guid id)
        {
            MongoDbLogRepository<TEntity> logRepository = new MongoDbLogRepository<TEntity>();
            return logRepository.RetornarPorId(id);
        }

        public IList<TEntity> RetornarTodos()
        {
            MongoDbLogRepository<TEntity> logRepository = new MongoDbLogRepository<TEntity>();
            return logRepository.RetornarTodos();
        }
    }
}
