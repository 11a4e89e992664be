using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="InutilizacaoNfe"/>
    /// </summary>
    public class InutilizacaoNfeRepository : RepositoryBase<InutilizacaoNfe>, IInutilizacaoNfeRepository
    {
        /// <summary>
        /// Only fixes the entity type. Persistence is inherited from RepositoryBase.
        /// </summary>
        public InutilizacaoNfeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
