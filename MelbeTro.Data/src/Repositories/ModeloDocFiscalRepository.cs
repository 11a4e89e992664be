/*
 * Repository for ModeloDocFiscal entities that only forwards its MelbeTroContext to RepositoryBase
 * unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ModeloDocFiscalRepository : RepositoryBase<ModeloDocFiscal>
    {
        public ModeloDocFiscalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
