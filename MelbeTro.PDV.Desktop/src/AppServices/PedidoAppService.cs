/*
 * Handles orders (Pedido) kept in the local database. It lists and searches orders with SQL built
 * as strings and returns them as JSON, creates an order with its items and payment forms, and
 * cancels or edits one. It also moves an order to a new status after an invoice, and loads one
 * order with its pending items. A background sync calls AtualizarDados for orders, items and
 * payment forms, guarded by one static flag shared across the process. RetornaPedido recomputes
 * the order total from the quantities not yet delivered and rescales the stored payment amounts to
 * match it.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using MelbeTro.Data.Local.Enum;
using MelbeTro.PDV.Desktop.Util;
using System.Threading.Tasks;
using System.Threading;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class PedidoAppService
    {
        /// <summary>
        /// Static, so the guard is shared by every PedidoAppService instance. 1 means a sync task
        /// is running and 0 means idle. It is written only through Interlocked.
        /// </summary>
        private static int _sincronizandoPedidos;

        public bool SincronizandoPedidos()
        {
            // Volatile.Read lets a caller on another thread see the value set by Interlocked in
            // the background task, without taking a lock.
            return Volatile.Read(ref _sincronizandoPedidos) == 1;
        }

        /// <summary>
        /// Returns at once, because the work runs on the thread pool. Errors are logged there and
        /// never reach the caller. A call made while a sync is running is dropped, not queued.
        /// </summary>
        public void SincronizarPedidos()
        {
            SincronizarPedidosEmSegundoPlano();
        }

        private void SincronizarPedidosEmSegundoPlano()
        {
            // Atomically swaps 0 for 1. If another caller already set 1, this call returns, so
            // concurrent calls start at most one task.
            if (Interlocked.CompareExchange(ref _sincronizandoPedidos, 1, 0) != 0)
            {
                return;
            }

            Task.Run(() =>
            {
                try
                {
                    var sincronizaDadosAppService = new SincronizaDadosAppService();
                    // The three tables run in this order inside one try. An exception in any of
                    // them skips the tables after it.
                    sincronizaDadosAppService.AtualizarDados("Pedido");
                    sincronizaDadosAppService.AtualizarDados("PedidoItem");
                    sincronizaDadosAppService.AtualizarDados("PedidoFormaPgto");
                }
                catch (Exception ex)
                {
                    RegistrarLogErro.RegistrarErro(ex);
                }
                finally
                {
                    // This sits in finally so the flag is cleared even after an exception.
                    // Otherwise SincronizandoPedidos would stay true and every later sync would be
                    // skipped.
                    Interlocked.Exchange(ref _sincronizandoPedidos, 0);
                }
            });
        }

        /// <summary>
        /// Lists up to 100 orders with the customer name, status columns and a per-order total. The
        /// total is, for each item, unit price × quantity + surcharge − discount + freight + other
        /// expenses + insurance, with nulls counted as 0. Example: 2 × 10.00 + 1.00 − 0.50 + 3.00
        /// freight = 23.50. The result is serialized to JSON.
        /// </summary>
        public string ListarTodos(string filtro, DateTime? dataInicial)
        {
            var sql = @"SELECT Pedido.Id,Pedido.ped_id,Pedido.ven_id, Pedido.ped_numero, Pedido.ped_ativo,
                                Pedido.ped_datainclusao,Pedido.ped_dataprevisaoentrega,
                                Pedido.ped_datavalidade,Pedido.stp_id,cliente.pes_nome,
                                statusPedido.*,
                                 (select sum(((coalesce(PedidoItem.pdi_valorunitario,0) * PedidoItem.pdi_quantidade) + coalesce(PedidoItem.pdi_valoracrescimo,0) -coalesce(PedidoItem.pdi_valordesconto,0)) 
                                + coalesce(PedidoItem.pdi_valorfrete,0) + coalesce(PedidoItem.pdi_valoroutrasdespesas,0) 
                                + coalesce(PedidoItem.pdi_valorseguro,0)) 
                                from PedidoItem where Pedido.Id = PedidoItem.PedidoId) as valorTotalPedido                          
                        FROM Pedido pedido 
                        LEFT JOIN Cliente cliente on(pedido.cli_id == cliente.cli_id) 
                        LEFT JOIN Vendedor vendedor on (pedido.ven_id == vendedor.ven_id)
                        LEFT JOIN StatusPedido statusPedido on (pedido.stp_id = statusPedido.stp_id) ";

            // WHERE is appended only when at least one condition follows, so the query stays valid
            // when there are no filters.
            if (!string.IsNullOrEmpty(filtro) || dataInicial != null)
            {
                sql += " WHERE ";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // Single quotes are doubled so the text stays inside the SQL string literal.
                var filtroEscapado = filtro.Replace("'", "''");
                // The text may appear anywhere in the order number, customer name or seller name.
                // The Vendedor join exists only for this condition.
                sql += String.Format("(Pedido.ped_numero like '%{0}%' or cliente.pes_nome like '%{0}%' or vendedor.ven_nome like '%{0}%') ", filtroEscapado, filtroEscapado, filtroEscapado);
            }

            if (dataInicial != null)
            {
                // The range runs from midnight of the given day (.Date drops the time) up to the
                // current moment. BETWEEN includes both ends, and both ends are compared as
                // yyyy-MM-dd HH:mm:ss text.
                DateTime dataInicialStr = Convert.ToDateTime(dataInicial);
                DateTime dataFinalStr = DateTime.Now;

                var _dataInicioFormat = dataInicial != null ? Convert.ToDateTime(dataInicialStr.Date).ToString("yyyy-MM-dd HH:mm:ss") : "";
                var _dataFinalFormat = dataInicial != null ? Convert.ToDateTime(dataFinalStr).ToString("yyyy-MM-dd HH:mm:ss") : "";

                // "and" is needed only when the text condition came first.
                if (!string.IsNullOrEmpty(filtro))
                {
                    sql += "and ";
                }
                sql += String.Format("pedido.ped_datainclusao BETWEEN '{0}' and '{1}' ", _dataInicioFormat, _dataFinalFormat);
            }

            // The limit of 100 is applied after the filtering and ordering.
            sql += "ORDER by Pedido.ped_numero desc limit 100;";
            return Newtonsoft.Json.JsonConvert.SerializeObject(
               _repositorioPedidoDto.ComandoSql(sql).ToList());
        }

        /// <summary>
        /// Returns true when the last space-separated token of sql is WHERE, in any case. Buscar
        /// uses it to decide whether a condition needs a leading "and". Example: "...stp_id) WHERE"
        /// gives true, and "... pedido.cli_id = 5" gives "5", so false. This works because " WHERE"
        /// is appended with no trailing space, which would otherwise leave an empty last token.
        /// </summary>
        private bool UltimaPalavraSqlWhere(string sql)
        {
            String[] str = sql.Split(' ');
            if (str[str.Length - 1].ToUpper() == "WHERE")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same columns and total as ListarTodos, but the customer join is INNER, so
        /// orders without a matching Cliente row are left out. Results are ordered by local Id,
        /// descending, limited to 100, and returned as JSON.
        /// </summary>
        public string Buscar(dynamic filtros)
        {

            var sql = @"SELECT Pedido.Id,Pedido.ped_id,Pedido.ven_id, Pedido.ped_numero, Pedido.ped_ativo,
                                Pedido.ped_datainclusao,Pedido.ped_dataprevisaoentrega,
                                Pedido.ped_datavalidade,Pedido.stp_id,cliente.pes_nome,
                                statusPedido.*,
                                  (select sum(((coalesce(PedidoItem.pdi_valorunitario,0) * PedidoItem.pdi_quantidade) + coalesce(PedidoItem.pdi_valoracrescimo,0) -coalesce(PedidoItem.pdi_valordesconto,0)) 
                                + coalesce(PedidoItem.pdi_valorfrete,0) + coalesce(PedidoItem.pdi_valoroutrasdespesas,0) 
                                + coalesce(PedidoItem.pdi_valorseguro,0)) 
                                from PedidoItem where Pedido.Id = PedidoItem.PedidoId) as valorTotalPedido  
                        FROM Pedido pedido 
                        INNER JOIN Cliente cliente on(pedido.cli_id == cliente.cli_id) 
                        LEFT JOIN StatusPedido statusPedido on (pedido.stp_id = statusPedido.stp_id)";

            // The indexer throws KeyNotFoundException for a missing key. The JSON must therefore
            // carry all four keys (dataInicial, dataFinal, cli_id, ven_id), with null for the ones
            // not used.
            Dictionary<string, string> dadosCliente = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(filtros);

            if (dadosCliente["dataInicial"] != null || dadosCliente["dataFinal"] != null || dadosCliente["cli_id"] != null || dadosCliente["ven_id"] != null)
            {
                sql += " WHERE";
            }

            if (dadosCliente["dataInicial"] != null)
            {
                // The start date is forced to midnight by the literal 00:00:00 in the format, so
                // the whole first day is included.
                var dataInicialFormatada = (Convert.ToDateTime(dadosCliente["dataInicial"])).ToString("yyyy-MM-dd 00:00:00");

                if (!UltimaPalavraSqlWhere(sql))
                {
                    // Only the first condition follows WHERE directly. Each later condition is
                    // joined with "and".
                    sql += "and ";
                }
                sql += String.Format(" pedido.ped_datainclusao >= '{0}'", dataInicialFormatada);
            }

            if (dadosCliente["dataFinal"] != null)
            {
                // The end date keeps its own time of day. A value without a time therefore stops
                // at 00:00:00 of that day.
                var dataFinalFormatada = Convert.ToDateTime(dadosCliente["dataFinal"]).ToString("yyyy-MM-dd HH:mm:ss");

                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += "and ";
                }
                sql += String.Format(" pedido.ped_datainclusao <= '{0}'", dataFinalFormatada);
            }

            if (dadosCliente["cli_id"] != null)
            {
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += "and ";
                }
                // Convert.ToInt64 turns the id into a number before it goes into the text. A
                // non-numeric id throws before any query runs.
                sql += String.Format(" pedido.cli_id = {0}", Convert.ToInt64(dadosCliente["cli_id"]));
            }

            if (dadosCliente["ven_id"] != null)
            {
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += " and ";
                }
                sql += String.Format(" pedido.ven_id = {0}", Convert.ToInt64(dadosCliente["ven_id"]));
            }

            sql += " ORDER by Pedido.Id desc limit 100;";
               return Newtonsoft.Json.JsonConvert.SerializeObject(
                _repositorioPedidoDto.ComandoSql(sql).ToList());
        }

      
        /// <summary>
        /// Creates the order, then sets its number, then adds items, then adds payment forms, in
        /// that sequence. Any exception returns false. Rows saved by earlier steps are not removed
        /// here.
        /// </summary>
        public  bool Incluir(dynamic dados)
        {
            try
            {
                var pdvAppService = new PdvAppService();
                Pdv dadosPdv = pdvAppService.RetornaDadosPdv();
                var statusPedidoAppService = new StatusPedidoAppService();
                // A new order always starts in the status returned by RetornaStatusInicial.
                long statusPedido = statusPedidoAppService.RetornaStatusInicial();

                PedidoPdvDTO dadosPedido = new JavaScriptSerializer().Deserialize<PedidoPdvDTO>(dados);

                // The number starts empty because it depends on the Id the insert generates.
                // Expected delivery and validity are both set to 10 days from now, ignoring the
                // input.
                var pedido = _repositorioPedido.Incluir(new Pedido(dadosPdv.loc_id, "",
                                                    dadosPedido.cli_id,
                                                    dadosPedido.ClienteId,
                                                    dadosPedido.ven_id,
                                                    dadosPedido.ped_datainclusao,
                                                    DateTime.Now.AddDays(10),
                                                    DateTime.Now.AddDays(10),
                                                    dadosPedido.ped_observacao,
                                                    dadosPedido.ped_responsavelpedido,
                                                    dadosPedido.pes_cep,
                                                    dadosPedido.pes_cidade,
                                                    dadosPedido.pes_uf,
                                                    dadosPedido.pes_bairro,
                                                    dadosPedido.pes_nroestabelecimento,
                                                    dadosPedido.pes_endereco,
                                                    dadosPedido.pes_telefone,
                                                    statusPedido
                                          ));
                // The number is the generated Id, then the cash register number, then "P"; for
                // example, Id 57 with NroCaixa 3 gives "573P". A second Editar is needed to save
                // it because the Id exists only after the insert.
                pedido.ped_numero = string.Concat(pedido.Id, dadosPdv.NroCaixa, "P");
                _repositorioPedido.Editar(pedido);
                var pedidoItemAppService = new PedidoItemAppService();
                // Items and payment forms are keyed by the local order Id. The order-level freight
                // is handed to the item service.
                pedidoItemAppService.Incluir((int)pedido.Id, dadosPedido.itens, dadosPedido.valorFrete);

                var pedidoFormaPgtoAppService = new PedidoFormaPgtoAppService();
                pedidoFormaPgtoAppService.Incluir((int)pedido.Id, dadosPedido.formasPagamento);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up the order by its local Id and copies only ped_id from the dynamic data. It
        /// returns true whenever it completes, and errors propagate as exceptions.
        /// </summary>
        public bool Editar(int codigoPedidoPdv, dynamic dados)
        {
            Pedido resultado = _repositorioPedido.BuscarPorId(codigoPedidoPdv);
            resultado.ped_id = dados.ped_id;

            _repositorioPedido.Editar(resultado);

            return true;
        }

        /// <summary>
        /// Cancelling only sets ped_ativo to false, and the row stays. ListarTodos and Buscar do
        /// not filter on ped_ativo, so cancelled orders still appear there. Any exception gives
        /// false.
        /// </summary>
        public bool Cancelar(int codigoPedidoPdv)
        {
            try
            {
                Pedido resultado = _repositorioPedido.BuscarPorId(codigoPedidoPdv);
                resultado.ped_ativo = false;
                _repositorioPedido.Editar(resultado);

                return true;
            }
            catch(Exception)
            {
                return false;
            }     
        }

        /// <summary>
        /// Looks up the order by ped_id, not by local Id. If none matches, nothing changes and true
        /// is still returned.
        /// </summary>
        public bool EditarSituacaoPedidoAposEmissaoNfe(long codigoPedido)
        {
            var pedido = _repositorioPedido.Buscar((p) => p.ped_id == codigoPedido);
            if (pedido != null)
            {
                var listaItens = _repositorioPedidoItem.Consultar<PedidoItem>((i) => i.ped_id == pedido.ped_id).ToList();

                SituacaoPedido _statusPedido = SituacaoPedido.ATENDIDO;
                
                // Each item contributes quantity − (delivered + returned), and the results are
                // summed over all items. A sum ≤ 0 gives FINALIZADO, otherwise ATENDIDO. Example:
                // items of 5 with 3 delivered and 2 with 2 delivered leave 2, so ATENDIDO. Because
                // the values are summed, an item delivered 6 of 5 (−1) offsets another item with 1
                // pending (+1), giving 0 and FINALIZADO.
                if (listaItens.Sum((i) => ((i.pdi_quantidade - (CheckValue.CheckDecimal(i.pdi_qtdeentregue) + CheckValue.CheckDecimal(i.pdi_qtdedevolvido)))))<=0)
                {                
                    _statusPedido = SituacaoPedido.FINALIZADO;
                }
                
                // An active StatusPedido with this situation must exist. Otherwise the method
                // throws before the order is edited.
                var statusPedido = _repositorioStatusPedido.Buscar((s) => s.stp_situacao == (int)_statusPedido && s.stp_ativo == true);

                if (statusPedido == null)
                {
                    throw new Exception("Status de pedido não encontrado.");
                }

                pedido.stp_id = statusPedido.stp_id;

                _repositorioPedido.Editar(pedido);

                var sincronizaDadosAppService = new SincronizaDadosAppService();

                dynamic objeto = new System.Dynamic.ExpandoObject();
                objeto.ped_id = pedido.ped_id;

                string dados = JsonConvert.SerializeObject(objeto);

                // The change is stored as a pending sync entry with the endpoint path, POST, a
                // JSON body holding ped_id, and the local Id. Enviar then sends it using the entry
                // Id set by Incluir.
                var sincronizacaoPendente = new SincronizacaoDadosPendentes("Pedido/EditarSituacaoPedidoAposEmissaoNfe", "POST", dados, "", (long)pedido.Id, "");
                sincronizaDadosAppService.Incluir(sincronizacaoPendente);

                sincronizaDadosAppService.Enviar(sincronizacaoPendente.Id);
            }

            return true;
        }

        /// <summary>
        /// Copies the stored order into a DTO. It then loads only items still pending and rescales
        /// the payment forms to their current total.
        /// </summary>
        public string RetornaPedido(int idPedido)
        {
            var resultado = new RetornaPedidoDTO();

            Pedido pedido = _repositorioPedido.BuscarPorId(idPedido);

            resultado.Id = pedido.Id;
            resultado.ped_id = pedido.ped_id;
            resultado.loc_id = pedido.loc_id;
            resultado.ped_numero = pedido.ped_numero;
            resultado.ped_datainclusao = pedido.ped_datainclusao;
            resultado.ped_dataprevisaoentrega = pedido.ped_dataprevisaoentrega;
            resultado.ped_datavalidade = pedido.ped_datavalidade;
            resultado.ped_observacao = pedido.ped_observacao;
            resultado.ped_responsavelpedido = pedido.ped_responsavelpedido;
            resultado.pes_cep = pedido.pes_cep;
            resultado.pes_cidade = pedido.pes_cidade;
            resultado.pes_uf = pedido.pes_uf;
            resultado.pes_bairro = pedido.pes_bairro;
            resultado.pes_nroestabelecimento = pedido.pes_nroestabelecimento;
            resultado.pes_endereco = pedido.pes_endereco;
            resultado.pes_telefone = pedido.pes_telefone;
            resultado.stp_id = pedido.stp_id;
            // Order-level freight is reported as 0. Each item's own pdi_valorfrete still comes
            // back and is counted in the total below.
            resultado.valorFrete = 0;
            resultado.ven_id = pedido.ven_id;
            resultado.ClienteId = pedido.ClienteId;
            resultado.cli_id = pedido.cli_id;

            var _repositorioPedidoItem = new RepositorioBase<RetornaPedidoItemDTO>();
            // Returns only non-service products that still have quantity pending. pdi_quantidade
            // is replaced by the remaining amount; for example, 10 ordered, 4 delivered and 1
            // returned gives 5. The pro_servico = 0 condition also drops items with no matching
            // Produto, despite the LEFT JOIN. GROUP_CONCAT joins the grid modality descriptions of
            // the item's grade.
            var sql = @"SELECT 
                                    PedidoItem.PedidoId, 
                                    PedidoItem.pdi_id, 
                                    PedidoItem.pro_id, 
                                    PedidoItem.prg_id, 
                                    PedidoItem.pdi_quantidade - COALESCE(PedidoItem.pdi_qtdeentregue, 0) - COALESCE(PedidoItem.pdi_qtdedevolvido, 0) as pdi_quantidade, 
                                    PedidoItem.pdi_valorunitario, 
                                    PedidoItem.pdi_valoracrescimo, 
                                    PedidoItem.pdi_valordesconto,
                                    PedidoItem.pdi_valortotal, 
                                    PedidoItem.pdi_custoatual, 
                                    PedidoItem.pdi_customedio, 
                                    PedidoItem.pdi_nroordemcompra, 
                                    PedidoItem.pdi_nroitemordemcompra,
                                    PedidoItem.pdi_basecalculoicms, 
                                    PedidoItem.pdi_percentualicms, 
                                    PedidoItem.pdi_valoricms,
                                    PedidoItem.pdi_ncm, 
                                    PedidoItem.pdi_ncmext, 
                                    PedidoItem.pdi_valorfrete, 
                                    PedidoItem.pdi_valorseguro, 
                                    PedidoItem.pdi_valoroutrasdespesas,
                                    PedidoItem.pdi_observacao, 
                                    Produto.pro_descricao,
                                    (
                                        SELECT GROUP_CONCAT(ModalidadeGrade.mgp_descricao) 
                                        FROM ModalidadeGrade
                                        LEFT JOIN ProdutoModalidadeGrade ON ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id
                                        WHERE ProdutoGrade.pro_id = PedidoItem.pro_id 
                                          AND ProdutoModalidadeGrade.prg_id = PedidoItem.prg_id
                                          AND ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id
                                    ) AS mgp_descricao,		
                                    PedidoItem.ltp_id, 
                                    PedidoItem.ltp_nome,
                                    Produto.pro_codigo, 
                                    Produto.pro_ean, 
                                    Produto.pro_ncm, 
                                    Produto.ump_id, 
                                    UnidadeMedida.ump_casasdecimais
                                FROM 
                                    PedidoItem
                                LEFT JOIN Produto ON PedidoItem.pro_id = Produto.pro_id
                                LEFT JOIN ProdutoGrade ON ProdutoGrade.prg_id = PedidoItem.prg_id
                                LEFT JOIN UnidadeMedida ON Produto.ump_id = UnidadeMedida.ump_id
                                WHERE 
                                    Produto.pro_servico = 0 
                                    AND PedidoItem.pdi_quantidade > (
                                        COALESCE(PedidoItem.pdi_qtdeentregue, 0) + COALESCE(PedidoItem.pdi_qtdedevolvido, 0)
                                    )
                                    AND PedidoItem.PedidoId =" + pedido.Id;
            
            resultado.itens = _repositorioPedidoItem.ComandoSql(sql).ToList();

            // The total uses the remaining quantity and leaves out insurance, unlike the listing
            // total. Example: 5 × 2.00 + 1.00 surcharge + 0.50 freight − 1.00 discount = 10.50.
            decimal valorTotalPedido = resultado.itens.Sum(x => (x.pdi_quantidade * x.pdi_valorunitario)
                                                          + CheckValue.CheckDecimal(x.pdi_valoracrescimo)
                                                          + CheckValue.CheckDecimal(x.pdi_valorfrete)
                                                          + CheckValue.CheckDecimal(x.pdi_valoroutrasdespesas)
                                                          - CheckValue.CheckDecimal(x.pdi_valordesconto));

            resultado.formasPagamento = _repositorioFormaPgto.Consultar<PedidoFormaPgto>(ped => ped.PedidoId == pedido.Id).ToList();

            // One payment form takes the whole total. Zero or several forms go to the proportional
            // adjustment, which leaves an empty list untouched.
            if (resultado.formasPagamento.Count == 1)
            {
                resultado.formasPagamento[0].pfp_valor = valorTotalPedido;
            }
            else
            {
                // Calcula a proporção das formas de pagamento para o valor total do pedido
                AjustarFormasPagamentoProporcionais(resultado.formasPagamento, valorTotalPedido);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(resultado);

        }

        /// <summary>
        /// Scales each payment by total ÷ current sum so the amounts keep their ratios. Example: a
        /// total of 90 with payments of 60 and 40 (sum 100) gives a factor of 0.9, so 54 and 36. If
        /// the sum is zero, nothing changes.
        /// </summary>
        private void AjustarFormasPagamentoProporcionais(List<PedidoFormaPgto> formasPagamento, decimal valorTotalPedido)
        {
            // Soma os valores das formas de pagamento
            decimal somaFormasPagamento = formasPagamento.Sum(fp => fp.pfp_valor);

            // Se a soma for zero, não há necessidade de ajustar
            if (somaFormasPagamento == 0) return;

            // Calcula o fator de ajuste com base na proporção entre o valor total do pedido e a soma dos valores
            decimal fatorAjuste = valorTotalPedido / somaFormasPagamento;

            // Ajusta cada valor de pagamento múltiplo proporcionalmente
            for (int i = 0; i < formasPagamento.Count; i++)
            {
                // Nothing is rounded here. A factor such as 1/3 leaves long decimal fractions in
                // each amount.
                formasPagamento[i].pfp_valor = formasPagamento[i].pfp_valor * fatorAjuste;
            }

            // Ajusta o valor da última forma de pagamento para compensar arredondamentos
            decimal diferenca = valorTotalPedido - formasPagamento.Sum(fp => fp.pfp_valor);
            if (formasPagamento.Count > 0)
            {
                // Adds any leftover from the decimal division to the last payment, so the amounts
                // sum exactly to valorTotalPedido.
                formasPagamento[formasPagamento.Count - 1].pfp_valor += diferenca;
            }
        }
    }

}
