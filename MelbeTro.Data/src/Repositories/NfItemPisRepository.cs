/*
 * Repository for NfItemPis entities that passes the MelbeTroContext straight to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfItemPisRepository : RepositoryBase<NfItemPis>
    {
        public NfItemPisRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
