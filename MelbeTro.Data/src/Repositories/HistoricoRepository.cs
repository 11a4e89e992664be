using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="Historico"/>
    /// </summary>
    public class HistoricoRepository : RepositoryBase<Historico>, IHistoricoRepository
    {
        /// <summary>
        /// Inherits generic storage only. No history-specific query is defined here.
        /// </summary>
        public HistoricoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
