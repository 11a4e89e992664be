/*
 * Manages sales quotes in the point of sale's local SQLite database and mirrors each change to the
 * ERP through a queue of pending sync requests. Incluir, Editar and Excluir write the quote, its
 * item rows and its payment rows locally. They then build a JSON payload (or, for a cancel, the
 * server id), store it as a SincronizacaoDadosPendentes record and ask SincronizaDadosAppService
 * to send it at once. ListarTodos and Buscar build SQL text for the quote list, RetornaOrcamento
 * and Imprimir return JSON for one quote, and the three Atualizar methods relink local keys after
 * server rows arrive. Local rows link by Id and idOrcamento, while orc_id and cli_id hold the
 * server's ids.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Application service the desktop screens call with JSON strings; every public method opens
    /// its own connections, and the three repository fields below are shared by all methods of one
    /// instance.
    /// </summary>
    public class OrcamentoAppService
    {
        /// <summary>
        /// Each repository field is built once per service instance with its own BancoDados, so
        /// quote, item and payment rows are read and written through three separate connections.
        /// </summary>
        RepositorioBase<Orcamento> _repositorio = new RepositorioBase<Orcamento>(new BancoDados());

        RepositorioBase<OrcamentoItem> _repositorioOrcamentoItem = new RepositorioBase<OrcamentoItem>(new BancoDados());

        RepositorioBase<OrcamentoFormaPagamento> _repositorioOrcamentoFormaPagamento = new RepositorioBase<OrcamentoFormaPagamento>(new BancoDados());

        /// <summary>
        /// Returns up to 100 quotes as a JSON array of ListaOrcamentoDTO, optionally narrowed by
        /// free text matched against number, customer name or seller name, and by a start date
        /// whose range ends at the current moment.
        /// </summary>
        public string ListarTodos(string filtro, DateTime? dataInicial)
        {
            // Each row carries two correlated subqueries: valortotal sums unit price times
            // quantity minus discount over the quote's items, and quantidadeItens counts its item
            // rows. For example, items 10×2−1 and 5×1−0 give 24 and 2. A quote with no items gets
            // a NULL total, and the inner joins drop quotes whose seller or customer row is
            // missing locally.
            var sql = @" SELECT orc.Id, orc.orc_numero, orc.ven_id, ven.ven_nome, orc.ClienteId, cli.pes_nome, orc.orc_datainclusao, orc.orc_datavalidade,
                            (SELECT SUM((ori.oit_valorunitario * ori.oit_qtde) - ori.oit_desconto) from OrcamentoItem ori WHERE orc.Id == ori.idOrcamento) as valortotal,
                            (SELECT COUNT(ori.pro_id) from OrcamentoItem ori WHERE orc.Id == ori.idOrcamento) as quantidadeItens
                            FROM Orcamento orc 
                            JOIN Vendedor ven on (orc.ven_id == ven.ven_id)
                            JOIN Cliente cli on (orc.ClienteId == cli.Id)";

            // WHERE is added only when at least one condition follows; the filter block and the
            // date block each append their own clause, and the date block adds the joining "and"
            // itself.
            if (!string.IsNullOrEmpty(filtro) || dataInicial != null)
            {
                sql += " WHERE ";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // Apostrophes are removed so the text cannot close the quoted LIKE pattern it is
                // placed into; the same value fills all three patterns.
                filtro = filtro.Replace("'", "");
                sql += string.Format(@"(orc.orc_numero like '%{0}%' or cli.pes_nome like '%{0}%' or ven.ven_nome like '%{0}%') ", filtro, filtro, filtro);
            }

            if (dataInicial.HasValue)
            {
                DateTime inicio = dataInicial.Value;
                // The range runs from midnight of the given day to the exact time of the call, so
                // quotes dated later today are excluded until the next query.
                DateTime fim = DateTime.Now;
                // Both bounds are written as year-first, fixed-width text, for example a start at
                // 15:30 on some day becomes that day at 00:00:00, and are compared with BETWEEN,
                // which includes both ends.
                string dtIni = dataInicial.HasValue ? Convert.ToDateTime(inicio.Date).ToString("yyyy-MM-dd HH:mm:ss") : "";
                string dtFim = dataInicial.HasValue ? Convert.ToDateTime(fim).ToString("yyyy-MM-dd HH:mm:ss") : "";
                if (!string.IsNullOrEmpty(filtro))
                {
                    sql += @"and ";
                }
                sql += string.Format("orc.orc_datainclusao BETWEEN '{0}' and '{1}' ", dtIni, dtFim);
            }

            // Ordering is by orc_numero descending and only the first 100 rows are returned,
            // whatever the filters match.
            sql += "ORDER by orc.orc_numero desc limit 100;";


            // The query runs through a repository typed to the list DTO, so the selected column
            // names and aliases must match ListaOrcamentoDTO's properties for the values to be
            // filled.
            RepositorioBase<ListaOrcamentoDTO> rep = new RepositorioBase<ListaOrcamentoDTO>(new BancoDados());
            return JsonConvert.SerializeObject(rep.ComandoSql(sql).ToList<ListaOrcamentoDTO>());


        }

        /// <summary>
        /// Tells whether the SQL text currently ends with the word WHERE, so Buscar knows whether
        /// the next condition needs a leading "and". It splits on single spaces and compares the
        /// last token in upper case. It depends on Buscar appending " WHERE" with no trailing
        /// space: text ending in "WHERE " would leave an empty last token and return false.
        /// </summary>
        private bool UltimaPalavraSqlWhere(string sql)
        {
            var splitSql = sql.Split(' ');
            if (splitSql[splitSql.Length - 1].ToUpper() == "WHERE")
            {
                return true;
            }
            else { return false; }
        }


        /// <summary>
        /// Runs the same quote-list query as ListarTodos, but with optional bounds for the start
        /// date and end date, an exact local customer Id and an exact seller id, joined by "and",
        /// and returns up to 100 rows as JSON.
        /// </summary>
        public string Buscar(object filtros)
        {
            var sql = @" SELECT orc.Id, orc.orc_numero, orc.ven_id, ven.ven_nome, orc.ClienteId, cli.pes_nome, orc.orc_datainclusao, orc.orc_datavalidade,
                            (SELECT SUM((ori.oit_valorunitario * ori.oit_qtde) - ori.oit_desconto) from OrcamentoItem ori WHERE orc.Id == ori.idOrcamento) as valortotal,
                            (SELECT COUNT(ori.pro_id) from OrcamentoItem ori WHERE orc.Id == ori.idOrcamento) as quantidadeItens
                            FROM Orcamento orc 
                            JOIN Vendedor ven on (orc.ven_id == ven.ven_id)
                            JOIN Cliente cli on (orc.ClienteId == cli.Id)";

            // filtros must be a JSON string: the dynamic cast lets the serializer's string
            // overload be chosen at run time. The dictionary must hold all four keys read below,
            // because a missing key makes the indexer throw, while a key set to JSON null simply
            // turns its condition off.
            Dictionary<string, string> objeto = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Dictionary<string, string>>((dynamic)filtros);

            // WHERE goes in only if at least one of the four filters has a value; each block then
            // checks UltimaPalavraSqlWhere, so only the first condition written follows WHERE
            // directly and the rest are prefixed with "and".
            if (objeto["dataInicial"] != null
                || objeto["dataFinal"] != null ||
                objeto["ClienteId"] != null ||
                objeto["ven_id"] != null)
            {
                sql += " WHERE";
            }

            if (objeto["dataInicial"] != null)
            {
                // The date keeps only its day part; the start bound gets 00:00:00 and the end
                // bound 23:59:59, so both given days are included in full.
                var inicio = Convert.ToDateTime(objeto["dataInicial"]).ToString("yyyy-MM-dd");
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += @" and ";
                }
                sql += string.Format(" orc.orc_datainclusao >= '{0}'", inicio + " 00:00:00");
            }

            if (objeto["dataFinal"] != null)
            {
                var fim = Convert.ToDateTime(objeto["dataFinal"]).ToString("yyyy-MM-dd");
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += @" and ";
                }
                sql += string.Format(" orc.orc_datainclusao <= '{0}'", fim + " 23:59:59");

            }

            if (objeto["ClienteId"] != null)
            {
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += @" and ";
                }
                // The id is parsed with Convert.ToInt64 before being placed in the text, so a
                // non-numeric value throws and the method fails instead of running the query. For
                // example, ClienteId "7" alone yields " WHERE orc.ClienteId = 7".
                sql += string.Format(" orc.ClienteId = {0}", Convert.ToInt64(objeto["ClienteId"]));

            }

            if (objeto["ven_id"] != null)
            {
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += @" and ";
                }
                // The seller filter compares against the joined Vendedor row rather than the
                // quote's own column; with the inner join both hold the same value.
                sql += string.Format(" ven.ven_id = {0}", Convert.ToInt64(objeto["ven_id"]));

            }

            sql += " ORDER by orc.orc_numero desc limit 100;";


            RepositorioBase<ListaOrcamentoDTO> rep = new RepositorioBase<ListaOrcamentoDTO>(new BancoDados());
            return JsonConvert.SerializeObject(rep.ComandoSql(sql).ToList<ListaOrcamentoDTO>());


        }

        /// <summary>
        /// Creates a quote from the JSON sent by the screen, saves it with its items and payment
        /// terms, queues an insert for the ERP and tries to send it at once. It returns the saved
        /// quote, or null if any step throws.
        /// </summary>
        public Orcamento Incluir(string dadosOrcamento)
        {

            try
            {
                //Recupera o pdv
                PdvAppService api = new PdvAppService();
                // The PDV data is read first because both the quote number and the payload's
                // loc_id come from it.
                var pdv = api.RetornaDadosPdv();

                var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

                //Recupera o orcamento
                OrcamentoDTO orcamentoDTO = jsonSerializer.Deserialize<OrcamentoDTO>(dadosOrcamento);

                // The responsible person is always the logged-in user's name, replacing whatever
                // the screen sent.
                orcamentoDTO.orc_responsavelorcamento = Program.DadosLogin.nome;

                var orcamento = new Orcamento(orcamentoDTO.ClienteId, orcamentoDTO.ven_id,
                    orcamentoDTO.orc_datainclusao,
                    orcamentoDTO.orc_datavalidade, orcamentoDTO.orc_observacao,
                    orcamentoDTO.orc_responsavelorcamento, orcamentoDTO.orc_numero, orcamentoDTO.cli_id);

                // The quote is inserted before its number is known, because the number is built
                // from the Id the insert assigns, and the items and payment rows below also point
                // to that Id.
                _repositorio.Incluir(orcamento);

                // The quote number joins the local Id, the register number and the letter P; for
                // example, Id 42 on register 3 gives "423P". The row is then saved a second time
                // to store it.
                orcamento.orc_numero = orcamento.Id + "" + pdv.NroCaixa + "P";
                _repositorio.Editar(orcamento);

                dynamic obj = new System.Dynamic.ExpandoObject();
                obj.loc_id = pdv.loc_id;
                obj.orc_datainclusao = orcamento.orc_datainclusao;
                obj.orc_datavalidade = orcamento.orc_datavalidade;
                obj.orc_numero = orcamento.orc_numero;
                obj.orc_observacao = orcamento.orc_observacao;
                // A new quote has no server id yet, so the payload sends 0.
                obj.orc_id = 0;
                obj.orc_responsavelorcamento = orcamento.orc_responsavelorcamento;
                obj.ven_id = orcamento.ven_id;

                RepositorioBase<Cliente> repCli = new RepositorioBase<Cliente>(new BancoDados());

                // The screen sends the local customer key; the customer row supplies the person
                // and customer ids the ERP knows. If no customer matches, reading its fields
                // throws and the method returns null.
                var resCli = repCli.BuscarPorId(orcamentoDTO.ClienteId);

                obj.pes_id = resCli.pes_id;
                obj.cli_id = resCli.cli_id;


                var listaOrcamentoItens = new List<object>();

                foreach (OrcamentoItemDTO it in orcamentoDTO.itens)
                {
                    // Each item is saved under the quote's local Id, and grade is passed to the
                    // item's constructor as it came from the screen.
                    var orcamentoItem = new OrcamentoItem(orcamento.Id.Value,
                        it.pro_id, it.prg_id, it.pro_descricao,
                        it.oit_qtde, it.oit_valorunitario,
                        it.oit_desconto, it.oit_observacao, it.grade);

                    _repositorioOrcamentoItem.Incluir(orcamentoItem);

                    dynamic objOrcItem = new System.Dynamic.ExpandoObject();
                    objOrcItem.pro_id = it.pro_id;
                    objOrcItem.prg_id = it.prg_id;
                    objOrcItem.oit_qtde = it.oit_qtde;
                    objOrcItem.oit_desconto = it.oit_desconto;
                    objOrcItem.oit_valorunitario = it.oit_valorunitario;
                    // The item total in the payload is unit price times quantity minus the
                    // discount, for example 10.50 × 2 − 1 = 20.00; the local row does not store
                    // this total.
                    objOrcItem.oit_valortotal = ((objOrcItem.oit_valorunitario * objOrcItem.oit_qtde) - objOrcItem.oit_desconto);


                    listaOrcamentoItens.Add(objOrcItem);
                }

                obj.itensOrcamento = listaOrcamentoItens;

                var listaOrcamentoFormaPgto = new List<object>();
                foreach (OrcamentoFormaPagamentoDTO it in orcamentoDTO.formasPagamento)
                {
                    // The numeric orf_pagamento from the screen is cast straight to
                    // TipoPagamentoOrcamento for the local row, while the payload sends the number
                    // as received.
                    var orcamentoFormaPgto = new OrcamentoFormaPagamento(orcamento.Id.Value,
                        (MelbeTro.Data.Local.Enum.TipoPagamentoOrcamento)(it.orf_pagamento), it.orf_valortotal,
                        it.orf_valorfrete, it.orf_percdesconto,
                        it.orf_observacoes, it.orf_numeroparcelas);
                    orcamentoFormaPgto.fpg_id = it.fpg_id;
                    orcamentoFormaPgto.cpg_id = it.cpg_id;

                    _repositorioOrcamentoFormaPagamento.Incluir(orcamentoFormaPgto);

                    dynamic objOrcFormaPgto = new System.Dynamic.ExpandoObject();
                    objOrcFormaPgto.orf_pagamento = it.orf_pagamento;
                    objOrcFormaPgto.orf_valorfrete = it.orf_valorfrete;
                    objOrcFormaPgto.orf_percdesconto = it.orf_percdesconto;
                    // The payment's total goes to the ERP under the name pfp_valor, and not as
                    // orf_valortotal.
                    objOrcFormaPgto.pfp_valor = it.orf_valortotal;
                    objOrcFormaPgto.orf_observacoes = it.orf_observacoes;
                    objOrcFormaPgto.orf_numeroparcelas = it.orf_numeroparcelas;
                    // The ERP reads the payment method and condition and the discount under these names.
                    objOrcFormaPgto.fpg_id = it.fpg_id;
                    objOrcFormaPgto.cpg_id = it.cpg_id;
                    objOrcFormaPgto.orf_percentualdesconto = it.orf_percdesconto;

                    listaOrcamentoFormaPgto.Add(objOrcFormaPgto);

                }

                obj.fatura = listaOrcamentoFormaPgto;

                var sincroniza = new SincronizaDadosAppService();

                string json = JsonConvert.SerializeObject(obj);

                // The queued record holds the endpoint, the HTTP verb, the payload, the entity
                // name, the quote's local Id and the name of the key field, orc_id. It is stored
                // with Incluir first, because Enviar is called with the Id that storing gives it.
                var envio = new SincronizacaoDadosPendentes("Orcamento/IncluirOrcamento", "POST", json,
                    "orcamento", orcamento.Id.Value, "orc_id");

                sincroniza.Incluir(envio);
                sincroniza.Enviar(envio.Id);



                return orcamento;

            }
            catch (Exception)
            {
                // Every exception is swallowed here; the caller only sees null.
                return null;
            }
        }


        /// <summary>
        /// Updates a quote from the screen's JSON, replaces its items and payment terms with the
        /// ones sent, queues an edit for the ERP and returns whether every step ran without
        /// throwing.
        /// </summary>
        public bool Editar(string dadosOrcamento)
        {

            try
            {
                var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

                //Recupera o orcamento
                OrcamentoDTO orcamentoDTO = jsonSerializer.Deserialize<OrcamentoDTO>(dadosOrcamento);

                //Edita o orcamento
                var orcamento = _repositorio.BuscarPorId(orcamentoDTO.Id.Value);

                // The quote number and responsible person are not taken from the DTO, so an edit
                // keeps the ones set at insert.
                orcamento.orc_datavalidade = orcamentoDTO.orc_datavalidade;
                orcamento.ClienteId = orcamentoDTO.ClienteId;
                orcamento.cli_id = orcamentoDTO.cli_id;
                orcamento.ven_id = orcamentoDTO.ven_id;
                orcamento.orc_datainclusao = orcamentoDTO.orc_datainclusao;
                orcamento.orc_datavalidade = orcamentoDTO.orc_datavalidade;
                orcamento.orc_observacao = orcamentoDTO.orc_observacao;

                _repositorio.Editar(orcamento);



                dynamic obj = new System.Dynamic.ExpandoObject();
                var api = new PdvAppService();
                var pdv = api.RetornaDadosPdv();
                obj.loc_id = pdv.loc_id;
                obj.orc_datainclusao = orcamento.orc_datainclusao;
                obj.orc_datavalidade = orcamento.orc_datavalidade;
                obj.orc_numero = orcamento.orc_numero;
                obj.orc_observacao = orcamento.orc_observacao;
                // orc_id is the server id stored on the quote; while the insert is still queued it is
                // 0 here, and Enviar puts the quote's id in when the edit is sent.
                obj.orc_id = orcamento.orc_id;
                obj.orc_responsavelorcamento = orcamento.orc_responsavelorcamento;
                obj.ven_id = orcamento.ven_id;

                RepositorioBase<Cliente> repCli = new RepositorioBase<Cliente>(new BancoDados());

                var resCli = repCli.BuscarPorId(orcamentoDTO.ClienteId);

                obj.pes_id = resCli.pes_id;
                obj.cli_id = resCli.cli_id;

                //Remove os itens desse orcamento
                foreach (var it in _repositorioOrcamentoItem.Consultar<OrcamentoItem>(ori => ori.idOrcamento == orcamentoDTO.Id).ToList())
                {
                    _repositorioOrcamentoItem.Deletar(it);
                }

                var listaOrcamentoItens = new List<object>();

                foreach (OrcamentoItemDTO it in orcamentoDTO.itens)
                {
                    var orcamentoItem = new OrcamentoItem(orcamento.Id.Value,
                        it.pro_id, it.prg_id, it.pro_descricao,
                        it.oit_qtde, it.oit_valorunitario,
                        it.oit_desconto, it.oit_observacao, it.grade);

                    _repositorioOrcamentoItem.Incluir(orcamentoItem);

                    dynamic objOrcItem = new System.Dynamic.ExpandoObject();
                    objOrcItem.pro_id = it.pro_id;
                    objOrcItem.prg_id = it.prg_id;
                    objOrcItem.oit_qtde = it.oit_qtde;
                    objOrcItem.oit_desconto = it.oit_desconto;
                    objOrcItem.oit_valorunitario = it.oit_valorunitario;
                    objOrcItem.oit_valortotal = ((objOrcItem.oit_valorunitario * objOrcItem.oit_qtde) - objOrcItem.oit_desconto);

                    listaOrcamentoItens.Add(objOrcItem);
                }

                obj.itensOrcamento = listaOrcamentoItens;


                //Remove os formasPagamento desse orcamento
                foreach (var fp in _repositorioOrcamentoFormaPagamento.Consultar<OrcamentoFormaPagamento>(orf => orf.idOrcamento == orcamentoDTO.Id).ToList())
                {
                    _repositorioOrcamentoFormaPagamento.Deletar(fp);
                }

                var listaOrcamentoFormaPgto = new List<object>();
                foreach (OrcamentoFormaPagamentoDTO fp in orcamentoDTO.formasPagamento)
                {
                    var orcamentoFormaPgto = new OrcamentoFormaPagamento(orcamento.Id.Value,
                        (MelbeTro.Data.Local.Enum.TipoPagamentoOrcamento)(fp.orf_pagamento), fp.orf_valortotal,
                        fp.orf_valorfrete, fp.orf_percdesconto,
                        fp.orf_observacoes, fp.orf_numeroparcelas);
                    orcamentoFormaPgto.fpg_id = fp.fpg_id;
                    orcamentoFormaPgto.cpg_id = fp.cpg_id;

                    _repositorioOrcamentoFormaPagamento.Incluir(orcamentoFormaPgto);

                    dynamic objOrcFormaPgto = new System.Dynamic.ExpandoObject();
                    objOrcFormaPgto.orf_pagamento = fp.orf_pagamento;
                    objOrcFormaPgto.orf_valorfrete = fp.orf_valorfrete;
                    objOrcFormaPgto.orf_percdesconto = fp.orf_percdesconto;
                    objOrcFormaPgto.pfp_valor = fp.orf_valortotal;
                    objOrcFormaPgto.orf_observacoes = fp.orf_observacoes;
                    objOrcFormaPgto.orf_numeroparcelas = fp.orf_numeroparcelas;
                    objOrcFormaPgto.fpg_id = fp.fpg_id;
                    objOrcFormaPgto.cpg_id = fp.cpg_id;
                    objOrcFormaPgto.orf_percentualdesconto = fp.orf_percdesconto;

                    listaOrcamentoFormaPgto.Add(objOrcFormaPgto);

                }

                obj.fatura = listaOrcamentoFormaPgto;

                var sincroniza = new SincronizaDadosAppService();

                string json = JsonConvert.SerializeObject(obj);

                // The edit is queued with the same entity, local Id and key name as the insert,
                // but posts to the edit endpoint.
                var envio = new SincronizacaoDadosPendentes("Orcamento/EditarOrcamento", "POST", json,
                    "orcamento", orcamento.Id.Value, "orc_id");

                sincroniza.Incluir(envio);
                sincroniza.Enviar(envio.Id);

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes a quote with its items and payment terms from the local database, then either
        /// drops its queued requests or queues a cancel for the ERP. It returns false if anything
        /// throws, including a missing quote.
        /// </summary>
        public bool Excluir(int idOrcamento)
        {
            try
            {
                //Remove os itens desse orcamento
                foreach (var it in _repositorioOrcamentoItem.Consultar<OrcamentoItem>(ori => ori.idOrcamento == idOrcamento).ToList())
                {
                    // Items and payment rows are removed before the quote, and the quote is read
                    // before it is deleted, so its orc_id and Id are still available for the sync
                    // step.
                    _repositorioOrcamentoItem.Deletar(it);
                }

                //Remove os formasPagamento desse orcamento
                foreach (var fp in _repositorioOrcamentoFormaPagamento.Consultar<OrcamentoFormaPagamento>(orf => orf.idOrcamento == idOrcamento).ToList())
                {
                    _repositorioOrcamentoFormaPagamento.Deletar(fp);
                }
                var orcamento = _repositorio.BuscarPorId(idOrcamento);

                _repositorio.Deletar(orcamento);

                var sincroniza = new SincronizaDadosAppService();

                // A quote the ERP never received (orc_id still 0) has nothing to cancel there: its queued rows go with it.
                if (orcamento.orc_id == 0)
                {
                    sincroniza.RemoveDadosPendentesPkEntidade("orcamento", orcamento.Id.Value);
                    return true;
                }

                // A quote the ERP knows is cancelled with a DELETE whose body is the server orc_id
                // converted to text; the endpoint string itself ends at the parameter name.
                var envio = new SincronizacaoDadosPendentes("Orcamento/CancelarOrcamento?codigoOrcamento", "DELETE", orcamento.orc_id + ""
                           , "orcamento", orcamento.Id.Value, "orc_id");

                sincroniza.Incluir(envio);
                sincroniza.Enviar(envio.Id);

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the JSON request for printing one quote: whether the machine is online, which
        /// report to run and a single parameter holding the quote's server id.
        /// </summary>
        public string Imprimir(int idOrcamento)
        {
            var repConfig = new RepositorioBase<ConfigPdv>(new BancoDados());
            // First() throws if the PDV configuration table is empty, and the exception is not
            // caught here.
            ConfigPdv config = repConfig.ListarTodos().First();
            var orcamento = _repositorio.BuscarPorId(idOrcamento);

            dynamic obj = new System.Dynamic.ExpandoObject();
            // The flag starts as true and is set to false only when Internet.Conectado() reports
            // no connection.
            obj.conectadoInternet = true;

            if (!Internet.Conectado())
            {
                obj.conectadoInternet = false;
            }


            // A report id set in the PDV configuration takes priority; when it is null or empty,
            // the fixed id written here is used.
            obj.idRelatorio = string.IsNullOrEmpty(config.IdRelatorioOrcamento) ? "0dd3d0f0-ec47-40d8-af66-c437d4c577c9" : config.IdRelatorioOrcamento;

            var lstParametro = new List<object>();

            dynamic obj1 = new System.Dynamic.ExpandoObject();
            obj1.nome = "orc_id";
            // The report receives the server orc_id, which is 0 for a quote the ERP has not yet
            // received.
            obj1.valor = orcamento.orc_id;
            lstParametro.Add(obj1);

            obj.parametros = lstParametro;

            return JsonConvert.SerializeObject(obj);


        }

        /// <summary>
        /// Rebuilds the screen's OrcamentoDTO for one stored quote, including seller name, customer
        /// name and documents, items and payment terms, and returns it as JSON in the same shape
        /// that Incluir and Editar accept.
        /// </summary>
        public string RetornaOrcamento(int idOrcamento)
        {
            var orc = new OrcamentoDTO();

            var orcamento = _repositorio.BuscarPorId(idOrcamento);

            orc.Id = orcamento.Id;
            orc.orc_datainclusao = orcamento.orc_datainclusao;
            orc.orc_datavalidade = orcamento.orc_datavalidade;
            orc.orc_id = orcamento.orc_id;
            orc.orc_numero = orcamento.orc_numero;
            orc.orc_observacao = orcamento.orc_observacao;
            orc.orc_responsavelorcamento = orcamento.orc_responsavelorcamento;
            orc.ven_id = orcamento.ven_id;
            RepositorioBase<Vendedor> repVend = new RepositorioBase<Vendedor>(new BancoDados());
            // The seller is looked up by ven_id and the customer by the local ClienteId; a missing
            // seller or customer row makes the following field reads throw.
            var vend = repVend.BuscarPorId(orcamento.ven_id);
            orc.ven_nome = vend.ven_nome;
            orc.ClienteId = (int)orcamento.ClienteId;
            orc.cli_id = orcamento.cli_id;
            RepositorioBase<Cliente> repCli = new RepositorioBase<Cliente>(new BancoDados());


            var cli = repCli.BuscarPorId((int)orcamento.ClienteId);

            orc.pes_nome = cli.pes_nome;
            orc.pef_cpf = cli.pef_cpf;
            orc.pej_cnpj = cli.pej_cnpj;


            var orcamentoitens = _repositorioOrcamentoItem.Consultar<OrcamentoItem>(ori => ori.idOrcamento == orcamento.Id).ToList();
            orc.itens = new List<OrcamentoItemDTO>();

            foreach (var i in orcamentoitens)
            {
                var prod = new OrcamentoItemDTO();
                // The item's stored mgp_descricao goes back to the screen as grade, the field the
                // item was built from when it was saved.
                prod.grade = i.mgp_descricao;
                prod.oit_observacao = i.oit_observacao;
                prod.oit_qtde = i.oit_qtde;
                prod.oit_valorunitario = i.oit_valorunitario;
                prod.prg_id = i.prg_id;
                prod.pro_descricao = i.pro_descricao;
                prod.pro_id = i.pro_id;
                prod.oit_desconto = i.oit_desconto;
                orc.itens.Add(prod);
            }

            // Payment rows are matched by the quote's local Id, the same key the items use above.
            var orcamentoFormasPgto = _repositorioOrcamentoFormaPagamento.Consultar<OrcamentoFormaPagamento>(orf => orf.idOrcamento == orcamento.Id).ToList();

            orc.formasPagamento = new List<OrcamentoFormaPagamentoDTO>();

            foreach (var i in orcamentoFormasPgto)
            {
                var formasPagto = new OrcamentoFormaPagamentoDTO();
                formasPagto.orf_pagamento = i.orf_pagamento;
                formasPagto.orf_numeroparcelas = i.orf_numeroparcelas;
                formasPagto.orf_observacoes = i.orf_observacoes;
                formasPagto.orf_percdesconto = i.orf_percdesconto;
                formasPagto.orf_valorfrete = i.orf_valorfrete;
                // The stored total is returned as orf_valortotal, the name the screen uses, and
                // not as the pfp_valor sent to the ERP.
                formasPagto.orf_valortotal = i.orf_valortotal;
                formasPagto.fpg_id = i.fpg_id;
                formasPagto.cpg_id = i.cpg_id;
                orc.formasPagamento.Add(formasPagto);
            }

            return JsonConvert.SerializeObject(orc);



        }

        //Altera o cliente
        public void AtualizarIdCliente()
        {
            // Recomputes each quote's local ClienteId from its server cli_id and writes all rows
            // back in one transaction. Quotes whose cli_id matches no customer (NULL until the
            // ERP's row comes down) keep their own ClienteId.
            using (var conn = new BancoDados())
            {
                // The transaction is on a new connection, so all updated rows are committed
                // together, while the select runs through the repository's own connection.
                conn.BeginTransaction();

                // The customer's local Id is selected under the alias ClienteId, so each mapped
                // Orcamento already carries the recomputed key when it is written back.
                var query = _repositorio.ComandoSql(
                    @"select Orcamento.Id, Cliente.Id as ClienteId,
                                                                                 Orcamento.orc_id, Orcamento.cli_id, Orcamento.ven_id, Orcamento.orc_datainclusao, 
                                                                                 Orcamento.orc_datavalidade, Orcamento.orc_responsavelorcamento, Orcamento.orc_observacao, Orcamento.orc_numero
                                                                                 from Orcamento 
                                                                                 left join Cliente on (Orcamento.cli_id = Cliente.cli_id)
                                                                                 where Cliente.cli_id is not null");

                // UpdateAll writes each object by its primary key Id. Columns the select does not
                // return would be written with the mapped object's default values, so the select
                // lists the stored columns by name.
                conn.UpdateAll(query);
                conn.Commit();
                conn.Close();
            }
        }

        //Arruma o idOrcamento
        public void AtualizarIdOrcamento()
        {
            // Recomputes each item's local idOrcamento from the server orc_id, so items are linked
            // to their quote again by local key. Items not yet in the ERP (orc_id 0) keep theirs.
            using (var conn = new BancoDados())
            {
                conn.BeginTransaction();

                // Orcamento.Id is aliased as idOrcamento, so each mapped item carries the local
                // key of the quote with the same server orc_id, and OrcamentoItem.Id is selected
                // so the update finds the item's row.
                var query = _repositorioOrcamentoItem.ComandoSql(
                    @"select  Orcamento.Id as idOrcamento, OrcamentoItem.orc_id, OrcamentoItem.pro_id, OrcamentoItem.prg_id, OrcamentoItem.pro_descricao, 
                                                                                                    OrcamentoItem.mgp_descricao, OrcamentoItem.oit_qtde, OrcamentoItem.oit_valorunitario, OrcamentoItem.oit_desconto, OrcamentoItem.oit_observacao, OrcamentoItem.oit_id, OrcamentoItem.Id
                                                                                                    from OrcamentoItem 
                                                                                                    left join Orcamento on (OrcamentoItem.orc_id = Orcamento.orc_id)
                                                                                                    where OrcamentoItem.orc_id <> 0");

                // As with quotes, each row is written back in full by its Id inside the
                // transaction, and the select names each column it returns.
                conn.UpdateAll(query);
                conn.Commit();
                conn.Close();
            }
        }

        //Arruma o idOrcamento
        public void AtualizarIdOrcamentoPgto()
        {
            // Does the same for payment terms: idOrcamento is recomputed from orc_id, and each row
            // is written back by its own Id; rows not yet in the ERP (orc_id 0) keep theirs.
            using (var conn = new BancoDados())
            {
                conn.BeginTransaction();

                // The payment select works like the item one: the quote's local Id comes in as
                // idOrcamento, and fpg_id and cpg_id are listed as well.
                var query = _repositorioOrcamentoFormaPagamento.ComandoSql(
                    @"select  Orcamento.Id as idOrcamento, OrcamentoFormaPagamento.orc_id, OrcamentoFormaPagamento.orf_pagamento, OrcamentoFormaPagamento.orf_valortotal, 
                                                                                                                        OrcamentoFormaPagamento.orf_valorfrete, OrcamentoFormaPagamento.orf_percdesconto, OrcamentoFormaPagamento.orf_numeroparcelas, OrcamentoFormaPagamento.orf_observacoes, OrcamentoFormaPagamento.orf_id, OrcamentoFormaPagamento.Id, OrcamentoFormaPagamento.fpg_id, OrcamentoFormaPagamento.cpg_id 
                                                                                                                        from OrcamentoFormaPagamento
                                                                                                                        left join Orcamento on (OrcamentoFormaPagamento.orc_id = Orcamento.orc_id)
                                                                                                                        where OrcamentoFormaPagamento.orc_id <> 0");

                // All payment rows are committed together, and the connection is closed before it
                // is disposed by the using block.
                conn.UpdateAll(query);
                conn.Commit();
                conn.Close();
            }
        }






    }
}
