/*
 * Serves the /condicional REST endpoint, which answers CORS preflight requests and, on an
 * authenticated POST, turns a JSON CondicionalDTO into one VendaCondicional record plus one
 * VendaCondicionalItem per posted item inside a single database transaction. The vendedor is
 * looked up by the posted usu_id and the cliente by CPF or CNPJ, and their ids are copied onto the
 * record before it is inserted. While the rows are saved, a parallel dynamic object collects the
 * saved fields. After the commit, that object is serialized, queued through
 * SincronizaDadosAppService as a pending POST to VendaCondicional/Incluir, and sent. Other HTTP
 * methods get a 404.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace MelbeTro.PDV.Desktop.RestServer
{
    [RestResource]
    public class CondicionalResource
    {
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = "/condicional")]
        public IHttpContext IncluirPreVenda(IHttpContext context)
        {
            // These headers are added before any branching, so the preflight reply, the error
            // replies and the success reply all carry them.
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            // A preflight request is answered with 200 before authentication, so the browser can
            // go on to send the real POST.
            if (context.Request.HttpMethod == HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.OK;
                context.Response.SendResponse("Ok");
                return context;
            }

            if (context.Request.HttpMethod == HttpMethod.POST)
            {
                // Authentication is checked before the payload is read, so a rejected request
                // never touches the database.
                if (!Autenticacao.AutenticaUsuario(context))
                {
                    return Autenticacao.RetornaErroAutenticacao(context);
                }

                var request = context.Request;

                var dadosCondicional = JsonConvert.DeserializeObject<CondicionalDTO>(request.Payload);

                // This rejection happens before the transaction opens, so there is nothing to
                // undo; it sets the status and description and returns without calling
                // SendResponse.
                if (dadosCondicional.itens.Count == 0)
                {
                    context.Response.StatusCode = HttpStatusCode.UnprocessableEntity;
                    context.Response.StatusDescription = "O registro de CONDICIONAL não possui itens.";
                    return context;
                }


                var bd = new BancoDados();
                (bd).BeginTransaction();
                // Numa falha (vendedor ou cliente não achado) a transação é desfeita: aberta, prenderia o banco e a requisição seguinte nesta thread entraria nela.
                try
                {


                var vendaCondicional = new VendaCondicional();

                var repositorioVendedor = new RepositorioBase<Vendedor>(bd);
                var vendedor = repositorioVendedor.Buscar(v => v.usu_id == dadosCondicional.usu_id);
                vendaCondicional.ven_id = vendedor.ven_id;

                var repositorioCliente = new RepositorioBase<Cliente>(bd);
                // A non-empty pef_cpf selects the CPF lookup; otherwise the cliente is matched on
                // pej_cnpj, even if that is empty as well.
                var cliente = !string.IsNullOrEmpty(dadosCondicional.cliente.pef_cpf) ? repositorioCliente.Buscar(c => c.pef_cpf == dadosCondicional.cliente.pef_cpf) : repositorioCliente.Buscar(c => c.pej_cnpj == dadosCondicional.cliente.pej_cnpj);
                vendaCondicional.ClienteId = (long)cliente.Id;

                // cli_id is nullable on the cliente and is copied only when present; otherwise the
                // record keeps its own value.
                if (cliente.cli_id != null)
                    vendaCondicional.cli_id = cliente.cli_id.Value;

                vendaCondicional.vnc_numero = dadosCondicional.numero;
                vendaCondicional.vnc_datalancamento = DateTime.Now;
                vendaCondicional.vnc_prazoretorno = Convert.ToDateTime(dadosCondicional.dataRetorno).ToLocalTime();
                vendaCondicional.vnc_levarparacliente = false;
                vendaCondicional.vnc_entregaagendada = null;
                vendaCondicional.vnc_enderecoentrega = "";
                vendaCondicional.vnc_telefonecliente = dadosCondicional.telefone;
                vendaCondicional.vnc_observacao = dadosCondicional.observacao;
                vendaCondicional.vnc_situacao = 1;

                // _retorno holds only the fields sent in the sync payload, not the full entity.
                dynamic _retorno = new ExpandoObject();

                if (!string.IsNullOrEmpty(dadosCondicional.assinaturaCliente))
                {
                    // Everything before the first comma is dropped, as in a data URL prefix. Text
                    // with no comma makes the index throw, and the outer catch then rolls back.
                    string asCli = dadosCondicional.assinaturaCliente.Split(',')[1];

                    byte[] imagemAssinaturaCliente = Convert.FromBase64String(asCli);

                    // Atribuindo a imagem de cada assinatura na Venda referente
                    vendaCondicional.vnc_imagemassinaturacliente = imagemAssinaturaCliente;
                    // The payload carries the base64 text, while the record stores the decoded
                    // bytes.
                    _retorno.vnc_imagemassinaturacliente = asCli;
                }

                var repositorioCondicional = new RepositorioBase<VendaCondicional>(bd);
                var condicional = repositorioCondicional.Incluir(vendaCondicional);

                _retorno.vnc_numero = vendaCondicional.vnc_numero;
                _retorno.vnc_prazoretorno = vendaCondicional.vnc_prazoretorno;
                _retorno.vnc_levarparacliente = vendaCondicional.vnc_levarparacliente;
                _retorno.vnc_entregaagendada = vendaCondicional.vnc_entregaagendada;
                _retorno.vnc_enderecoentrega = vendaCondicional.vnc_enderecoentrega;
                _retorno.vnc_telefonecliente = vendaCondicional.vnc_telefonecliente;
                _retorno.vnc_observacao = vendaCondicional.vnc_observacao;
                _retorno.vnc_situacao = vendaCondicional.vnc_situacao;
                _retorno.ven_id = vendaCondicional.ven_id;
                _retorno.cli_id = vendaCondicional.cli_id;

                List<dynamic> itens = new List<dynamic>();

                var repositorioItensCondicional = new RepositorioBase<VendaCondicionalItem>(bd);

                // Sequence numbers follow the posted order, starting at 1: three items get 1, 2
                // and 3.
                int sequencia = 1;
                foreach (var item in dadosCondicional.itens)
                {
                    var modelo = new VendaCondicionalItem();
                    // Both ids are left null; the item is tied to its header only through
                    // VendaCondicionalId.
                    modelo.vci_id = null;
                    modelo.VendaCondicionalId = vendaCondicional.Id;
                    modelo.vnc_id = null;
                    modelo.pro_id = item.pro_id;
                    modelo.prg_id = item.prg_id;
                    modelo.vci_sequencia = sequencia;
                    modelo.vci_quantidade = item.quantidade;
                    modelo.vci_valorun = item.valorvenda;
                    modelo.vci_devolvido = 0;

                    sequencia++;

                    // Each item is inserted inside the same transaction, so a failure on any item
                    // rolls back the header and the earlier items.
                    repositorioItensCondicional.Incluir(modelo);

                    dynamic _temp = new ExpandoObject();

                    _temp.pro_id = modelo.pro_id;
                    _temp.prg_id = modelo.prg_id;
                    _temp.vci_sequencia = modelo.vci_sequencia;
                    _temp.vci_quantidade = modelo.vci_quantidade;
                    _temp.vci_valorun = modelo.vci_valorun;

                    itens.Add(_temp);
                }

                _retorno.itens = itens;

                // The commit comes before the sync step, so the sale stays saved even when queuing
                // or sending fails.
                bd.Commit();

                try
                {
                    var envioPendenteService = new SincronizaDadosAppService();

                    string conteudo = JsonConvert.SerializeObject(_retorno);
                    // The pending entry records the remote route, the HTTP verb, the JSON body,
                    // the entity name, the local id and the key field name vnc_id.
                    var sincronizacaoDadosPendentes = new SincronizacaoDadosPendentes(
                        "VendaCondicional/Incluir",
                        "POST",
                        conteudo,
                        "VendaCondicional",
                        (long)condicional.Id,
                        "vnc_id"
                    );
                    envioPendenteService.Incluir(sincronizacaoDadosPendentes);
                    // The entry is added first so that it has an Id to send by.
                    envioPendenteService.Enviar(sincronizacaoDadosPendentes.Id);
                }
                catch (Exception)
                {
                    // A failed sync still answers 200 "Ok" to the client, the same as the success
                    // path, because the data is already committed.
                    context.Response.ContentType = ContentType.JSON;
                    context.Response.SendResponse(HttpStatusCode.OK, "Ok");
                    return context;
                }

                context.Response.ContentType = ContentType.JSON;
                context.Response.SendResponse(HttpStatusCode.OK, "Ok");
                return context;
                }
                catch (Exception)
                {
                    bd.Rollback();
                    throw;
                }
            }

            // The route accepts every method, but only OPTIONS and POST are handled; anything else
            // falls through to this 404.
            context.Response.StatusCode = HttpStatusCode.NotFound;
            context.Response.SendResponse("404");

            return context;
        }
    }
}
