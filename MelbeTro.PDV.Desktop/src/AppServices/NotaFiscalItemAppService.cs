/*
 * Persists the items of a nota fiscal and the records that depend on each item. Incluir reads a
 * dynamic payload and saves each NotaFiscalItem. It then writes either a Simples ICMS record or a
 * normal ICMS record, plus IBS/CBS when trb_id is set, adds the invoiced quantity to the linked
 * order item and writes one lot movement per listaLotes entry. On failure it logs the serialized
 * payload and rethrows. IncluirDevolucaoItem builds return items from dictionaries, prorating the
 * discount, other, freight and insurance amounts to the quantity returned, and saves each with its
 * return ICMS.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NotaFiscalItemAppService
    {
        private IbptAppService ibptAppService = new IbptAppService();
        /// <summary>
        /// Returns the saved items in payload order. Each element of dadosItens must expose the
        /// members read below with values castable to the target types. A failed cast or any
        /// repository error ends the loop and goes to the catch, so nothing is returned.
        /// </summary>
        public List<NotaFiscalItem> Incluir(long notaFiscalId, dynamic dadosItens, RegimeTributarioFiscal regimeTributario)
        {
            try
            {
                // One item repository and one order-item repository serve the whole loop; a new
                // lot-movement repository is created for each lot below.
                RepositorioBase<NotaFiscalItem> repositorioNotaFiscalItem = new RepositorioBase<NotaFiscalItem>(new BancoDados());
                RepositorioBase<PedidoItem> repositorioPedidoItem = new RepositorioBase<PedidoItem>(new BancoDados());
                List<NotaFiscalItem> lstItens = new List<NotaFiscalItem>();
                foreach (dynamic item in dadosItens)
                {
                    // The item number, prices and all tax-table links come straight from the
                    // payload; nothing is computed here.
                    var notaFiscalItem = new NotaFiscalItem(notaFiscalId,
                        (long)item.pro_id,
                        (long?)item.prg_id,
                        (long)item.icm_id,
                        (long?)item.pis_id,
                        (long?)item.pre_id,
                        (string)item.cet_id,
                        (int)item.nfi_numeroitem,
                        (string)item.nfi_ean,
                        (string)item.nfi_ncm,
                        (string)item.nfi_extipi,
                        (string)item.nfi_cfop,
                        (string)item.nfi_unidademedida,
                        (decimal)item.nfi_qtde,
                        (decimal)item.nfi_valorunitario,
                        (decimal?)item.nfi_valorfrete,
                        (decimal?)item.nfi_valorseguro,
                        (decimal?)item.nfi_valordesconto,
                        (decimal?)item.nfi_valoroutros,
                        (bool)item.nfi_compoevalornota,
                        (string)item.nfi_numeropedidocompra,
                        (int?)item.nfi_itempedidocompra,
                        (string)item.nfi_fci,
                        (string)item.nfi_informacaoadicional,
                        (decimal?)item.nfi_valoribptfederal,
                        (decimal?)item.nfi_valoribptestadual,
                        (decimal?)item.nfi_valoribptmunicipal,
                        (string)item.nfi_chaveibpt,
                        (long?)item.trb_id
                        );
                    repositorioNotaFiscalItem.Incluir(notaFiscalItem);
                    lstItens.Add(notaFiscalItem);
                    // Read after the insert because the dependent records below are keyed by it;
                    // each .Value below throws if the Id is still null.
                    var idNotaFiscalItem = notaFiscalItem.Id;
                    // Any regime other than RegimeNormal takes the Simples ICMS path, which writes
                    // no IBS/CBS record even when trb_id is set.
                    if(regimeTributario != RegimeTributarioFiscal.RegimeNormal)
                    {
                        NfItemIcmsSimplesAppService nfItemIcmsSimplesAppService = new NfItemIcmsSimplesAppService();
                        nfItemIcmsSimplesAppService.Incluir(item, idNotaFiscalItem.Value);
                    }
                    else
                    {
                        NfItemIcmsAppService nfItemIcmsAppService = new NfItemIcmsAppService();
                        nfItemIcmsAppService.Incluir(item, idNotaFiscalItem.Value);
                        // IBS/CBS is recorded only for normal-regime items that carry a trb_id.
                        if (item.trb_id != null)
                        {
                            NfItemIbsCbsAppService nfItemIbsCbsAppService = new NfItemIbsCbsAppService();
                            nfItemIbsCbsAppService.Incluir(item, idNotaFiscalItem.Value);
                        }
                    }

                    //Relacionando o item do pedido com NFE           
                    if (item.nfi_itempedidocompra != null)
                    {
                       // The value is matched against pdi_id, the order item's key, not a position
                       // within the order.
                       long idItem = Convert.ToInt64(item.nfi_itempedidocompra);

                        PedidoItem pedidoItem = repositorioPedidoItem.Buscar(i => i.pdi_id == idItem);
                        if (pedidoItem != null)
                        {
                            // A null delivered quantity counts as 0. For example, null plus an
                            // invoiced 3 gives 3, and a later invoice of 2 makes it 5.
                            pedidoItem.pdi_qtdeentregue = (pedidoItem.pdi_qtdeentregue == null ? 0 : pedidoItem.pdi_qtdeentregue) +
                               (decimal)item.nfi_qtde;
                            repositorioPedidoItem.Editar(pedidoItem);
                        }
                    }
                    //Registro o controle de LOTE
                    if (((IDictionary<string, object>)item).ContainsKey("listaLotes"))
                    {
                        // If listaLotes holds something that is not an enumerable of objects, the
                        // as yields null and no lot movement is written.
                        System.Collections.Generic.IEnumerable<Object> listaLotes = ((IDictionary<string, object>)item)["listaLotes"] as System.Collections.Generic.IEnumerable<Object>;
                        if (listaLotes != null)
                        {
                            foreach (dynamic itemLote in listaLotes)
                            {
                                RepositorioBase<ProdutoLoteMovimento> repositorioProdutoLoteMovimento = new RepositorioBase<ProdutoLoteMovimento>(new BancoDados());
                                int idNfItem = idNotaFiscalItem.Value;
                                long idItemLote = itemLote.prl_id;
                                // One movement per lot links this invoice item to lot prl_id with
                                // quantity nfl_qtde; the last argument is always 1 here.
                                ProdutoLoteMovimento produtoLoteMovimento = new ProdutoLoteMovimento(idNfItem, idItemLote, (decimal)itemLote.nfl_qtde, 1);
                                repositorioProdutoLoteMovimento.Incluir(produtoLoteMovimento);
                            }
                        }
                    }

                }
                return lstItens;
            }
            catch (Exception ex)
            {
                // The tax regime is added to the payload before it is serialized, when the payload
                // accepts new members, so the error record carries what is needed to replay the call.
                try
                {
                    dadosItens.regimeTributario = regimeTributario;
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                }
                // The whole input batch is serialized, not just the item that failed.
                string sJSON = JsonConvert.SerializeObject(dadosItens);
                var msgErro = "Metodo :  NotaFiscalItemAppService => Incluir, Message :" + ex.Message +
                              "StackTrace :" + (ex.StackTrace);
                var erroGravacaoDadosAppService = new ErroGravacaoDadosAppService();
                        // Logging happens before the rethrow, so an exception raised while logging
                        // replaces the original one.
                        erroGravacaoDadosAppService.IncluirDadosErro(sJSON, msgErro, DateTime.Now, true);
                throw ex;
            }
        }
        /// <summary>
        /// Creates return items for nota fiscal idNotaFiscal from the chosen original items. Each
        /// array element must be a Dictionary&lt;string, object&gt; holding every key read below,
        /// or the cast or lookup throws. There is no catch, so errors propagate and items saved
        /// earlier in the loop remain saved.
        /// </summary>
        public bool IncluirDevolucaoItem(Object[] dadosItens, int regimeTributario, int idNotaFiscal)
        {
            RepositorioBase<NotaFiscalItem> repositorioNotaFiscalItem = new RepositorioBase<NotaFiscalItem>(new BancoDados());
            int contadorItens = 0;
            foreach (Dictionary<string, object> item in dadosItens)
            {
                // Items are renumbered 1, 2, 3 in array order, and this counter becomes the new
                // item number.
                contadorItens++;

                // Convert.ToDecimal turns a null value into 0, so an absent amount arrives here as
                // 0 rather than null.
                decimal? nfi_valordesconto = Convert.ToDecimal(item["nfi_valordesconto"]);
                decimal? nfi_valoroutros = Convert.ToDecimal(item["nfi_valoroutros"]);
                decimal? nfi_valorfrete = Convert.ToDecimal(item["nfi_valorfrete"]);
                decimal? nfi_valorseguro = Convert.ToDecimal(item["nfi_valorseguro"]);
                decimal nfi_valorunitario = Convert.ToDecimal(item["nfi_valorunitario"]);

                // Only a partial return is prorated: each amount is divided by the original
                // quantity and multiplied by the remaining one. For example, a discount of 10 on 5
                // units with 2 remaining becomes 10 / 5 * 2 = 4. A qtdeOriginal of 0 that differs
                // from qtdeRestante throws DivideByZeroException.
                if (Convert.ToDecimal(item["qtdeRestante"]) != Convert.ToDecimal(item["qtdeOriginal"]))
                {

                    if (nfi_valordesconto != null)
                        nfi_valordesconto = (nfi_valordesconto / Convert.ToDecimal(item["qtdeOriginal"])) * Convert.ToDecimal(item["qtdeRestante"]);

                    if (nfi_valoroutros != null)
                        nfi_valoroutros = (nfi_valoroutros / Convert.ToDecimal(item["qtdeOriginal"])) * Convert.ToDecimal(item["qtdeRestante"]);

                    if (nfi_valorfrete != null)
                        nfi_valorfrete = (nfi_valorfrete / Convert.ToDecimal(item["qtdeOriginal"])) * Convert.ToDecimal(item["qtdeRestante"]);

                    if (nfi_valorseguro != null)
                        nfi_valorseguro = (nfi_valorseguro / Convert.ToDecimal(item["qtdeOriginal"])) * Convert.ToDecimal(item["qtdeRestante"]);
                }

                // The unit price is kept and the quantity is qtdeRestante. Values of 0 or less for
                // prg_id, pis_id, pre_id and nfi_itempedidocompra become null; a null converts to
                // 0 first. The IBPT values, IBPT key and trb_id are left null, and cet_codigo
                // fills the slot that Incluir fills from cet_id.
                var notaFiscalItem = new NotaFiscalItem(
                    idNotaFiscal,
                    Convert.ToInt64(item["pro_id"]),
                    Convert.ToInt64(item["prg_id"]) <= 0 ? (long?)null : Convert.ToInt64(item["prg_id"]),
                    Convert.ToInt64(item["icm_id"]),
                    Convert.ToInt64(item["pis_id"]) <= 0 ? (long?)null : Convert.ToInt64(item["pis_id"]),
                    Convert.ToInt64(item["pre_id"]) <= 0 ? (long?)null : Convert.ToInt64(item["pre_id"]),
                    Convert.ToString(item["cet_codigo"]),
                    contadorItens,
                    Convert.ToString(item["nfi_ean"]),
                    Convert.ToString(item["nfi_ncm"]),
                    Convert.ToString(item["nfi_extipi"]),
                    Convert.ToString(item["nfi_cfop"]),
                    Convert.ToString(item["nfi_unidademedida"]),
                    Convert.ToDecimal(item["qtdeRestante"]),
                    nfi_valorunitario,
                    nfi_valorfrete,
                    nfi_valorseguro,
                    nfi_valordesconto,
                    nfi_valoroutros,
                    Convert.ToBoolean(item["nfi_compoevalornota"]),
                    Convert.ToString(item["nfi_numeropedidocompra"]),
                    (int)Convert.ToInt64(item["nfi_itempedidocompra"]) <= 0 ? (int?)null : (int)Convert.ToInt64(item["nfi_itempedidocompra"]),
                    Convert.ToString(item["nfi_fci"]),
                    Convert.ToString(item["nfi_informacaoadicional"]),
                    (decimal?)null, (decimal?)null, (decimal?)null, (string)null, (long?)null);
                repositorioNotaFiscalItem.Incluir(notaFiscalItem);
                // The item's ICMS, which the return's NF-e (DocumentoFiscalNfce.GetItens) reads.
                new NfItemIcmsAppService().IncluirDevolucao(item, notaFiscalItem.Id.Value, regimeTributario);
            }

            // Reached only when every item was saved; a failure throws instead of returning false.
            return true;
        }
    }
}
