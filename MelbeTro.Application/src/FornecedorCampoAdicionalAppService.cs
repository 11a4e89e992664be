/*
 * Lists one supplier's additional fields by filtering the repository on for_id.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class FornecedorCampoAdicionalAppService : IFornecedorCampoAdicionalAppService
    {

        public IQueryable<FornecedorCampoAdicional> Listar(long codigoFornecedor)
        {
            // A new MelbeTroContext is created on every call and is not disposed here; the
            // returned IQueryable goes to the caller.
            FornecedorCampoAdicionalRepository cmd = new FornecedorCampoAdicionalRepository(new MelbeTroContext());

            return cmd.Consultar(f => f.for_id == codigoFornecedor);
        }

    }
}
