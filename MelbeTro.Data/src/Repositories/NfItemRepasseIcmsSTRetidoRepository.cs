/*
 * Repository for NfItemRepasseIcmsSTRetido entities; data access comes entirely from
 * RepositoryBase over MelbeTroContext.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="NfItemRepasseIcmsSTRetido"/>
    /// </summary>
    public class NfItemRepasseIcmsSTRetidoRepository : RepositoryBase<NfItemRepasseIcmsSTRetido>, INfItemRepasseIcmsSTRetidoRepository
    {
        /// <summary>
        /// The context is handed to the base class unchanged; nothing else is stored.
        /// </summary>
        public NfItemRepasseIcmsSTRetidoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
