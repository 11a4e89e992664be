using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="Comissao"/>
    /// </summary>
    public class ComissaoRepository : RepositoryBase<Comissao>, IComissaoRepository
    {
        /// <summary>
        /// Receives the context from the caller, which owns its lifetime and when it is disposed.
        /// </summary>
        public ComissaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
