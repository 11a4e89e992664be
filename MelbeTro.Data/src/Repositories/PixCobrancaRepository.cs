/*
 * Repository for PixCobranca entities, built entirely on RepositoryBase with nothing added.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PixCobrancaRepository : RepositoryBase<PixCobranca>
    {
        public PixCobrancaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
