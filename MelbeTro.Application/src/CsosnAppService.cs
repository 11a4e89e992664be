/*
 * Returns all Csosn records as a query from a CsosnRepository created over a new MelbeTroContext
 * on each call.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class CsosnAppService : ICsosnAppService
    {
        public IQueryable<Csosn> Listar()
        {
            var csosnRepository = new CsosnRepository(new MelbeTroContext());
            return csosnRepository.ListarTodos();
        }
    }
}
