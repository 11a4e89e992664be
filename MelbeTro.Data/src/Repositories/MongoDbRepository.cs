/*
 * Generic MongoDB store for entities in the melbetro database, with one collection per entity type
 * named after the type's simple class name. The constructor reads the MongoDbConexao app setting
 * and binds that collection, and every method works on it. Incluir, Excluir and Alterar catch
 * every exception and return false, so callers learn of a failure only through the result.
 */
using MongoDB.Bson;
using MelbeTro.Domain.Interfaces.Repository;
using System.Collections.Generic;
using System;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using MelbeTro.Domain.Entities;
using MongoDB.Driver;
using MongoDB.Driver.Linq;

namespace MelbeTro.Data.Repositories
{
    public class MongoDbRepository<TEntity> : IMongoDbRepository<TEntity>
    where TEntity : MongoEntityBase
    {
        private readonly IMongoDatabase database;
        private IMongoCollection<TEntity> collection;

        public string connectionString { get; private set; }
        public string bancoDados { get; private set; }

        public MongoDbRepository()
        {
            string connection = ConfigurationManager.AppSettings["MongoDbConexao"];
            string banco = @"melbetro";

            var client = new MongoClient(connection);

            database = client.GetDatabase(banco);

            collection = database.GetCollection<TEntity>(typeof(TEntity).Name);
        }

        public IList<TEntity> BuscarPor(Expression<Func<TEntity, bool>> predicate)
        {
            return collection.Find(predicate).ToListAsync().Result;
        }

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
                // A fresh Guid replaces any Id the caller set, so after the call the entity holds
                // the Id that was stored.
                entity.Id = Guid.NewGuid();
                collection.InsertOne(entity);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool Alterar(Guid id, TEntity entity)
        {
            try
            {
                // Replaces the whole document whose Id equals id. No upsert option is passed, so
                // nothing is inserted when there is no match, but true is still returned.
                var filter = Builders<TEntity>.Filter.Eq(s => s.Id, id);
                collection.ReplaceOne(filter, entity);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public TEntity RetornarPorId(Guid id)
        {
            return collection.Find(e => e.Id == id).FirstOrDefault();
        }

        public IList<TEntity> RetornarTodos()
        {
            // Loads the whole collection into memory.
            return collection.AsQueryable().ToList();

        }
    }
}
