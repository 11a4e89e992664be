/*
 * Repository for NfItemCofins entities; the constructor forwards the MelbeTroContext to
 * RepositoryBase unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfItemCofinsRepository : RepositoryBase<NfItemCofins>
    {
        public NfItemCofinsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
