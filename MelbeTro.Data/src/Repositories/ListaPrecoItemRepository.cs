using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories {
    /// <summary>
    ///     Implementação do repositório de entidade <see cref="ListaPrecoItem" />
    /// </summary>
    public class ListaPrecoItemRepository : RepositoryBase<ListaPrecoItem>, IListaPrecoItemRepository {
        /// <summary>
        /// Shares the context with ListaPrecoRepository when both get the same instance.
        /// </summary>
        public ListaPrecoItemRepository(MelbeTroContext bancoDados) : base(bancoDados){ }
    }
}
