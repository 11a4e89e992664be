/*
 * Repository for ContaGerencialConfiguracao entities; all data access is inherited from
 * RepositoryBase over the shared MelbeTroContext.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories {
    /// <summary>
    ///     Implementação do repositório de entidade <see cref="ContaGerencialConfiguracao" />
    /// </summary>
    public class ContaGerencialConfiguracaoRepository : RepositoryBase<ContaGerencialConfiguracao>, IContaGerencialConfiguracaoRepository {
        /// <summary>
        /// The context is handed to the base class unchanged; this class adds no state.
        /// </summary>
        public ContaGerencialConfiguracaoRepository(MelbeTroContext bancoDados) : base(bancoDados){ }
    }
}
