/*
 * Repository typed on the NfItemRetencao entity despite its longer class name, adding nothing to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfItemRetencaoTributoRepository : RepositoryBase<NfItemRetencao>
    {
        public NfItemRetencaoTributoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
