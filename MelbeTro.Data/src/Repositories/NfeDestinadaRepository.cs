using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="NfeDestinada"/>
    /// </summary>
    public class NfeDestinadaRepository : RepositoryBase<NfeDestinada>, INfeDestinadaRepository
    {
        /// <summary>
        /// Generic storage through the caller's context. No own queries.
        /// </summary>
        public NfeDestinadaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
