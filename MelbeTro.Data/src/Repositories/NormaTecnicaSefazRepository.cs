/*
 * Repository for NormaTecnicaSefaz entities, built on RepositoryBase with the MelbeTroContext
 * passed through unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NormaTecnicaSefazRepository : RepositoryBase<NormaTecnicaSefaz>
    {
        public NormaTecnicaSefazRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
