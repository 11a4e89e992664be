using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="Feedback"/>
    /// </summary>
    public class FeedbackRepository : RepositoryBase<Feedback>, IFeedbackRepository
    {
        /// <summary>
        /// Generic repository. All behaviour comes from RepositoryBase over the given context.
        /// </summary>
        public FeedbackRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
