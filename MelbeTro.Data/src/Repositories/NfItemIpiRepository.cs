/*
 * Repository for NfItemIpi entities, built entirely on RepositoryBase over the MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfItemIpiRepository : RepositoryBase<NfItemIpi>
    {
        public NfItemIpiRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
