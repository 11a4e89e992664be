/*
 * Repository for GrupoRetornoRemessa entities; data access comes entirely from RepositoryBase over
 * MelbeTroContext.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="GrupoRetornoRemessa"/>
    /// </summary>
    public class GrupoRetornoRemessaRepository : RepositoryBase<GrupoRetornoRemessa>, IGrupoRetornoRemessaRepository
    {
        /// <summary>
        /// Passes the injected context straight to the base class.
        /// </summary>
        public GrupoRetornoRemessaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
