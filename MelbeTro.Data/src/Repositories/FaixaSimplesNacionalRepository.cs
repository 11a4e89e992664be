/*
 * Repository for FaixaSimplesNacional entities; data access comes entirely from RepositoryBase
 * over MelbeTroContext.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="FaixaSimplesNacional"/>
    /// </summary>
    public class FaixaSimplesNacionalRepository : RepositoryBase<FaixaSimplesNacional>, IFaixaSimplesNacionalRepository
    {
        /// <summary>
        /// Passes the injected context straight to the base class.
        /// </summary>
        public FaixaSimplesNacionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
