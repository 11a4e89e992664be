using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="LacreVolume"/>
    /// </summary>
    public class LacreVolumeRepository : RepositoryBase<LacreVolume>, ILacreVolumeRepository
    {
        /// <summary>
        /// Generic repository over the caller's context.
        /// </summary>
        public LacreVolumeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
