using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="LocalConfigNFe"/>
    /// </summary>
    public class LocalConfigNFeRepository : RepositoryBase<LocalConfigNFe>, ILocalConfigEnvioNFeRepository
    {
        /// <summary>
        /// Implements ILocalConfigEnvioNFeRepository, whose name differs from the class and entity
        /// names.
        /// </summary>
        public LocalConfigNFeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
