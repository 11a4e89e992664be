/*
 * Stores and reads log entities in a MongoDB collection in the newerplog database named after the
 * entity type. The constructor binds the collection. Excluir and Incluir catch every exception and
 * return false, while the read methods let exceptions propagate to the caller.
 */
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Data.Repositories
{
    public class MongoDbLogRepository<TEntity> : IMongoDbLogRepository<TEntity> where TEntity : MongoEntityLogBase
    {
        private readonly IMongoDatabase database;
        private IMongoCollection<TEntity> collection;

        public MongoDbLogRepository()
        {
            string connection = ConfigurationManager.AppSettings["MongoDbConexao"];
            string banco = @"newerplog";

            var client = new MongoClient(connection);

            database = client.GetDatabase(banco);

            collection = database.GetCollection<TEntity>(typeof(TEntity).Name);
        }

        public IList<TEntity> BuscarPor(Expression<Func<TEntity, bool>> predicate)
        {
            return collection.Find(predicate).ToListAsync().Result;
        }

        /// <summary>
        /// Deletes by Id only, and returns true whenever no exception occurs, even if no document
        /// matched.
        /// </summary>
        public bool Excluir(TEntity entity)
        {
            try
            {
                collection.DeleteOne(e => e.Id == entity.Id);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool Incluir(TEntity entity)
        {
            try
            {
                // Any Id or DataHora the caller set is overwritten with a new Guid and the local
                // time of the insert.
                entity.Id = Guid.NewGuid();
                entity.DataHora = DateTime.Now;
                collection.InsertOne(entity);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public TEntity RetornarPorId(Guid id)
        {
            // Returns null when no document has the given Id.
            return collection.Find(e => e.Id == id).FirstOrDefault();
        }

        public IList<TEntity> RetornarTodos()
        {
            // Loads every document in the collection into memory.
            return collection.AsQueryable().ToList();

        }
    }
}
