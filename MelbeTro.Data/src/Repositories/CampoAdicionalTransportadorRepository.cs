/*
 * Repository for CampoAdicionalTransportador entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CampoAdicionalTransportadorRepository : RepositoryBase<CampoAdicionalTransportador>
    {
        public CampoAdicionalTransportadorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
