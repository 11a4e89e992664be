/*
 * Returns, as a deferred query over a new context, the sales regions that belong to the given
 * location (loc_id) and have reg_ativo set to true.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class RegiaoVendaAppService : IRegiaoVendaAppService
    {
        public IQueryable<RegiaoVenda> ListarRegiaoVenda(long codigoLocal)
        {
            RegiaoVendaRepository rep = new RegiaoVendaRepository(new MelbeTroContext());

            return rep.Consultar(r => r.loc_id == codigoLocal && r.reg_ativo == true);
        }
    }
}
