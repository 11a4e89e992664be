/*
 * Repository for InstrucaoBoleto entities on RepositoryBase, implementing no repository interface
 * of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class InstrucaoBoletoRepository : RepositoryBase<InstrucaoBoleto>
    {
        public InstrucaoBoletoRepository(MelbeTroContext bancoDados) : base(bancoDados) { }
    }
}
