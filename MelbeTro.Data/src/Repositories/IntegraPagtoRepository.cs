/*
 * Repository for IntegraPagto; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class IntegraPagtoRepository : RepositoryBase<IntegraPagto>
    {
        public IntegraPagtoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
