using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="EventosNfe"/>
    /// </summary>
    public class EventosNfeRepository : RepositoryBase<EventosNfe>, IEventosNfeRepository
    {
        /// <summary>
        /// Binds RepositoryBase to EventosNfe. No added queries.
        /// </summary>
        public EventosNfeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
