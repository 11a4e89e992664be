/*
 * Repository for VigenciaFiscalItem entities that relies entirely on RepositoryBase and the given
 * context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class VigenciaFiscalItemRepository : RepositoryBase<VigenciaFiscalItem>
    {
        public VigenciaFiscalItemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
