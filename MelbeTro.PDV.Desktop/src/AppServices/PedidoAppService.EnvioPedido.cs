/*
 * Sends a locally stored order to the MelbeTro API. It loads the order, its items and its payment
 * entries from the local repositories, then builds a JSON body with per-item fields and header
 * totals summed from the items, and posts it to pedido/IncluirPedido. The first Pdv record
 * supplies loc_id and emp_id, and the logged-in user's code is sent as usu_id. On an OK status the
 * response body is parsed and passed to Editar with the order id; any other status returns false
 * without calling Editar.
 */
using MelbeTro.Data.Local.Entidades;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class PedidoAppService
    {
        public Boolean EnviarPedidoMelbetro(Int32 codigoPedido)
        {
            Pedido pedido = _repositorioPedido.BuscarPorId(codigoPedido);
            // First() throws when the Pdv table is empty, so at least one Pdv record must exist
            // before an order can be sent.
            Data.Local.Entidades.Pdv pdv = _repositorioPdv.ListarTodos().First();
            Decimal valoroutras = 0;
            // These totals are nullable, so lifted addition makes a sum null as soon as one item
            // holds null for that field, and a null total is sent as JSON null; only the freight
            // total is turned back into 0 when the header is built.
            Decimal? somadesconto = 0;
            Decimal? somaacres = 0;
            Decimal? somafrete = 0;
            Decimal? somaoutros = 0;
            var listaPedidoitem = new List<dynamic>();
            foreach (PedidoItem pi in _repositorioPedidoItem.ComandoSql("SELECT * from PedidoItem WHERE PedidoId = " + pedido.Id.ToString()))
            {
                dynamic itempedido = new JObject();
                itempedido.pro_id = pi.pro_id;
                itempedido.pdi_valortotal = pi.pdi_valortotal;
                itempedido.pdi_valordesconto = pi.pdi_valordesconto;
                itempedido.pdi_valoracrescimo = pi.pdi_valoracrescimo;
                itempedido.pdi_valorunitario = pi.pdi_valorunitario;
                itempedido.pdi_quantidade = pi.pdi_quantidade;
                itempedido.pdi_basecalculoicms = pi.pdi_basecalculoicms;
                itempedido.pdi_percentualicms = pi.pdi_percentualicms;
                itempedido.pdi_valoricms = pi.pdi_valoricms;
                // The ICMS ST base, rate and value are sent as 0 for every item, whatever the
                // stored item holds.
                itempedido.pdi_basecalculoicmsst = 0;
                itempedido.pdi_percentualicmsst = 0;
                itempedido.pdi_valoricmsst = 0;
                // Item totals accumulate here and become ped_valorTotalitens; for example, items
                // of 10.00 and 5.50 give 15.50.
                valoroutras = valoroutras + pi.pdi_valortotal;
                somadesconto = somadesconto + pi.pdi_valordesconto;
                somaacres = somaacres + pi.pdi_valoracrescimo;
                somafrete = somafrete + pi.pdi_valorfrete;
                // A null other-expenses value counts as 0, so this total never becomes null.
                somaoutros = somaoutros + (pi.pdi_valoroutrasdespesas == null ? 0 : pi.pdi_valoroutrasdespesas);
                listaPedidoitem.Add(itempedido);

            }
            var listaFatura = new List<dynamic>();
            foreach (PedidoFormaPgto pf in _repositorioFormaPgto.ComandoSql("SELECT * from PedidoFormaPgto WHERE PedidoId = " + pedido.Id.ToString()))
            {
                dynamic fatura = new JObject();
                fatura.fpg_id = pf.fpg_id;
                fatura.cpg_id = pf.cpg_id;
                fatura.pfp_valor = pf.pfp_valor;
                listaFatura.Add(fatura);
            }

            dynamic JsonEnviar = new JObject();
            JsonEnviar.loc_id = pdv.loc_id;
            JsonEnviar.emp_id = pdv.emp_id;
            JsonEnviar.usu_id = Program.DadosLogin.codigo;
            // The client is read through a newly created repository; if no client matches
            // ClienteId, the null-conditional yields null and pes_id is sent as null.
            JsonEnviar.pes_id = new Data.Local.Repositorios.RepositorioBase<Cliente>(new Data.Local.BancoDados()).BuscarPorId(pedido.ClienteId)?.pes_id;

            JsonEnviar.ped_valorTotalitens = valoroutras;
            JsonEnviar.ped_valorTotalDesc = somadesconto;
            JsonEnviar.ped_valorTotalAcre = somaacres;
            JsonEnviar.ped_valorfrete = somafrete ?? 0;
            JsonEnviar.ped_valoroutrasdespesas = somaoutros;
            JsonEnviar.ped_datainclusao = pedido.ped_datainclusao;
            JsonEnviar.ped_dataprevisaoentrega = pedido.ped_dataprevisaoentrega;
            JsonEnviar.ped_datavalidade = pedido.ped_datavalidade;
            JsonEnviar.ven_id = pedido.ven_id;
            JsonEnviar.ped_observacao = "PEDIDO ENVIADO DO NEWPDV";
            JsonEnviar.ped_responsavelpedido = pedido.ped_responsavelpedido;
            JsonEnviar.pes_cep = pedido.pes_cep;
            JsonEnviar.pes_cidade = pedido.pes_cidade;
            JsonEnviar.pes_uf = pedido.pes_uf;
            JsonEnviar.pes_bairro = pedido.pes_bairro;
            JsonEnviar.pes_nroestabelecimento = pedido.pes_nroestabelecimento;
            JsonEnviar.pes_endereco = pedido.pes_endereco;
            JsonEnviar.pes_telefone = pedido.pes_telefone;
            JsonEnviar.itensPedido = new JArray();
            JsonEnviar.itensPedido.Add(listaPedidoitem);
            JsonEnviar.fatura = new JArray();
            JsonEnviar.fatura.Add(listaFatura);
            // trn_id, trv_id and stp_id are fixed values sent with every order.
            JsonEnviar.trn_id = null;
            JsonEnviar.trv_id = 0;
            JsonEnviar.stp_id = 1;
            var conteudo = new StringContent(JsonEnviar.ToString(), Encoding.UTF8, "application/json");
            // The returned tuple carries the HTTP status in Item1 and the response body as a
            // string in Item2.
            var retorno = new Http().Post(Program.ApiMelbeTro+ "pedido/IncluirPedido", conteudo, true);
            if (retorno.Item1 == System.Net.HttpStatusCode.OK)
            {            
                // The response is parsed as JSON only after a 200 OK, so a body that is not JSON
                // would throw here rather than on a failed call.
                Editar((int)pedido.Id, JObject.Parse(retorno.Item2));
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
