/*
 * Reads entities from a MongoDB collection in the melbetro database named after the entity type.
 * The constructor binds that collection once, and both query methods read from it.
 */
using MongoDB.Driver;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Data.Repositories
{
    public class MongoDbIbptRepository<TEntity> : IMongoDbIbptRepository<TEntity> where TEntity : MongoEntityIbptBase
    {
        private readonly IMongoDatabase database;
        private IMongoCollection<TEntity> collection;

        public string connectionString { get; private set; }
        public string bancoDados { get; private set; }

        public MongoDbIbptRepository()
        {
            // The connection string comes from the MongoDbConexao app setting, while the database
            // name is fixed.
            string connection = ConfigurationManager.AppSettings["MongoDbConexao"];
            string banco = @"melbetro";

            var client = new MongoClient(connection);

            database = client.GetDatabase(banco);

            // Each closed generic type maps to the collection named after TEntity's simple class
            // name.
            collection = database.GetCollection<TEntity>(typeof(TEntity).Name);
        }

        public IList<TEntity> BuscarPor(Expression<Func<TEntity, bool>> predicate)
        {
            // Blocks the calling thread until the async query finishes.
            return collection.Find(predicate).ToListAsync().Result;
        }

        public IList<TEntity> RetornarTodos()
        {
            return collection.AsQueryable().ToList();

        }
    }
}
