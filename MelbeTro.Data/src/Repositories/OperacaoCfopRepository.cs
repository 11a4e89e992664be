/*
 * Repository for OperacaoCfop entities that adds no members beyond those of RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OperacaoCfopRepository : RepositoryBase<OperacaoCfop>
    {
        public OperacaoCfopRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
