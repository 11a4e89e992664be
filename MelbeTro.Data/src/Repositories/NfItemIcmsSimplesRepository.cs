/*
 * Repository for NfItemIcmsSimples entities that only hands its MelbeTroContext on to
 * RepositoryBase unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfItemIcmsSimplesRepository : RepositoryBase<NfItemIcmsSimples>
    {
        public NfItemIcmsSimplesRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
