using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="MetaVenda"/>
    /// </summary>
    public class MetaVendaRepository : RepositoryBase<MetaVenda>, IMetaVendaRepository
    {
        /// <summary>
        /// Inherits all behaviour from RepositoryBase over the context passed in.
        /// </summary>
        public MetaVendaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
