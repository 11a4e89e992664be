/*
 * Repository for CampoAdicional; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CampoAdicionalRepository : RepositoryBase<CampoAdicional>
    {
        public CampoAdicionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
