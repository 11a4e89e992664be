/*
 * Sends each locally stored sales order that has no remote order id to the remote order API as one
 * JSON document. For each order it rebuilds the items and payments from their tables and sums the
 * item values into order totals. When a connection is available, it records the request in the
 * pending-synchronization table, posts it, and deletes that record after an OK reply. When
 * offline, it only records the request in that table.
 */
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Regras de negócio encapsuladas para trabalhar com os pedidos de venda do PDV
    /// </summary>
    public partial class PedidoAppService
    {

        #region Eventos Pedido MelbeTro

        public bool EnviarPedidosMelbetro()
        {
            // First() throws if the PDV table is empty; the store and company ids sent with every
            // order come from this first row.
            var pdv = _repositorioPdv.ListarTodos().First();
            // A ped_id of 0 or null marks an order that has not yet received a remote id.
            var pedidosEnviar = _repositorioPedido.ListarTodos()
                .Where(p => p.ped_id == 0 || p.ped_id == null);
            foreach (var item in pedidosEnviar)
            {
                // The totals are recomputed from the item rows, so they are rebuilt from the items
                // on each call.
                decimal totalItens = 0;
                decimal? totalDesconto = 0;
                decimal? totalAcre = 0;
                decimal? frete = 0;
                decimal? totalOutrasDesp = 0;

                var itensPedidos = new List<object>();
                foreach (var p in _repositorioPedidoItem.ComandoSql($"SELECT * from PedidoItem WHERE PedidoId = {item.Id}"))
                {
                    dynamic tagsItem = new JObject();
                    tagsItem.pro_id = p.pro_id;
                    tagsItem.pdi_valortotal = p.pdi_valortotal;
                    tagsItem.pdi_valordesconto = p.pdi_valordesconto;
                    tagsItem.pdi_valoracrescimo = p.pdi_valoracrescimo;
                    tagsItem.pdi_valorunitario = p.pdi_valorunitario;
                    tagsItem.pdi_quantidade = p.pdi_quantidade;
                    tagsItem.pdi_basecalculoicms = p.pdi_basecalculoicms;
                    tagsItem.pdi_percentualicms = p.pdi_percentualicms;
                    tagsItem.pdi_valoricms = p.pdi_valoricms;
                    // ICMS-ST base, rate and value are always sent as zero, whatever the item row
                    // holds.
                    tagsItem.pdi_basecalculoicmsst = 0;
                    tagsItem.pdi_percentualicmsst = 0;
                    tagsItem.pdi_valoricmsst = 0;

                    totalItens += p.pdi_valortotal;
                    totalDesconto += p.pdi_valordesconto;
                    totalAcre += p.pdi_valoracrescimo;
                    frete += p.pdi_valorfrete;
                    // Unlike freight, each null "other expenses" value is replaced by zero before
                    // adding, so this total stays non-null (5 + null gives 5).
                    totalOutrasDesp += p.pdi_valoroutrasdespesas ?? 0;

                    itensPedidos.Add(tagsItem);
                }

                var pagamentos = new List<object>();
                foreach (var fp in _repositorioFormaPgto.ComandoSql($"SELECT * from PedidoFormaPgto WHERE PedidoId = {item.Id}"))
                {
                    dynamic tagsPagamento = new JObject();
                    tagsPagamento.fpg_id = fp.fpg_id;
                    tagsPagamento.cpg_id = fp.cpg_id;
                    tagsPagamento.pfp_valor = fp.pfp_valor;
                    pagamentos.Add(tagsPagamento);
                }

                dynamic tags = new JObject();
                tags.loc_id = pdv.loc_id;
                tags.emp_id = pdv.emp_id;
                tags.usu_id = Program.DadosLogin.codigo;
                // A new repository is created for this lookup; if no client matches ClienteId,
                // pes_id is sent as null.
                tags.pes_id = new RepositorioBase<Cliente>(new BancoDados()).BuscarPorId(item.ClienteId)?.pes_id;
                tags.ped_valorTotalitens = totalItens;
                tags.ped_valorTotalDesc = totalDesconto;
                tags.ped_valorTotalAcre = totalAcre;
                tags.ped_valorfrete = frete ?? 0;
                tags.ped_valoroutrasdespesas = totalOutrasDesp;
                tags.ped_datainclusao = item.ped_datainclusao;
                tags.ped_dataprevisaoentrega = item.ped_dataprevisaoentrega;
                tags.ped_datavalidade = item.ped_datavalidade;
                tags.ven_id = item.ven_id;
                // The local order's own note is not sent; every order carries this fixed text.
                tags.ped_observacao = "PEDIDO ENVIADO DO NEWPDV";
                tags.ped_responsavelpedido = item.ped_responsavelpedido;
                tags.pes_cep = item.pes_cep;
                tags.pes_cidade = item.pes_cidade;
                tags.pes_uf = item.pes_uf;
                tags.pes_bairro = item.pes_bairro;
                tags.pes_nroestabelecimento = item.pes_nroestabelecimento;
                tags.pes_endereco = item.pes_endereco;
                tags.pes_telefone = item.pes_telefone;
                tags.itensPedido = new JArray();
                tags.fatura = new JArray();
                tags.trn_id = null;
                tags.trv_id = 0;

                // Adding an enumerable to a JArray adds each element, so itensPedido and fatura
                // hold one object per item or payment.
                tags.itensPedido.Add(itensPedidos);
                tags.fatura.Add(pagamentos);

                if (Internet.Conectado())
                {
                    Http http = new Http();
                    var data = new StringContent(tags.ToString(), Encoding.UTF8, "application/json");
                    
                    // The request is queued for later synchronization before the POST; the queue
                    // row is removed once the API accepts it.
                    SincronizacaoDadosPendentes sincro = new SincronizacaoDadosPendentes("pedido/IncluirPedido", "POST", tags.ToString(), "Pedido", (int)item.Id, "ped_id");
                    // The queued row stores the same serialized body that is posted, along with
                    // the local order id and the name of the field the reply fills.
                    new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados())
                            .Incluir(sincro);

                    var result = http.Post(Program.ApiMelbeTro + $"pedido/IncluirPedido", data, true);

                    if (result.Item1 == HttpStatusCode.OK)
                    {
                        // The response body is parsed and passed to Editar with the local order
                        // id. The queue row is deleted only after that call.
                        var resultObjeto = JObject.Parse(result.Item2);
                        Editar((int)item.Id, resultObjeto);
                        new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados()).Deletar(sincro);
                    }
                    else
                    {
                        // A non-OK reply stops the loop at once. Later orders are not attempted,
                        // and this order's queue row stays in the table.
                        return false;
                    }
                }
                else
                {
                    // Offline, the order is only queued, and the loop continues with the next
                    // order.
                    SincronizacaoDadosPendentes sincro = new SincronizacaoDadosPendentes("pedido/IncluirPedido", "POST", tags.ToString(), "Pedido", (int)item.Id, "ped_id");
                    new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados())
                            .Incluir(sincro);
                }
            }
            // True is returned whether orders were posted or only queued, and also when there is
            // nothing to send.
            return true;
        }

        #endregion
    }
}
