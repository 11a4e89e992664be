using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="ControleCaixa"/>
    /// </summary>
    public class ControleCaixaRepository : RepositoryBase<ControleCaixa>, IControleCaixaRepository
    {
        /// <summary>
        /// Storage goes through the context passed in. No queries are added beyond RepositoryBase.
        /// </summary>
        public ControleCaixaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
