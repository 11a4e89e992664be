using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="CorrelacaoCfop"/>
    /// </summary>
    public class CorrelacaoCFOPRepository : RepositoryBase<CorrelacaoCfop>, ICorrelacaoCFOPRepository
    {
        /// <summary>
        /// The class name uses "CFOP" while the entity is CorrelacaoCfop. Both names must stay as
        /// declared.
        /// </summary>
        public CorrelacaoCFOPRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
