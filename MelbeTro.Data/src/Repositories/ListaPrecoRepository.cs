using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="ListaPreco"/>
    /// </summary>
    public class ListaPrecoRepository : RepositoryBase<ListaPreco>, IListaPrecoRepository
    {
        /// <summary>
        /// Generic storage through the caller's context. Items live in ListaPrecoItemRepository.
        /// </summary>
        public ListaPrecoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
