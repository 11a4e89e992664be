/*
 * Repository for CampoAdicionalCliente; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CampoAdicionalClienteRepository : RepositoryBase<CampoAdicionalCliente>
    {
        public CampoAdicionalClienteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
