/*
 * Creates and deletes links between a purchase-order item and a stock entry, optionally tied to an
 * invoice item. Every repository it builds wraps the same context held in _contexto, and each
 * change is saved at once.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;

namespace MelbeTro.Application
{
    public class OrdemCompraItemProdutoEstoqueAppService : IOrdemCompraItemProdutoEstoqueAppService
    {
        MelbeTroContext _contexto;
        /// <summary>
        /// A null argument makes the service create its own context.
        /// </summary>
        public OrdemCompraItemProdutoEstoqueAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto == null ? new MelbeTroContext() : contexto;
        }

        /// <summary>
        /// Loads the link by id, deletes it and saves immediately.
        /// </summary>
        public void Excluir(long codigoOrdemCompraItemEstoqueProduto)
        {
            OrdemCompraItemProdutoEstoqueRepository repositorio = new OrdemCompraItemProdutoEstoqueRepository(_contexto);

            var entity = repositorio.BuscarPorId(codigoOrdemCompraItemEstoqueProduto);

            repositorio.Deletar(entity);
            repositorio.Salvar();
        }

        /// <summary>
        /// codigoNotaFiscalItem stays null when no invoice item is involved; the saved entity is
        /// returned.
        /// </summary>
        public OrdemCompraItemProdutoEstoque Incluir(long codigoOrdemCompraItem, long codigoProdutoEstoque, long? codigoNotaFiscalItem = null)
        {
            
            OrdemCompraItemProdutoEstoqueRepository repositorio = new OrdemCompraItemProdutoEstoqueRepository(_contexto);

            var ordemCompraItemProdutoEstoque = new OrdemCompraItemProdutoEstoque(codigoOrdemCompraItem, codigoProdutoEstoque, codigoNotaFiscalItem);

            repositorio.Inserir(ordemCompraItemProdutoEstoque);
            repositorio.Salvar();

            return ordemCompraItemProdutoEstoque;
        }
    }
}
