using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="ExcecaoTributaria"/>
    /// </summary>
    public class ExcecaoTributariaRepository : RepositoryBase<ExcecaoTributaria>, IExcecaoTributariaRepository
    {
        /// <summary>
        /// Relies entirely on RepositoryBase for reads and writes on the shared context.
        /// </summary>
        public ExcecaoTributariaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
