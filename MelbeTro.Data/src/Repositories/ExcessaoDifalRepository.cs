using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="ExcessaoDifal"/>
    /// </summary>
    public class ExcessaoDifalRepository : RepositoryBase<ExcessaoDifal>, IExcessaoDifalRepository
    {
        /// <summary>
        /// The entity and interface names use "Excessao" as spelled. Keep the spelling in sync with
        /// the domain types.
        /// </summary>
        public ExcessaoDifalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
