/*
 * Repository for TabelaRetencao entities, adding no members beyond those of RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class TabelaRetencaoRepository : RepositoryBase<TabelaRetencao>
    {
        public TabelaRetencaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
