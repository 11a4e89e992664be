/*
 * Picks one tip at random by loading every tip through the MongoDB repository and indexing into
 * that list.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;

namespace MelbeTro.Application
{
    public class DicasMelbeTroAppService : IDicasMelbeTroAppService
    {
        public DicasMelbeTro RetornaDica()
        {
            IList<DicasMelbeTro> lstdicas = new MongoDbRepository<DicasMelbeTro>().RetornarTodos();

            var r = new Random();
            // Next(Count) yields 0 to Count-1, so a list of 3 gives index 0, 1 or 2; an empty list
            // gives 0 and the indexer throws.
            return lstdicas[r.Next(lstdicas.Count)];
        }
    }
}
