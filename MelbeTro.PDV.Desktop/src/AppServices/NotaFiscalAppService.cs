/*
 * Cancels, lists, reprints and summarizes consumer fiscal notes, and resends those emitted in
 * offline contingency. Each method opens its own repositories over a new BancoDados, so no state
 * is shared between calls. Cancellation asks the remote API first and only then changes the local
 * note and reverses its financial records. Listing and the average-ticket summary build SQL text
 * directly, passing user input through ListaNumerica and TextoSql. Reprinting reads the stored XML
 * or downloads and stores it before building the receipt.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Services;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Entidades;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class NotaFiscalAppService
    {
        /// <summary>
        /// Only the success message starts with the "OK|" prefix. Every other outcome, including a
        /// partial failure after the API confirmed the cancellation, is returned as plain text
        /// rather than thrown.
        /// </summary>
        public string CancelarNfLS(int NotaFiscalId)
        {
            var repoNFLocal = new RepositorioBase<NotaFiscal>(new BancoDados());
            var notafiscal = repoNFLocal.BuscarPorId(NotaFiscalId);
            // ntf_id is the server-side identifier. A note that was never synchronized has none,
            // so nothing can be sent to the API and the note is left unchanged.
            if (!notafiscal.ntf_id.HasValue)
                return "Este cupom ainda não foi sincronizado com a API, tente realizar o cancelamento mais tarde!";

            var http = new Util.Http();
            dynamic body = new ExpandoObject();
            body.NotaFiscalId = notafiscal.ntf_id;
            // The tuple returned by Post is judged only by its status code in Item1. Any code
            // other than OK is reported as a failed cancellation.
            var result = http.Post(Program.ApiMelbeTro + "nfe/CancelarNfLS", body);
            // This flag separates a failure before the local update from one during the reversals.
            // The catch uses it to warn that the note is already cancelled and must not be
            // cancelled again.
            var notaCancelada = false;
            try
            {
                if (result.Item1 == HttpStatusCode.OK)
                {
                    // Status 2 is written as soon as the API confirms. RetornaTicketMedio leaves
                    // notes with this status out of its totals. Installments, card receipts and
                    // cash movements are then reversed in that order, and an exception in any of
                    // them stops the later ones.
                    notafiscal.ntf_status = 2;
                    repoNFLocal.Editar(notafiscal);
                    notaCancelada = true;

                    var appb = new ContaPagarReceberAppService();
                    appb.EstornarParcelas(notafiscal.Id.Value);

                    var appCartao = new RecebimentoCartaoAppService();
                    appCartao.Excluir(notafiscal.Id, notafiscal.ntf_id);

                    var appCaixa = new MovimentoCaixaAppService();
                    appCaixa.Cancelar(notafiscal.Id.Value);

                    // Finalidade 1 is counted as a sale and 4 as a return in RetornaTicketMedio. A
                    // sale reverses the advance movement, while a return reverses the client or
                    // supplier advance and the return data. Any other value skips these reversals.
                    if (notafiscal.ntf_finalidade == 1)
                    {
                        var appAntecipacao = new AntecipacaoMovimentoAppService();
                        appAntecipacao.EstornarMovimentoAntecipacao(notafiscal.ntf_id);
                    }
                    else if (notafiscal.ntf_finalidade == 4)
                    {
                        var appAntecipacaoCliente = new AntecipacaoClienteFornecedorAppService();
                        appAntecipacaoCliente.EstornaAntecipacaoClienteFornecedor(notafiscal.ntf_id.Value);

                        var nfdAppService = new NotaFiscalDevolucaoAppService();
                        nfdAppService.CancelarDadosDevolucao(notafiscal.ntf_id.Value);
                    }

                    return "OK|Nota Fiscal de Consumidor CANCELADA!";
                }
                else
                    return "Não conseguimos cancelar esta Nota Fiscal de Consumidor! Tente Novamente";
            }
            catch (Exception ex)
            {
                // Reached when an exception occurs after status 2 was saved, so the message tells
                // the user the note is cancelled but its entries may be only partly reversed.
                if (notaCancelada)
                    return "Nota Fiscal de Consumidor CANCELADA, mas houve falha ao estornar os lançamentos. Não cancele novamente: " + ex.Message;
                return "Não conseguimos cancelar esta Nota Fiscal de Consumidor! Tente Novamente";
            }
        }

        /// <summary>
        /// Returns a JSON array of notes, each with its payment rows attached in formaPgto. Missing
        /// dates default to today, so a call with no arguments lists only today's notes.
        /// </summary>
        public string ListaVendasRealizadas(string status, string filtro = null, string dataInicial = null, string dataFinal = null, string idFormaPagamento = null
                                            , string idCondicaoPagamento = null, string finalidade = null, string produtos = null, string documentoFiscal = null)
        {
            if (string.IsNullOrEmpty(dataInicial))
                dataInicial = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());

            if (string.IsNullOrEmpty(dataFinal))
                dataFinal = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());

            var repoListaNotaFiscal = new RepositorioBase<ListaNotaFiscalDTO>(new BancoDados());

            // date() drops the time part, so both bounds include whole days. For example, 2 to 2
            // returns every note emitted on that day. The dates go through TextoSql before being
            // placed in the text.
            var sql = $@"select distinct notafiscal.Id, notafiscal.ntf_id, notafiscal.ntf_numero, notafiscal.ntf_dataemissao, cliente.pes_nome, notafiscal.ntf_chavenfe, notafiscal.ser_id,
                 notafiscal.ntf_cnpjcpfdest, notafiscal.ntf_status, notafiscal.ntf_nomedest,notafiscal.ntf_numeroenderecodest, notafiscal.ntf_protocolonfe, notafiscal.ntf_valortotal, seriefiscal.ser_numero, 
                 seriefiscal.ser_serie, notafiscal.ntf_finalidade, notafiscal.ntf_docfiscal, nfectereferenciada.Id as idReferenciada,  vendedor.ven_nome
                 from notafiscal
                 left outer join seriefiscal on (notafiscal.ser_id = seriefiscal.ser_id)
                 left outer join cliente on(cliente.cli_id = notafiscal.ClienteId)
                 left outer join nfectereferenciada on(notafiscal.ntf_chavenfe = nfectereferenciada.dfr_chave)
                 left join vendedor on(vendedor.ven_id = notafiscal.ven_id)
                 where  date(notafiscal.ntf_dataemissao) >= '{TextoSql(dataInicial)}'and date(notafiscal.ntf_dataemissao) <= '{TextoSql(dataFinal)}'";

            if (!string.IsNullOrEmpty(documentoFiscal))
            {
                // ListaNumerica keeps only digits and commas, so an input like "1, 3;x" becomes
                // "1,3" inside in(...).
                sql += $" and ntf_docfiscal in({ListaNumerica(documentoFiscal)})";
            }

            // A status of 0 means any status. Convert.ToInt32 turns a null string into 0, while
            // non-numeric text throws FormatException.
            var stat = Convert.ToInt32(status);
            if (stat != 0)
                sql += $" and notafiscal.ntf_status = {stat}";

            if (!String.IsNullOrEmpty(finalidade))
                sql += $" and notafiscal.ntf_finalidade in({ListaNumerica(finalidade)})";

            if (!string.IsNullOrEmpty(filtro))
            {
                // A numeric filter matches only the document number exactly, for example "123"
                // gives ntf_numero = 123. Other text, with quotes removed, matches part of the
                // recipient name, or matches the CPF/CNPJ or the access key exactly.
                if (int.TryParse(filtro, out int filtronumeroDocumento))
                    sql += " and notafiscal.ntf_numero  = " + filtronumeroDocumento + " ";
                else
                {
                    filtro = filtro.Replace("'", "");
                    sql = sql + " and (notafiscal.ntf_nomedest like'%" + filtro + "%' or notafiscal.ntf_cnpjcpfdest = '" + filtro + "' or notafiscal.ntf_chavenfe = '" + filtro + "')";
                }
            }

            // An exists subquery is used instead of a join, so a note with several payment rows
            // still appears once. Form and condition are both checked against the same payment
            // row, using equality instead of in(...).
            if (!String.IsNullOrEmpty(idFormaPagamento) || !String.IsNullOrEmpty(idCondicaoPagamento))
            {
                sql += " and exists (      select NotaFiscalFormaPgto.NotaFiscalId from NotaFiscalFormaPgto      where NotaFiscalFormaPgto.NotaFiscalId = notafiscal.Id ";
                if (!String.IsNullOrEmpty(idFormaPagamento))
                    sql += " and NotaFiscalFormaPgto.fpg_id = " + ListaNumerica(idFormaPagamento);
                if (!String.IsNullOrEmpty(idCondicaoPagamento))
                    sql += " and NotaFiscalFormaPgto.cpg_id = " + ListaNumerica(idCondicaoPagamento);

                sql += " )";
            }
            if (!String.IsNullOrEmpty(produtos))
                sql += " and exists (select 1 from NotaFiscalItem where Notafiscal.Id = NotaFiscalItem.NotafiscalId and NotaFiscalItem.pro_id in (" + ListaNumerica(produtos) + "))";


            // Newest notes come first.
            sql += " order by notafiscal.ntf_dataemissao desc";

            var lista = repoListaNotaFiscal.ComandoSql(sql).ToList();

            var repoFormaPgto = new RepositorioBase<NotaFiscalFormasPgtoDTO>(new BancoDados());
            // Payment rows are loaded with one query per listed note. nfp_valorliquido is the
            // amount minus change, with a missing change amount treated as zero. For example,
            // 50.00 paid with 7.50 change gives 42.50.
            foreach (var s in lista)
            {
                var sqlPgto = @"SELECT
                                        n.*,
                                        f.fpg_tipointegracao,
                                        f.fpg_imprimecarne,
                                        f.fpg_tipopagamento,
                                        i.imp_idintegracao,
                                        (nfp_valor - COALESCE(nfp_valortroco, 0)) AS nfp_valorliquido
                                    FROM NotaFiscalFormaPgto AS n
                                    LEFT JOIN FormaPagamento AS f ON f.fpg_id = n.fpg_id
                                    LEFT JOIN IntegraPagto AS i ON i.Id = n.IntegraPagtoId
                                    WHERE n.NotaFiscalId =" + s.Id.ToString();

                s.formaPgto = repoFormaPgto.ComandoSql(sqlPgto).ToList();
            }

            return JsonConvert.SerializeObject(lista);
        }

        /// <summary>
        /// Null stays null and an empty string stays empty, so callers check IsNullOrEmpty before
        /// inserting the result.
        /// </summary>
        private static string ListaNumerica(string valor)
        {
            return valor == null ? null : new string(valor.Where(ch => (ch >= '0' && ch <= '9') || ch == ',').ToArray());
        }

        /// <summary>
        /// Doubling each single quote keeps the value inside a SQL string literal. For example, a'b
        /// becomes a''b.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor?.Replace("'", "''");
        }

        public void ImprimirDav(int NotaFiscalId)
        {
            var app = new DocumentoFiscalNfce();
            app.imprimeDAV(NotaFiscalId);
        }

        public void ImprimirNFCe(int NotaFiscalId)
        {
            var app = new DocumentoFiscalNfce();
            app.ImprimirNFCe(NotaFiscalId);
        }

        /// <summary>
        /// The XML is looked up locally by access key and unzipped when xml_compactado is set. When
        /// no local copy exists, it is downloaded from the API, stored compressed, and read back
        /// before the receipt is parsed and printed.
        /// </summary>
        public void ReImprimirCupom(string chave)
        {
            var repoNFe = new RepositorioBase<XmlNfe>(new BancoDados());
            var repoLocalconfig = new RepositorioBase<LocalConfigNFe>(new BancoDados());

            var xmlNfceLocal = repoNFe.Buscar(x => x.xml_chave == chave);
            var xmldfce = "";
            if (xmlNfceLocal != null)
            {
                if (xmlNfceLocal.xml_compactado == true)
                    xmldfce = NFeHelper.Unzip(xmlNfceLocal.xml_arquivo);
                else
                    xmldfce = Encoding.UTF8.GetString(xmlNfceLocal.xml_arquivo);
            }
            else
            {
                var Contingencia = new MultipartFormDataContent();
                var http = new Util.Http();
                var result = http.Post(Program.ApiMelbeTro + "notaFiscal/NfeXmlPDV?chaveNfe=" + chave, Contingencia, true);

                if (result.Item1 == HttpStatusCode.OK)
                {
                    // The body is a JSON string. Deserializing it and calling ToString yields the
                    // XML text, which is zipped so the stored record matches xml_compactado =
                    // true.
                    var xmlfinal = NFeHelper.Zip(JsonConvert.DeserializeObject(string.Format(result.Item2)).ToString());

                    var xmlNfe = new XmlNfe();
                    xmlNfe.xml_chave = chave;
                    xmlNfe.xml_arquivo = xmlfinal;
                    xmlNfe.xml_compactado = true;
                    repoNFe.Incluir(xmlNfe);
                    // The record is read again so that xmlNfceLocal refers to the stored row,
                    // because its xml_contingenciaoffline flag decides how the XML is parsed
                    // below.
                    xmlNfceLocal = repoNFe.Buscar(x => x.xml_chave == chave);
                    xmldfce = NFeHelper.Unzip(xmlfinal);
                }
                else
                {
                    throw new Exception("XML não encontrado para impressão!");
                }
            }

            var repoNotafiscal = new RepositorioBase<NotaFiscal>(new BancoDados());
            var repoVendedor = new RepositorioBase<Vendedor>(new BancoDados());

            // The seller name stays null when the note has no ven_id or no matching seller exists.
            NotaFiscal nota = repoNotafiscal.Buscar(n => n.ntf_chavenfe == chave);
            string vendedor = null;
            if (nota.ven_id.HasValue)
            {
                vendedor = repoVendedor.Buscar(v => v.ven_id == nota.ven_id)?.ven_nome;
            }
            #region serialização de XML

            var nfe = new nfeProc();

            // XML marked as offline contingency is parsed as a bare NFe and wrapped in a new
            // nfeProc. Any other XML is parsed as a whole nfeProc.
            if (xmlNfceLocal.xml_contingenciaoffline == true)
            {
                var NotaFiscal = FuncoesXml.XmlStringParaClasse<Domain.Entities.NFe.NFe>(xmldfce);
                nfe.NFe = NotaFiscal;
            }
            else
                nfe = FuncoesXml.XmlStringParaClasse<nfeProc>(xmldfce);

            // A null or empty additional-info text becomes an empty string before it reaches the
            // receipt.
            nfe.NFe.infNFe.infAdic.infCpl = string.IsNullOrEmpty(nfe.NFe.infNFe.infAdic.infCpl) ? "" : nfe.NFe.infNFe.infAdic.infCpl;

            #endregion

            #region logo empresa

            var id = Program.CodigoEmpresa;
            var repoEmpresa = new RepositorioBase<Empresa>(new BancoDados());
            var empresa = repoEmpresa.BuscarPorId(id);

            byte[] logo = null;
            var codigoLocal = Program.CodigoLocal;
            var repoLoja = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var lojaEmpresa = repoLoja.Buscar(loc => loc.loc_id == codigoLocal);
            // The store's logo takes precedence over the company logo. When both are null or
            // empty, the receipt is printed without a logo.
            if (lojaEmpresa.loc_logo != null && lojaEmpresa.loc_logo.Length != 0)
            {
                try
                {
                    logo = lojaEmpresa.loc_logo;
                }
                catch (Exception)
                {
                    logo = null;
                }
            }
            else if (empresa.emp_logo != null && empresa.emp_logo.Length != 0)
            {
                try
                {
                    logo = empresa.emp_logo;
                }
                catch (Exception)
                {
                    logo = null;
                }
            }

            #endregion

            var configuracaoDanfe = new ConfiguracaoDanfeNfce(NfceDetalheVendaNormal.DuasLinhas, NfceDetalheVendaContigencia.DuasLinhas, null, logo, true, 4.5f, 4.5f, NfceModoImpressao.MultiplasPaginas,false);
            var localconfigs = repoLocalconfig.Buscar(c => c.loc_id == Program.CodigoLocal);
            var danfeCupom = new DanfeAppService(nfe, configuracaoDanfe, vendedor);

            danfeCupom.Imprimir(false, 0.0m, null, null);
        }

        /// <summary>
        /// Returns one JSON object with aggregates over non-cancelled notes in the inclusive date
        /// range. Finalidade 1 rows are sales and 4 rows are returns, and vendaLiquida is sales
        /// minus returns.
        /// </summary>
        public string RetornaTicketMedio(string dataInicial, string dataFinal)
        {
            var repo = new RepositorioBase<TicketMedioDTO>(new BancoDados());

            string sql = $@"
                            select 
                                coalesce(sum(case when ntf_finalidade = 1 then ntf_valortotal end),0) as valorTotal,
                                count(case when ntf_finalidade = 1 then Id end) as numeroTransacoes,

                                count(case when ntf_finalidade = 4 then Id end) as quantidadeDevolucoes,
                                coalesce(sum(case when ntf_finalidade = 4 then ntf_valortotal end),0) as valorDevolucoes,

                                coalesce(sum(case when ntf_finalidade = 1 then ntf_valortotal end),0) -
                                coalesce(sum(case when ntf_finalidade = 4 then ntf_valortotal end),0) as vendaLiquida

                            from NotaFiscal
                            where ntf_status <> 2
                            and date(ntf_dataemissao) >= '{TextoSql(dataInicial)}'
                            and date(ntf_dataemissao) <= '{TextoSql(dataFinal)}'
                        ";

            var model = repo.ComandoSql(sql).First();
            // The average ticket uses sales only and ignores returns. For example, 3 sales
            // totaling 150 give 50. With no sales it is 0 instead of a division by zero.
            model.ticketMedio = model.numeroTransacoes == 0 ? 0 : (model.valorTotal / model.numeroTransacoes);

            return JsonConvert.SerializeObject(model);
        }

        /// <summary>
        /// Runs only when Internet.Conectado() reports a connection and Program.connectionApi is
        /// set. It also needs at least one PDV record whose company exists, and then resends each
        /// note in status 5 for which VerificarTempoEmissaoCupom returns false.
        /// </summary>
        public void EnviarNfceEmContingencia()
        {
            if (Internet.Conectado())
                if (Program.connectionApi)
                {
                    var repoPdv = new RepositorioBase<Pdv>(new BancoDados());

                    if (repoPdv.ListarTodos().Count() > 0)
                    {
                        var pdv = repoPdv.ListarTodos().First();

                        var repoEmpresa = new RepositorioBase<Empresa>(new BancoDados());
                        if (repoEmpresa.BuscarPorId(pdv.emp_id) != null)
                        {

                            var repoNotaFiscal = new RepositorioBase<NotaFiscal>(new BancoDados());
                            var cupomsEmContingencia = repoNotaFiscal.Consultar<NotaFiscal>(n => n.ntf_status == 5).ToList(); //5 é contingencia offline

                            // A single NFC-e emitter is created and reused for every pending note
                            // in the loop.
                            var doc = new EmitirDocumentoFiscal(Domain.Enuns.TipoDocumentoFiscal.NFCe);

                            foreach (var cupom in cupomsEmContingencia)
                            {
                                if (!VerificarTempoEmissaoCupom((int)cupom.Id))
                                {
                                    doc.EnviarNfceEmContingencia(cupom.ntf_chavenfe);
                                }
                            }
                        }

                    }

                    repoPdv.Dispose();
                }
        }

        /// <summary>
        /// Does the same checks and resends as EnviarNfceEmContingencia, but moves each repository
        /// call and each send onto Task.Run. Each step is awaited before the next, so notes are
        /// still sent one at a time and in query order.
        /// </summary>
        public async Task EnviarNfceEmContingenciaAsync()
        {
            if (Internet.Conectado())
            {
                if (Program.connectionApi)
                {
                    var _repositorioPdv = new RepositorioBase<Pdv>(new BancoDados());

                    var pdvs = await Task.Run(() => _repositorioPdv.ListarTodos().ToList());
                    if (pdvs.Count > 0)
                    {
                        var pdv = pdvs.First();

                        var _repositorioEmpresa = new RepositorioBase<Empresa>(new BancoDados());
                        if (await Task.Run(() => _repositorioEmpresa.BuscarPorId(pdv.emp_id)) != null)
                        {
                            var _repositorioNotaFiscal = new RepositorioBase<NotaFiscal>(new BancoDados());
                            List<NotaFiscal> cupomsEmContingencia =
                                await Task.Run(() => _repositorioNotaFiscal.Consultar<NotaFiscal>(n => n.ntf_status == 5).ToList()); //5 é contingencia offline

                            var doc = new EmitirDocumentoFiscal(Domain.Enuns.TipoDocumentoFiscal.NFCe);

                            foreach (var cupom in cupomsEmContingencia)
                            {
                                if (!await Task.Run(() => VerificarTempoEmissaoCupom((int)cupom.Id)))
                                {
                                    await Task.Run(() =>
                                    {
                                        doc.EnviarNfceEmContingencia(cupom.ntf_chavenfe);
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
