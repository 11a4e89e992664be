/*
 * Lists a vendor's additional fields by filtering VendedorCampoAdicional on ven_id. Each call
 * builds its own MelbeTroContext and returns the repository's IQueryable for the caller to
 * enumerate.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Application
{
    public class VendedorCampoAdicionalAppService : MelbeTro.Domain.Interfaces.Application.IVendedorCampoAdicionalAppService
    {
        public IQueryable<VendedorCampoAdicional> Listar(long codigoVendedor)
        {
            VendedorCampoAdicionalRepository repo = new VendedorCampoAdicionalRepository(new Data.Context.MelbeTroContext());
            return repo.Consultar(v => v.ven_id == codigoVendedor);
        }
    }
}
