/*
 * Repository for NfItemIcms entities, adding no members beyond those of RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfItemIcmsRepository : RepositoryBase<NfItemIcms>
    {
        public NfItemIcmsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
