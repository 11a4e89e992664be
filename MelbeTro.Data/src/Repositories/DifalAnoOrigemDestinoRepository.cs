/*
 * Repository for DifalAnoOrigemDestino entities; data access comes entirely from RepositoryBase
 * over MelbeTroContext.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="DifalAnoOrigemDestino"/>
    /// </summary>
    public class DifalAnoOrigemDestinoRepository : RepositoryBase<DifalAnoOrigemDestino>, IDifalAnoOrigemDestinoRepository
    {
        /// <summary>
        /// Passes the injected context straight to the base class.
        /// </summary>
        public DifalAnoOrigemDestinoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
