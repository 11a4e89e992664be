/*
 * Declares linking a purchase-order item to a stock-product record, optionally with an invoice
 * item, and removing such a link by its own id.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOrdemCompraItemProdutoEstoqueAppService
    {
        OrdemCompraItemProdutoEstoque Incluir(long codigoOrdemCompraItem, long codigoProdutoEstoque, long? codigoNotaFiscalItem = null);

        void Excluir(long codigoOrdemCompraItemEstoqueProduto);
    }
}
