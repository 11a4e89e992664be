/*
 * Repository for ClienteCampoAdicional; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ClienteCampoAdicionalRepository : RepositoryBase<ClienteCampoAdicional>
    {
        public ClienteCampoAdicionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
