using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="MotivoRetorno"/>
    /// </summary>
    public class MotivoRetornoRepository : RepositoryBase<MotivoRetorno>, IMotivoRetornoRepository
    {
        /// <summary>
        /// Binds RepositoryBase to MotivoRetorno. The caller owns the context.
        /// </summary>
        public MotivoRetornoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
