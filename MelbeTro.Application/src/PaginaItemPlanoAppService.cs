/*
 * Lists the pages attached to a plan item by filtering PaginaItemPlano rows on itp_id, through a
 * repository over a new context for each call.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class PaginaItemPlanoAppService : IPaginaItemPlanoAppService
    {
        public IQueryable<PaginaItemPlano> listaPaginasItemPlano(int codigoItemPlano)
        {
            PaginaItemPlanoRepository repositorio = new PaginaItemPlanoRepository(new MelbeTroContext());
            return repositorio.Consultar(p => p.itp_id == codigoItemPlano);
        }
    }
}
