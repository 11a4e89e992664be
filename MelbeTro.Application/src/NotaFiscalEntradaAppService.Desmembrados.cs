/*
 * Brings into stock, one by one, the products that a single received invoice item was split into.
 * For each product it computes an average cost, creates the stock entry and inserts a note line
 * numbered after the note's current lines. When an order is given, it also links the matching
 * order line to that entry and note line. Each repository here has its own new MelbeTroContext and
 * commits on its own, so sub-items processed before a failure stay written.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using System.Linq;
using NotaFiscalItem = MelbeTro.Domain.Entities.NotaFiscalItem;
using OrdemCompraItem = MelbeTro.Domain.Entities.OrdemCompraItem;

namespace MelbeTro.Application
{
    public partial class NotaFiscalEntradaAppService
    {
        /// <summary>
        /// An invoice item received as several products (itemLista.listaDeItens): each product enters the stock with
        /// its own quantity at the informed cost, gets its line on the note with the invoice item's fiscal data, and
        /// is linked to its purchase-order line as the plain items are.
        /// </summary>
        private void incluirProdutoDesmembrados(long codigoLocal, long codigoNota, long numeroNota, long? codigoOrdemCompra, ItemNotaEntrada itemLista)
        {
            int codigoEmpresa = new LocalRepository(new MelbeTroContext()).BuscarPorId(codigoLocal).emp_id;
            // The entry CFOP is resolved once from the parent item's CFOP for all sub-items; when
            // no correlation exists it is built from an empty string.
            var correlacao = new CorrelacaoCFOPRepository(new MelbeTroContext()).Buscar(co => co.cfop_saida == itemLista.nfi_cfop && co.crr_tiponota == (int)TipoNotaCorrelacaoCFOP.Entrada);
            CFOP cfopEntrada = new CFOP(correlacao != null ? correlacao.cfop_entrada : "");

            foreach (var subItem in itemLista.listaDeItens)
            {
                EstoqueAppService estoqueAppService = new EstoqueAppService();
                // The sub-item's quantity, informed cost and ICMS ST value feed the average-cost
                // calculation for this product, grade and local.
                var custoMedio = estoqueAppService.CalcularCustoMedio(codigoEmpresa, subItem.nfi_qtde, subItem.nfi_custoinformado, subItem.pro_id, null, null, null, 0, codigoLocal,
                    subItem.prg_id, 0, 0, 0, 0, subItem.nig_valoricmsst, null, null, null, 0);
                var produtoEstoque = estoqueAppService.IncluirRegistroEntrada(codigoLocal, subItem.pro_id, subItem.nfi_qtde, null, null, numeroNota, null,
                    subItem.nfi_custoinformado, custoMedio, null, null, subItem.prg_id, subItem.nfi_custoinformado);

                var repoItem = new NotaFiscalItemRepository(new MelbeTroContext());
                // The line number counts the note's saved lines plus one. With 3 lines already
                // saved, the next is 4, which relies on the Commit of the previous iteration.
                var det = new NotaFiscalItem(codigoNota, subItem.pro_id, subItem.prg_id, null, null, produtoEstoque.pre_id, null,
                                repoItem.Consultar(i => i.ntf_id == codigoNota).Count() + 1, itemLista.nfi_ean, new NCM(itemLista.nfi_ncm), itemLista.nfi_extipi, cfopEntrada,
                                itemLista.nfi_unidademedida, subItem.nfi_qtde, subItem.nfi_custoinformado, null, null, null, null, true, itemLista.nfi_numeropedidocompra,
                                itemLista.nfi_itempedidocompra, itemLista.nfi_fci, itemLista.nfi_informacaoadicional, null, null, null, null, null, null, null,
                                subItem.nfi_qtde, subItem.nfi_custoinformado, itemLista.nfi_unidademedida);
                repoItem.Inserir(det);
                repoItem.Commit();

                if (codigoOrdemCompra != null)
                {
                    // Takes the first order line for the same product and grade; when none
                    // matches, no link is made.
                    OrdemCompraItem itemOrdemCompra = new RepositoryBase<OrdemCompraItem>(new MelbeTroContext())
                        .Consultar(o => o.orc_id == codigoOrdemCompra && o.pro_id == subItem.pro_id && o.prg_id == subItem.prg_id).FirstOrDefault();
                    if (itemOrdemCompra != null)
                    {
                        new OrdemCompraItemProdutoEstoqueAppService().Incluir(itemOrdemCompra.ocp_id, produtoEstoque.pre_id, det.nfi_id);
                    }
                }
            }
        }
    }
}
