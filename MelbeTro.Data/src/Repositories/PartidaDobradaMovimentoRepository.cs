/*
 * Repository for PartidaDobradaMovimento entities that passes the MelbeTroContext to
 * RepositoryBase and adds no members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PartidaDobradaMovimentoRepository : RepositoryBase<PartidaDobradaMovimento>
    {
        public PartidaDobradaMovimentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
