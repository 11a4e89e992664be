/*
 * Repository for NfeCteReferenciadaItem entities; data access comes entirely from RepositoryBase
 * over MelbeTroContext.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="NfeCteReferenciadaItem"/>
    /// </summary>
    public class NfeCteReferenciadaItemRepository : RepositoryBase<NfeCteReferenciadaItem>, INfeCteReferenciadaItemRepository
    {
        /// <summary>
        /// The context is handed to the base class unchanged; nothing else is stored.
        /// </summary>
        public NfeCteReferenciadaItemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
