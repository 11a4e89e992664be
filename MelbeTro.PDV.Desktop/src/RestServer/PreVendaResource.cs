/*
 * Stores PreVenda orders posted by a client and reports NotaFiscal totals for a user. /prevenda
 * accepts only POST: it deserializes the payload into PreVendaDTO, copies header fields onto a
 * PreVenda entity, and links a local Cliente by CPF or CNPJ. It then inserts the header and its
 * items through repositories sharing one BancoDados transaction. /dadosnotas returns date and
 * total of the NotaFiscal rows whose Vendedor has a given usu_id and whose emission day lies in a
 * date range.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;

namespace MelbeTro.PDV.Desktop.RestServer
{
    [RestResource]
    public class PreVendaResource
    {
        [RestRoute(PathInfo = @"/prevenda")]
        public IHttpContext IncluirPreVenda(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = Grapevine.Shared.HttpStatusCode.Ok;
                context.Response.SendResponse("Ok", false);

                return context;
            }
            // Authentication is checked inside the POST branch, so any method other than OPTIONS
            // or POST skips it and ends in the 404 reply below.
            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.POST)
            {
                if (!Autenticacao.AutenticaUsuario(context))
                {
                    return Autenticacao.RetornaErroAutenticacao(context);
                }
                var request = context.Request;
                PreVendaDTO dadosPreVenda = JsonConvert.DeserializeObject<PreVendaDTO>(request.Payload);

                // An order with no items is refused with status 422 and a description, before
                // anything is written.
                if (dadosPreVenda.itens.Count == 0)
                {
                    context.Response.StatusCode = Grapevine.Shared.HttpStatusCode.UnprocessableEntity;
                    context.Response.StatusDescription = "O registro de Pré-Venda não possui itens.";

                    return context;
                }

                var pv = new PreVenda();
                pv.usu_id = dadosPreVenda.usuario.usu_id;
                pv.usu_nome = dadosPreVenda.usuario.usu_nome;
                // ToLocalTime converts a UTC or unspecified-kind value to the machine's local time
                // and leaves a local-kind value unchanged.
                pv.pre_datahora = dadosPreVenda.data.ToLocalTime();
                // A non-null description marks a FormaPagamento as chosen; otherwise fpg_id stays
                // at its default even if the payload had an id. The condicaoPagamento block
                // follows the same rule.
                if (dadosPreVenda.formaPagamento.fpg_descricao != null)
                {
                    pv.fpg_id = dadosPreVenda.formaPagamento.fpg_id;
                    pv.fpg_descricao = dadosPreVenda.formaPagamento.fpg_descricao;
                }

                if (dadosPreVenda.condicaoPagamento.cpg_descricao != null)
                {
                    pv.cpg_id = dadosPreVenda.condicaoPagamento.cpg_id;
                    pv.cpg_descricao = dadosPreVenda.condicaoPagamento.cpg_descricao;
                }

                pv.pre_valordesconto = dadosPreVenda.valorDesconto;
                pv.pre_valor = dadosPreVenda.valorTotal;
                pv.numeroPreVenda = dadosPreVenda.numeroPreVenda;
                pv.pre_status = 0;

                var bd = new BancoDados();

                // Header and items go through repositories built on this one BancoDados, so they
                // commit together; the catch rolls everything back and rethrows, so a header is
                // never kept without its items.
                bd.BeginTransaction();
                try
                {

                var repositorioBase = new RepositorioBase<PreVenda>(bd);

                // This runs only when a client name is present; the CPF is preferred over the CNPJ
                // both for the stored document and for the lookup.
                if (dadosPreVenda.cliente.pes_nome != null)
                {
                    pv.cli_cpfcnpj = string.IsNullOrEmpty(dadosPreVenda.cliente.pef_cpf) ? dadosPreVenda.cliente.pej_cnpj : dadosPreVenda.cliente.pef_cpf;
                    pv.cli_nome = dadosPreVenda.cliente.pes_nome;

                    var repositorioBaseCliente = new RepositorioBase<Cliente>(bd);
                    Cliente cli = null;
                    if (!String.IsNullOrEmpty(dadosPreVenda.cliente.pef_cpf))
                    {
                        cli = repositorioBaseCliente.Buscar(c => c.pef_cpf == dadosPreVenda.cliente.pef_cpf);
                    }
                    else if (!String.IsNullOrEmpty(dadosPreVenda.cliente.pej_cnpj))
                    {
                        cli = repositorioBaseCliente.Buscar(c => c.pej_cnpj == dadosPreVenda.cliente.pej_cnpj);
                    }
                    // With no matching Cliente, or neither document given, ClienteId stays null
                    // while name and document are still stored.
                    pv.ClienteId = cli?.Id;
                }
                // Each item takes IdPreVenda from the entity Incluir returns, which is why pv is
                // reassigned.
                pv = repositorioBase.Incluir(pv);

                var repoPreVendaItem = new RepositorioBase<PreVendaItem>(bd);

                var preVendaItem = new PreVendaItem();
                // valorvenda goes into pri_valorunitario and ean into pro_ean; every item is
                // inserted on its own call inside the shared transaction.
                foreach (PreVendaItemDTO item in dadosPreVenda.itens)
                {
                    preVendaItem = new PreVendaItem();
                    preVendaItem.IdPreVenda = pv.Id;
                    preVendaItem.prg_id = item.prg_id;
                    preVendaItem.pri_qtde = item.quantidade;
                    preVendaItem.pri_valordesconto = item.valordesconto;
                    preVendaItem.pri_valorunitario = item.valorvenda;
                    preVendaItem.pro_descricao = item.pro_descricao;
                    preVendaItem.pro_id = item.pro_id;
                    preVendaItem.pro_ean = item.ean;

                    repoPreVendaItem.Incluir(preVendaItem);
                }

                bd.Commit();
                }
                catch (Exception)
                {
                    bd.Rollback();
                    throw;
                }

                context.Response.ContentType = Grapevine.Shared.ContentType.TEXT;
                context.Response.SendResponse(Grapevine.Shared.HttpStatusCode.Ok, "Ok");
                return context;
            }

            context.Response.StatusCode = Grapevine.Shared.HttpStatusCode.NotFound;
            context.Response.SendResponse("404", false);
            return context;
        }

        [RestRoute(PathInfo = @"/dadosnotas")]
        public IHttpContext DadosNotas(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");


            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = Grapevine.Shared.HttpStatusCode.Ok;
                context.Response.SendResponse("Ok", false);

                return context;
            }

            if (!Autenticacao.AutenticaUsuario(context))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repositorioBase = new RepositorioBase<DadosNotaFiscalDTO>(new BancoDados());
            string usu_id = context.Request.QueryString.Get("usu_id");
            // A missing or non-numeric usu_id leaves idUsuario at 0; because the WHERE tests a
            // Vendedor column, NotaFiscal rows without a matching Vendedor drop out, so the left
            // join behaves like an inner join.
            long.TryParse(usu_id, out var idUsuario);
            string query = " select ntf_dataemissao as data, ntf_valortotal as valorTotal " +
                            "from NotaFiscal" +
                            "\nleft join Vendedor on (NotaFiscal.ven_id = Vendedor.ven_id) " +
                            $"\nwhere Vendedor.usu_id =  {idUsuario}";

            string dataIncial = context.Request.QueryString.Get("dataInicial");
            string dataFinal = context.Request.QueryString.Get("dataFinal");
            // strftime reduces the emission timestamp to yyyy-mm-dd, so both dates must be sent in
            // that form; BETWEEN is inclusive, so sending the same day twice returns that single
            // day. A missing date becomes an empty literal.
            query = query + $"\nand strftime('%Y-%m-%d', notafiscal.ntf_dataemissao) between '{dataIncial?.Replace("'", "''")}' and '{dataFinal?.Replace("'", "''")}'";
            
            // All matching rows are returned unpaged, each with the keys data and valorTotal taken
            // from the column aliases.
            var d = repositorioBase.ComandoSql(query);

            context.Response.ContentType = Grapevine.Shared.ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(d), false);

            return context;
        }
    }
}
