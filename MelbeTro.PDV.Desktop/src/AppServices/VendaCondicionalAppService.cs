/*
 * Manages conditional sales, meaning goods the customer takes away to return or keep, in the local
 * database, and keeps them in step with the remote API. Records and items carry both a local Id
 * and a server vnc_id or vci_id, and the queries join on either. Creating, editing and status
 * changes save locally first and then queue a pending sync entry, which is sent at once through
 * SincronizaDadosAppService. Listing and search build SQL into ListaVendaCondicionalPdvDTO rows.
 * Printing builds spooler lines from local data. The WhatsApp helpers call ApiGestorAppService and
 * always return a JSON envelope of sucesso, mensagem and dados.
 */
using Grapevine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO;
using VendaCondicionalDTO = MelbeTro.PDV.Desktop.DTO.VendaCondicionalDTO;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using MelbeTro.Helpers;
using SQLite;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class VendaCondicionalAppService
    {
        /// <summary>
        /// Each repository field opens its own BancoDados, so writes through different fields do
        /// not share a transaction.
        /// </summary>
        private RepositorioBase<VendaCondicional> _repositorioVendaCondicional = new RepositorioBase<VendaCondicional>(new BancoDados());
        private RepositorioBase<VendaCondicionalItem> _repositorioVendaCondicionalItem = new RepositorioBase<VendaCondicionalItem>(new BancoDados());
        private RepositorioBase<ListaVendaCondicionalPdvDTO> _repositorioVendaCDto = new RepositorioBase<ListaVendaCondicionalPdvDTO>(new BancoDados());
        private RepositorioBase<Pdv> _repositorioPdv = new RepositorioBase<Pdv>(new BancoDados());
        private PdvAppService _pdvAppService = new PdvAppService();
        public void AtualizaDadosCondicional()
        {
            SincronizaDadosAppService sinc = new SincronizaDadosAppService();

            sinc.AtualizarVendaCondicional();
             
        }
                
        /// <summary>
        /// Replaces the local items of the conditional that has server id vncId with the items the
        /// API returns. It returns true only after an OK response has been applied, and false when
        /// offline, when there is no local record, on another status, or on an exception.
        /// </summary>
        public bool AtualizaDadosCondicionalConformeApi(long vncId)
        {
            if (Util.Internet.Conectado() && Program.connectionApi)
            {
                var respositorioVendaCondicional = new RepositorioBase<VendaCondicional>(new BancoDados());
                var repositorioVendaCondicionalItem = new RepositorioBase<VendaCondicionalItem>(new BancoDados());
                var condi = respositorioVendaCondicional.Buscar(v => v.vnc_id == vncId);


                if (condi != null)
                {
                    var http = new Util.Http();
                    var url = Program.ApiMelbeTro + string.Format("VendaCondicional/BuscarCondicional?IdCondicional={0}", vncId);
                    var retorno = http.Get(url, true);

                    try
                    {
                        if (retorno.Item1 == HttpStatusCode.OK)
                        {
                            var condicional = JsonConvert.DeserializeObject<VendaCondicionalDTO>(retorno.Item2);

                            // Every local item of the record is deleted first, and then the API
                            // items are inserted with the local Id as their parent. After this,
                            // the local item set is exactly the server's set.
                            foreach (var item in repositorioVendaCondicionalItem.Consultar<VendaCondicionalItem>(v => v.VendaCondicionalId == condi.Id))
                            {
                                repositorioVendaCondicionalItem.Deletar(item);
                            }

                            foreach (var itenVendaCond in condicional.VendaCondicionalItens)
                            {

                                 repositorioVendaCondicionalItem.Incluir(new VendaCondicionalItem(
                                            condi.Id,
                                            itenVendaCond.pro_id,
                                            itenVendaCond.prg_id,
                                            itenVendaCond.vci_sequencia,
                                            itenVendaCond.vci_quantidade,
                                            itenVendaCond.vci_valorun,
                                            itenVendaCond.vci_devolvido,
                                            itenVendaCond.vnc_id,
                                            itenVendaCond.vci_id));
                                

                            }

                            return true;
                        }


                    }
                    catch (Exception)
                    {

                        return false;
                    }


                }
            }

            return false;
        }

        /// <summary>
        /// Lists up to 100 conditionals with situation 0 or 1, newest first. The totals count only
        /// units not yet returned: an item with quantity 3, 1 returned and unit value 10 adds 20 to
        /// valorTotal and 2 to quantidadeItens. Fully returned items add 0.
        /// </summary>
        public string ListarTodos(string filtro, DateTime? dataInicial)
        {
            var sql = @"SELECT 
                                vc.Id, 
                                vc.vnc_id, 
                                vc.cli_id, 
                                vc.vnc_datalancamento, 
                                vc.vnc_prazoretorno, 
                                vc.vnc_numero, 
                                vc.vnc_levarparacliente, 
                                vc.vnc_situacao,
                                vc.vnc_telefonecliente, 
                                vc.ven_id, 
                                vc.ClienteId, 
                                cli.pes_id, 
                                vc.vnc_entregaagendada, 
                                vc.vnc_enderecoentrega, 
                                vc.vnc_observacao, 
                                cli.pes_nome, 
                                ven.ven_nome,
                                SUM(CASE WHEN vci.vci_devolvido < vci.vci_quantidade THEN vci.vci_valorun * (vci.vci_quantidade - vci.vci_devolvido) ELSE 0 END) as valorTotal,
                                SUM(CASE WHEN vci.vci_devolvido < vci.vci_quantidade THEN (vci.vci_quantidade - vci.vci_devolvido) ELSE 0 END) as quantidadeItens
                            FROM 
                                VendaCondicional vc
                            JOIN 
                                Cliente cli ON vc.ClienteId = cli.Id OR vc.cli_id = cli.cli_id
                            JOIN 
                                Vendedor ven ON vc.ven_id = ven.ven_id
                            LEFT JOIN 
                                VendaCondicionalItem vci ON vc.vnc_id = vci.vnc_id OR vc.Id = vci.VendaCondicionalId
                            WHERE 
                                vc.vnc_situacao IN (0, 1)";

            if (dataInicial != null)
            {
                var dataInicialPesquisa = dataInicial.Value;
                var dataFinalPesquisa = DateTime.Now;

                // The bounds run from the start of dataInicial's day to the end of today. They are
                // compared as text in year-month-day hour:minute:second form.
                string dataInicialFormatada = dataInicial != null ? Convert.ToDateTime(dataInicialPesquisa.Date).ToString("yyyy-MM-dd 00:00:00") : "";
                string dataFinalFormatada = dataInicial != null ? Convert.ToDateTime(dataFinalPesquisa).ToString("yyyy-MM-dd 23:59:59") : "";

                sql += $@" and vc.vnc_datalancamento BETWEEN '{dataInicialFormatada}' and '{dataFinalFormatada}' ";
                
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                filtro = filtro.Replace("'", "");

                // After apostrophes are removed, the filter is matched as a prefix of the client
                // or seller name, or as an exact conditional number.
                sql += string.Format(" and (cli.pes_nome like '{0}%' OR ven.ven_nome like '{0}%' OR vc.vnc_numero = '{0}') ", filtro);
            }

           
            // Grouping by the local Id folds the item join into one row per conditional for the
            // SUM columns.
            sql += "GROUP BY vc.Id ORDER by vc.vnc_datalancamento desc limit 100";
            var condis = _repositorioVendaCDto.ComandoSql(sql).ToList();
            return JsonConvert.SerializeObject(condis);
        }

        /// <summary>
        /// filtros is a JSON string read into VendaCondicionalFiltroDTO. This query uses correlated
        /// subqueries instead of GROUP BY, so no situation is filtered by default. Here
        /// quantidadeItens counts item rows that are still open, not units, which differs from
        /// ListarTodos.
        /// </summary>
        public string Buscar(dynamic filtros)
        {
            var sql = @"SELECT vc.Id, vc.vnc_id, vc.vnc_datalancamento,vc.vnc_prazoretorno,vc.vnc_numero,vc.vnc_levarparacliente, vc.vnc_situacao,
                                vc.vnc_telefonecliente, vc.ven_id, vc.ClienteId, cli.pes_id, vc.vnc_entregaagendada, vc.vnc_enderecoentrega, vc.vnc_observacao, cli.pes_nome,ven.ven_nome,
                                (SELECT SUM(vci.vci_valorun * (vci.vci_quantidade - vci.vci_devolvido)) from VendaCondicionalItem vci WHERE (vc.vnc_id = vci.vnc_id or vc.Id = vci.VendaCondicionalId) and vci.vci_devolvido < vci.vci_quantidade) as valorTotal,
                                (SELECT COUNT(vci.pro_id) from VendaCondicionalItem vci
                       WHERE (vc.vnc_id = vci.vnc_id or vc.Id = vci.VendaCondicionalId) and vci.vci_devolvido < vci.vci_quantidade) as quantidadeItens
                       FROM VendaCondicional vc
                       JOIN Cliente cli on (vc.ClienteId = cli.Id or vc.cli_id = cli.cli_id) 
                       JOIN Vendedor ven on(vc.ven_id == ven.ven_id)
                       WHERE 1 = 1";

            JavaScriptSerializer jss = new JavaScriptSerializer();
            VendaCondicionalFiltroDTO cf = jss.Deserialize<VendaCondicionalFiltroDTO>(filtros);

            if (cf.dataInicial != null)
            {
                DateTime da = Convert.ToDateTime(cf.dataInicial);
                var dat = da.ToString("yyyy-MM-dd 00:00:00");
                sql += String.Format(" AND vc.vnc_datalancamento >= '{0}'", dat);

            }

            if (cf.dataFinal != null)
            {
                DateTime da = Convert.ToDateTime(cf.dataFinal);
                var dat = da.ToString("yyyy-MM-dd 23:59:59");
                sql += String.Format(" AND vc.vnc_datalancamento <= '{0}'", dat);
            }

            if (cf.dataRetorno != null)
            {
                DateTime da = Convert.ToDateTime(cf.dataRetorno);
                var dat = da.ToString("yyyy-MM-dd 23:59:59");
                // The return-date filter keeps conditionals whose deadline is at or after the end
                // of the given day.
                sql += String.Format(" AND vc.vnc_prazoretorno >= '{0}'", dat);

            }

            if (cf.situacaoCondicional.Count > 0)
            {
                string condicionais = null;
                var posicao = 1;
                // Builds a comma list of the situation keys: keys 0 and 2 give "0, 2", and a
                // single key 1 gives "1". Only the last element is written without a trailing
                // separator.
                foreach (SituacaoFiltro item in cf.situacaoCondicional)
                {
                    int situacao = Convert.ToInt32(item.Key);

                    if (cf.situacaoCondicional.Count <= 1)
                    {
                        condicionais = condicionais + situacao;
                    }
                    else
                        if (posicao != cf.situacaoCondicional.Count)
                    {
                        condicionais = condicionais + situacao + ", ";
                    }
                    else
                    {
                        condicionais = condicionais + situacao;
                    }

                    posicao += 1;
                }

                sql += String.Format(" AND vc.vnc_situacao in({0})", condicionais);


            }

            if (cf.cli_id > 0)
            {

                // cli_id in the filter is compared with the local ClienteId column, not with the
                // server cli_id.
                sql += String.Format(" AND vc.ClienteId = {0}", cf.cli_id);

            }

            if (cf.ven_id > 0)
            {

                sql += String.Format(" AND vc.ven_id = {0}", cf.ven_id);
            }

            if (!string.IsNullOrEmpty(cf.ean))
            {
                // Apostrophes in the EAN are doubled. A conditional matches when any of its items,
                // linked by local Id only, has this EAN on its grade or on its product.
                sql += @" and exists (select 1 from VendaCondicionalItem
                        inner join Produto on(VendaCondicionalItem.pro_id = Produto.pro_id)
                        left join ProdutoGrade on(VendaCondicionalItem.prg_id = ProdutoGrade.prg_id)
                        where vc.Id = VendaCondicionalId and '" + cf.ean.Replace("'", "''") + @"' in (ProdutoGrade.prg_ean, Produto.pro_ean) )";
            }

            sql += " ORDER by vc.vnc_datalancamento desc limit 100";
            var condis = _repositorioVendaCDto.ComandoSql(sql).ToList();
            return JsonConvert.SerializeObject(condis);
        }

        /// <summary>
        /// Creates a conditional from the screen JSON, saves it and its items locally, and sends
        /// the creation to the API. It returns the input DTO with the new local Id, or null after
        /// logging any exception.
        /// </summary>
        public string Incluir(dynamic dados)
        {
            try
            {
                var _pdvAppService = new PdvAppService();
                Pdv pdv = _pdvAppService.RetornaDadosPdv();
                JavaScriptSerializer jss = new JavaScriptSerializer();
                VendaCondicionalPdvDTO _vendaCondicional = jss.Deserialize<VendaCondicionalPdvDTO>(dados);

                var _repositorioTelefones = new RepositorioBase<ClienteTelefone>(new BancoDados());
                var _repositorioCliente = new RepositorioBase<Cliente>(new BancoDados());

                if (_vendaCondicional.cliente.pes_id != null)
                {                   
                    // When the client has a server person id but no phone stored under it, the
                    // typed phone is saved for that client. It uses the first TipoTelefone row.
                    if (_repositorioTelefones.Buscar(clt => clt.pes_id == _vendaCondicional.cliente.pes_id) == null)
                    {
                        ClienteTelefoneDTO clienteTelefone = new ClienteTelefoneDTO();
                        var tipoTelefone = new RepositorioBase<TipoTelefone>(new BancoDados());
                        TipoTelefone tipoTelefonee = tipoTelefone.ListarTodos().First();

                        clienteTelefone.psc_numero = _vendaCondicional.clitelefone;
                        clienteTelefone.psc_observacao = "";
                        clienteTelefone.psc_principal = false;
                        clienteTelefone.psc_ramal = "";
                        clienteTelefone.tpt_id = tipoTelefonee.tpt_id;
                        clienteTelefone.pes_id = _vendaCondicional.cliente.pes_id.Value;

                        ClienteTelefoneAppService clienteTelefoneAppService = new ClienteTelefoneAppService();
                        clienteTelefoneAppService.IncluirTelefoneCondicional(_vendaCondicional.cliente.Id, clienteTelefone, true);
                    }
                }


                //Coloca o fuso pra dar o horario da Maquina

                DateTime prazoRetorno = _vendaCondicional.vnc_prazoretorno.ToLocalTime();
                // This value becomes vnc_situacao: 1 by default and 0 when the goods are to be
                // delivered.
                int vendaFechada = 1;
                string enderecoEntrega = null;
                DateTime? entregaAgendada = null;

                if(_vendaCondicional.vnc_levarparacliente)
                {

                    entregaAgendada = _vendaCondicional.vnc_entregaagendada;
                    if (entregaAgendada != null)
                    {
                        entregaAgendada = entregaAgendada.Value.ToLocalTime();
                    }
                    
                    vendaFechada = 0;

                    if(_vendaCondicional.vnc_enderecoentrega != null)
                    {
                        // The delivery address is flattened into a single text of the form
                        // "street, number - district - postcode - city/state". It is stored that
                        // way, not as separate fields.
                        enderecoEntrega = _vendaCondicional.vnc_enderecoentrega.pee_endereco + ", " + _vendaCondicional.vnc_enderecoentrega.pee_numero +
                      " - " + _vendaCondicional.vnc_enderecoentrega.pee_bairro + " - " + _vendaCondicional.vnc_enderecoentrega.pee_cep +
                      " - " + _vendaCondicional.vnc_enderecoentrega.pee_cidade + "/" + _vendaCondicional.vnc_enderecoentrega.pee_uf;
                    }
                   

                    if (entregaAgendada != null && !string.IsNullOrEmpty(_vendaCondicional.horarioEntrega))
                    {
                        var horario = Convert.ToDateTime(_vendaCondicional.horarioEntrega);
                        // The delivery day keeps its date and takes the typed hour and minute,
                        // with seconds at 0. The rebuilt DateTime has Kind Unspecified, which
                        // ToUniversalTime treats as local. So the DTO, and through it the payload,
                        // carries the UTC form, while the local record keeps the local time.
                        // Without a typed hour, the payload keeps the DTO's value as received.
                        entregaAgendada = new DateTime(entregaAgendada.Value.Year, entregaAgendada.Value.Month, entregaAgendada.Value.Day, horario.Hour, horario.Minute, 0);
                        _vendaCondicional.vnc_entregaagendada = entregaAgendada.Value.ToUniversalTime();
                    }                    
                }

                // The record is inserted with no server id and the current local time as its
                // launch date. The server vnc_id is filled in after a successful sync through
                // Editar(int, dynamic).
                var venda = _repositorioVendaCondicional.Incluir(new VendaCondicional(
                            null,
                            _vendaCondicional.vendedor.ven_id,
                            _vendaCondicional.cliente.Id,
                            _vendaCondicional.cliente.cli_id,
                            null,
                            DateTime.Now,
                            prazoRetorno,
                            _vendaCondicional.vnc_levarparacliente,
                            entregaAgendada,
                            enderecoEntrega,
                            _vendaCondicional.clitelefone,
                            _vendaCondicional.vnc_observacao,
                            vendaFechada,
                            null
                            ));
                // The number is the local Id, then the cash register number, then "N": Id 57 on
                // register 3 gives "573N". It needs the Id, so it is set after the insert and
                // saved with a second write.
                venda.vnc_numero = venda.Id.Value + pdv.NroCaixa.ToString() + "N";
                _repositorioVendaCondicional.Editar(venda);

                VendaCondicionalItemAppService vendaCondicionalItemAppService = new VendaCondicionalItemAppService();
                var IdsVendaCondicionalItem = vendaCondicionalItemAppService.IncluirOuEditar(venda.Id.Value, _vendaCondicional.produto, venda.vnc_id);


                dynamic retorno = new ExpandoObject();
                retorno.vnc_numero = venda.vnc_numero;
                retorno.pes_nome = _vendaCondicional.cliente.pes_nome;
                retorno.vnc_datalancamento = venda.vnc_datalancamento;
                retorno.vnc_prazoretorno = _vendaCondicional.vnc_prazoretorno;
                retorno.vnc_levarparacliente = _vendaCondicional.vnc_levarparacliente;
                retorno.vnc_entregaagendada = _vendaCondicional.vnc_entregaagendada;
                retorno.vnc_enderecoentrega = enderecoEntrega;
                retorno.ven_id = _vendaCondicional.vendedor.ven_id;
                retorno.cli_id = _vendaCondicional.cliente.cli_id;

                // A client with no server cli_id is not yet known to the API, so the payload also
                // carries its local name, CPF and CNPJ.
                if (_vendaCondicional.cliente.cli_id == null)
                {
                    var cliform = _repositorioCliente.BuscarPorId(_vendaCondicional.cliente.Id);
                    retorno.pes_nome = cliform.pes_nome;
                    retorno.pef_cpf = cliform.pef_cpf;
                    retorno.pej_cnpj = cliform.pej_cnpj;
                }

                retorno.vnc_telefonecliente = _vendaCondicional.clitelefone;
                retorno.vnc_observacao = _vendaCondicional.vnc_observacao;
                retorno.vnc_situacao = vendaFechada;

                var itens = new List<object>();

                foreach (var itenVendaCond in IdsVendaCondicionalItem)
                {
                    dynamic item = new ExpandoObject();
                    item.Id = itenVendaCond.Id;
                    item.pro_id = itenVendaCond.pro_id;
                    item.prg_id = itenVendaCond.prg_id;
                    item.vci_sequencia = itenVendaCond.vci_sequencia;
                    item.vci_quantidade = itenVendaCond.vci_quantidade;
                    item.vci_valorun = itenVendaCond.vci_valorun;

                    itens.Add(item);
                }

                retorno.itens = itens;

                var sinc = new SincronizaDadosAppService();

                string data = JsonConvert.SerializeObject(retorno);
                // The pending entry is tied to entity "VendaCondicional", the local Id and the
                // field "vnc_id". It is queued before the immediate send attempt, so a failed send
                // leaves it pending.
                var dadosVendaCondicional = new SincronizacaoDadosPendentes("VendaCondicional/Incluir", "POST", data, "VendaCondicional", venda.Id.Value, "vnc_id");
                sinc.Incluir(dadosVendaCondicional);
                sinc.Enviar(dadosVendaCondicional.Id);
                _vendaCondicional.Id = venda.Id;


                return JsonConvert.SerializeObject(_vendaCondicional);



            }
            catch (Exception ex)
            {
                RegistrarLogErro.RegistrarErro(ex);
                return null;
            }
           
        }

        /// <summary>
        /// Updates a conditional that has already been synced, replaces its items, and sends the
        /// change to the API. On any failure it records the raw input with the message and stack
        /// trace in the error store, logs the exception and returns null.
        /// </summary>
        public string Editar(dynamic dados)
        {
            try
            {                
                

                JavaScriptSerializer jss = new JavaScriptSerializer();
                VendaCondicionalPdvDTO _vendaCondicional = jss.Deserialize<VendaCondicionalPdvDTO>(dados);

                VendaCondicional vendaCondicional = _repositorioVendaCondicional.BuscarPorId((int)_vendaCondicional.Id);

                // When the number on screen differs from the stored one, the record found by local
                // Id is not trusted. The record is looked up again by server vnc_id, and with no
                // vnc_id the edit stops.
                if (_vendaCondicional.vnc_numero != vendaCondicional.vnc_numero)
                {
                    if (_vendaCondicional.vnc_id != null)
                    {
                        vendaCondicional = _repositorioVendaCondicional.Buscar(v => v.vnc_id == _vendaCondicional.vnc_id.Value);
                    }
                    else
                    {
                        throw new Exception($"Condicional não encontrada na base de dados do PDV Nº{_vendaCondicional?.vnc_numero} VNC_ID {_vendaCondicional?.vnc_id}");
                    }
                }

                if (vendaCondicional == null)
                {
                    throw new Exception("Condicional não encontrada na base de dados do PDV " + _vendaCondicional?.vnc_numero);
                }

                // Edits are allowed only for records that already have a server id.
                if (!vendaCondicional.vnc_id.HasValue)
                {
                    throw new Exception("Condicional não sincronizado com a API!");
                }

                vendaCondicional.ven_id = _vendaCondicional.vendedor.ven_id;

                if (_vendaCondicional.cliente != null)
                {
                    vendaCondicional.ClienteId = _vendaCondicional.cliente.Id;
                    vendaCondicional.cli_id = _vendaCondicional.cliente.cli_id;
                }

                vendaCondicional.vnc_levarparacliente = _vendaCondicional.vnc_levarparacliente;
                vendaCondicional.vnc_telefonecliente = _vendaCondicional.clitelefone;
                vendaCondicional.vnc_observacao = _vendaCondicional.vnc_observacao;

                DateTime? entregaAgendada = null;

                // Address and delivery time are rewritten only when delivery is on and an address
                // was sent. Otherwise the stored values are left as they were.
                if (_vendaCondicional.vnc_levarparacliente && _vendaCondicional.vnc_enderecoentrega != null)
                {
                    vendaCondicional.vnc_enderecoentrega = _vendaCondicional.vnc_enderecoentrega.pee_endereco + ", " + _vendaCondicional.vnc_enderecoentrega.pee_numero +
                      " - " + _vendaCondicional.vnc_enderecoentrega.pee_bairro + " - " + _vendaCondicional.vnc_enderecoentrega.pee_cep +
                      " - " + _vendaCondicional.vnc_enderecoentrega.pee_cidade + "/" + _vendaCondicional.vnc_enderecoentrega.pee_uf;
                    entregaAgendada = _vendaCondicional.vnc_entregaagendada;

                    if(entregaAgendada.HasValue && !string.IsNullOrEmpty(_vendaCondicional.horarioEntrega))
                    {
                        var horario = Convert.ToDateTime(_vendaCondicional.horarioEntrega);
                        entregaAgendada = new DateTime(entregaAgendada.Value.Year, entregaAgendada.Value.Month, entregaAgendada.Value.Day, horario.Hour, horario.Minute, 0);           

                    }
                    vendaCondicional.vnc_entregaagendada = entregaAgendada;
                }

                _repositorioVendaCondicional.Editar(vendaCondicional);


                VendaCondicionalItemAppService vendaCondicionalItemAppService = new VendaCondicionalItemAppService();
                var IdsVendaCondicionalItem = vendaCondicionalItemAppService.IncluirOuEditar(vendaCondicional.Id.Value, _vendaCondicional.produto, vendaCondicional.vnc_id);


                dynamic retorno = new ExpandoObject();
                retorno.vnc_id = vendaCondicional.vnc_id;
                retorno.vnc_numero = vendaCondicional.vnc_numero;
                retorno.pes_nome = _vendaCondicional.cliente?.pes_nome;
                retorno.vnc_prazoretorno = _vendaCondicional.vnc_prazoretorno;
                retorno.vnc_levarparacliente = _vendaCondicional.vnc_levarparacliente;
                // The payload sends the rebuilt delivery time converted to UTC, or else the DTO's
                // value as received.
                retorno.vnc_entregaagendada = entregaAgendada.HasValue ? entregaAgendada.Value.ToUniversalTime() : _vendaCondicional.vnc_entregaagendada;
                retorno.vnc_enderecoentrega = vendaCondicional.vnc_enderecoentrega;
                retorno.ven_id = _vendaCondicional.vendedor.ven_id;
                retorno.cli_id = _vendaCondicional.cliente?.cli_id;
                retorno.vnc_telefonecliente = _vendaCondicional.clitelefone;
                retorno.vnc_observacao = _vendaCondicional.vnc_observacao;

                var itens = new List<object>();

                foreach (var itenVendaCond in IdsVendaCondicionalItem)
                {
                    dynamic item = new ExpandoObject();
                    item.vci_id = itenVendaCond.vci_id;
                    item.pro_id = itenVendaCond.pro_id;
                    item.prg_id = itenVendaCond.prg_id;
                    item.vci_sequencia = itenVendaCond.vci_sequencia;
                    item.vci_quantidade = itenVendaCond.vci_quantidade;
                    item.vci_valorun = itenVendaCond.vci_valorun;
                    item.vci_devolvido = itenVendaCond.vci_devolvido;
                    item.Id = itenVendaCond.Id;

                    itens.Add(item);
                }

                retorno.itens = itens;


                SincronizaDadosAppService sinci = new SincronizaDadosAppService();
                // Earlier pending entries for this record are removed before the edit is queued,
                // so only this state is pending for it.
                sinci.RemoveDadosPendentesPkEntidade("VendaCondicional", vendaCondicional.Id.Value);
                string data = JsonConvert.SerializeObject(retorno);
                var dados2 = new SincronizacaoDadosPendentes("VendaCondicional/Editar", "POST", data, "VendaCondicional", vendaCondicional.Id.Value, "vnc_id");
                sinci.Incluir(dados2);
                sinci.Enviar(dados2.Id);

                return JsonConvert.SerializeObject(_vendaCondicional);

            }
            catch (Exception ex)
            {
                var data = JsonConvert.SerializeObject(dados);
                ErroGravacaoDadosAppService erroSincService = new ErroGravacaoDadosAppService();
                var MensagemErro = "Metodo :  Editar Venda Condicional, Message :" + ex.Message + "StackTrace :" + ex.StackTrace;
                erroSincService.IncluirDadosErro(data, MensagemErro, DateTime.Now, true);
                RegistrarLogErro.RegistrarErro(ex);
                return null;
            }
        }

        /// <summary>
        /// Writes the server vnc_id from dados into the local record with this local Id. Both
        /// variables point to the same object. A missing record makes the assignment throw, and
        /// otherwise it returns true.
        /// </summary>
        public bool Editar(int codigoVenda, dynamic dados)
        {
            var condicionalExistente = _repositorioVendaCondicional.BuscarPorId(codigoVenda);
            var vendaCondicionalEditada = condicionalExistente;

            vendaCondicionalEditada.vnc_id = dados.vnc_id;

            _repositorioVendaCondicional.Editar(condicionalExistente);

            return true;
        }

        /// <summary>
        /// Re-points each conditional's local ClienteId to the local client that has the same
        /// server cli_id. The select returns full VendaCondicional rows with ClienteId already
        /// replaced, and UpdateAll writes them back inside this connection's transaction. The left
        /// join with the not-null test keeps only conditionals whose cli_id matches a client.
        /// </summary>
        public void AtualizarIdCliente()
        {           
            using (var conexao = new BancoDados())
            {

                conexao.BeginTransaction();

                var sqlCliente = @"select VendaCondicional.Id, Cliente.Id as ClienteId,
                                                                                                               VendaCondicional.vnc_id, VendaCondicional.ven_id, VendaCondicional.cli_id, VendaCondicional.vnc_numero,
                                                                                                               VendaCondicional.vnc_datalancamento, VendaCondicional.vnc_prazoretorno, VendaCondicional.vnc_levarparacliente, VendaCondicional.vnc_entregaagendada,
                                                                                                               VendaCondicional.vnc_enderecoentrega, VendaCondicional.vnc_telefonecliente, VendaCondicional.vnc_observacao, VendaCondicional.vnc_situacao
                                                                                                               from VendaCondicional 
                                                                                                               left join Cliente on (VendaCondicional.cli_id = Cliente.cli_id)
                                                                                                               where Cliente.cli_id is not null";

                var clientes = _repositorioVendaCondicional.ComandoSql(sqlCliente);
                conexao.UpdateAll(clientes);

                conexao.Commit();

                conexao.Close();
            }
        }

        /// <summary>
        /// Re-points each item's local VendaCondicionalId to the local conditional that has the
        /// same server vnc_id, in the same way as AtualizarIdCliente.
        /// </summary>
        public void AtualizarIdCondicional()
        {
            using (var conexao = new BancoDados())
            {
                conexao.BeginTransaction();

                var sqVendaCondicional = @"select  VendaCondicionalItem.vci_id, VendaCondicional.Id as VendaCondicionalId,VendaCondicionalItem.vnc_id, VendaCondicionalItem.pro_id, 
                                                                                                                            VendaCondicionalItem.prg_id, VendaCondicionalItem.vci_sequencia, VendaCondicionalItem.vci_quantidade, VendaCondicionalItem.vci_valorun,
                                                                                                                            VendaCondicionalItem.vci_devolvido, VendaCondicionalItem.Id
                                                                                                                            from  VendaCondicionalItem
                                                                                                                            left join VendaCondicional on (VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id) where VendaCondicional.vnc_id is not null";

                var vendaCondicional = _repositorioVendaCondicionalItem.ComandoSql(sqVendaCondicional);
                conexao.UpdateAll(vendaCondicional);

                conexao.Commit();

                conexao.Close();
            }
        }

        /// <summary>
        /// Sets the situation of the conditional found by server id. A null situation means Pedido,
        /// and the integer is cast to the enum without a range check. It always returns true, even
        /// when no record is found.
        /// </summary>
        public bool EditarSituacaoCondicional(long idVendaCondicional, int? situacaoCondicional)
        {
            var condicional = _repositorioVendaCondicional.Buscar(vnc => vnc.vnc_id == idVendaCondicional);

            if (condicional != null)
            {
                var situacao = SituacaoVendaCondicional.Pedido;

                if (situacaoCondicional != null)
                    situacao = (SituacaoVendaCondicional)situacaoCondicional.Value;

                condicional.vnc_situacao = (int)situacao;

                _repositorioVendaCondicional.Editar(condicional);

                if (condicional.vnc_id.HasValue)
                {
                    var retorno = new
                    {
                        vnc_id = condicional.vnc_id.Value,
                        vnc_situacao = (int)situacao
                    };

                    var sinc = new SincronizaDadosAppService();

                    string dados = JsonConvert.SerializeObject(retorno);
                    // The status entry has no entity or key, so RemoveDadosPendentesPkEntidade
                    // never removes it along with the record's other pending entries.
                    var dadosVendaCondicional = new SincronizacaoDadosPendentes("VendaCondicional/EditarSituacaoCondicional", "POST", dados, "", 0, "");
                    sinc.Incluir(dadosVendaCondicional);
                    sinc.Enviar(dadosVendaCondicional.Id);
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the screen DTO of the conditional with this local Id from local data, then
        /// prints it. A missing record, seller or client makes it throw.
        /// </summary>
        public void Imprimir(string idVendaCondicional)
        {
            var _repositorioVendaCondicional = new RepositorioBase<VendaCondicional>(new BancoDados());
            var _repositorioVendaCondicionalItem = new RepositorioBase<VendaCondicionalItem>(new BancoDados());

            int _id = Convert.ToInt32(idVendaCondicional);
            var _vendaCondicional = _repositorioVendaCondicional.Buscar(v => v.Id == _id);
            var _itensvendaCondicional = _repositorioVendaCondicionalItem.Consultar<VendaCondicionalItem>(vi => vi.VendaCondicionalId == _vendaCondicional.Id).ToList();

            VendaCondicionalPdvDTO vendaCondicionalView = new VendaCondicionalPdvDTO()
            {
                Id = _vendaCondicional.Id,
                vnc_observacao = _vendaCondicional.vnc_observacao,
                vnc_prazoretorno = _vendaCondicional.vnc_prazoretorno,
                vnc_entregaagendada = _vendaCondicional.vnc_entregaagendada,
                vnc_levarparacliente = _vendaCondicional.vnc_levarparacliente,
                clitelefone = _vendaCondicional.vnc_telefonecliente
            };

            if(_vendaCondicional.vnc_entregaagendada != null)
            {
                vendaCondicionalView.horarioEntrega = DataHelpers.RetornaHora(_vendaCondicional.vnc_entregaagendada.Value);
            }
            

            vendaCondicionalView.vnc_id = _vendaCondicional.vnc_id;
            vendaCondicionalView.vendedor = new VendedorPdvDTO();
            vendaCondicionalView.vendedor.ven_id = _vendaCondicional.ven_id;
            RepositorioBase<Vendedor> _repVendedor = new RepositorioBase<Vendedor>(new BancoDados());
            var vendedor = _repVendedor.Buscar(v => v.ven_id == _vendaCondicional.ven_id);
            vendaCondicionalView.vendedor.ven_nome = vendedor.ven_nome;

            vendaCondicionalView.cliente = new ClientePdvDTO();
            RepositorioBase<Cliente> _repCliente = new RepositorioBase<Cliente>(new BancoDados());
            var clienteview = _repCliente.Buscar(c => c.Id == _vendaCondicional.ClienteId);
            vendaCondicionalView.cliente.Id = clienteview.Id.Value;
            vendaCondicionalView.cliente.pes_id = clienteview.pes_id;
            vendaCondicionalView.cliente.pes_nome = clienteview.pes_nome;
            vendaCondicionalView.cliente.pes_fisicajuridica = clienteview.pes_fisicajuridica;
            vendaCondicionalView.cliente.pes_idestrangeiro = clienteview.pes_idestrangeiro;
            vendaCondicionalView.cliente.pef_cpf = clienteview.pef_cpf;
            vendaCondicionalView.cliente.pef_datanascimento = clienteview.pef_datanascimento;
            vendaCondicionalView.cliente.pef_sexo = clienteview.pef_sexo;
            vendaCondicionalView.cliente.pej_cnpj = clienteview.pej_cnpj;
            vendaCondicionalView.cliente.pej_nomefantasia = clienteview.pej_nomefantasia;

            vendaCondicionalView.vnc_enderecoentrega = new EnderecoEntregaPdvDto();
            // The stored delivery address is already flattened text, so it goes into pee_endereco
            // and leaves pee_numero null. ImprimirCondicional then prints it as one line.
            vendaCondicionalView.vnc_enderecoentrega.pee_endereco = _vendaCondicional.vnc_enderecoentrega;

            var repVendaCondicionalItemDTO = new RepositorioBase<VendaCondicionalItemPdvDTO>(new BancoDados());
            // The EAN comes from the grade when the grade has one, and from the product otherwise.
            // The line total is the unit value times the units not yet returned.
            string query = @" SELECT VendaCondicionalItem.*,
                                CASE WHEN (ProdutoGrade.prg_ean is not null) THEN ProdutoGrade.prg_ean ELSE Produto.pro_ean END as pro_ean, Produto.pro_codigo, Produto.pro_descricao,
                                Produto.pro_referencia, (VendaCondicionalItem.vci_valorun * (VendaCondicionalItem.vci_quantidade - VendaCondicionalItem.vci_devolvido)) as valorTotal
                                FROM VendaCondicionalItem
                                LEFT JOIN Produto ON (VendaCondicionalItem.pro_id = Produto.pro_id) 
                                LEFT JOIN ProdutoGrade ON (VendaCondicionalItem.prg_id = ProdutoGrade.prg_id) 
                                WHERE (VendaCondicionalItem.VendaCondicionalId = " + _vendaCondicional.Id + ")";
            vendaCondicionalView.produto = repVendaCondicionalItemDTO.ComandoSql(query).ToList();
            ImprimirCondicional(vendaCondicionalView);


        }

        /// <summary>
        /// Builds the conditional receipt from top to bottom: logo and company header from the
        /// first PDV's company and location, then the number, client, addresses, items and totals.
        /// Then come the optional promissory note section, the date, the register and the operator.
        /// The lines are sent to the spooler as many times as the company parameters say.
        /// </summary>
        public void ImprimirCondicional(VendaCondicionalPdvDTO dadosVendaCondicional)
        {
            var _repositorioPdv = new RepositorioBase<Pdv>(new BancoDados());
            var repLocalEmpresa = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var repEmpresa = new RepositorioBase<Empresa>(new BancoDados());
            var _repClienteEndereco = new RepositorioBase<ClienteEndereco>(new BancoDados());
            var _repositorioVendaCondicional = new RepositorioBase<VendaCondicional>(new BancoDados());

            // The stored record is read because the number printed is the saved vnc_numero,
            // whatever the DTO holds. The local Id is used when that number is empty.
            var _vendaCondicionalOriginal = _repositorioVendaCondicional.BuscarPorId((int)dadosVendaCondicional.Id.Value);

            // The client's principal address is matched by person id first. Without one, any
            // address tied to the local client Id is used.
            var _clienteEndereco = _repClienteEndereco.Buscar(cli => cli.pes_id == dadosVendaCondicional.cliente.pes_id && cli.pee_enderecoprincipal == true);

            List<LinhaImpressaoSpooler> linhasComprovante = new List<LinhaImpressaoSpooler>();
            Pdv pdv = _repositorioPdv.ListarTodos().First();
            LocaisEmpresa _localEmpresa = repLocalEmpresa.BuscarPorId(pdv.loc_id);
            Empresa empresa = repEmpresa.BuscarPorId(pdv.emp_id);
            CNPJ cnpjEmpresa = new CNPJ(_localEmpresa.loc_cnpj);

            linhasComprovante = new List<LinhaImpressaoSpooler>();
            Image _logomarca = _pdvAppService.retornarLogomarca();
            linhasComprovante.Add(new LinhaImpressaoSpooler(_logomarca));
            linhasComprovante.Add(new LinhaImpressaoSpooler(""));
            linhasComprovante.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
            linhasComprovante.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpjEmpresa.RetornaCnpjFormatado()));
            linhasComprovante.Add(new LinhaImpressaoSpooler("Rua: " + _localEmpresa.loc_logradouro + ", Numero: " + _localEmpresa.loc_numeroestabelecimento + ", " + _localEmpresa.loc_complemento));
            linhasComprovante.Add(new LinhaImpressaoSpooler(" Bairro: " + _localEmpresa.loc_bairro + " Cidade: " + _localEmpresa.loc_cidade + " - " + _localEmpresa.loc_uf));
            linhasComprovante.Add(new LinhaImpressaoSpooler(" Fone: " + _localEmpresa.loc_telefone));
            linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            linhasComprovante.Add(new LinhaImpressaoSpooler());
            linhasComprovante.Add(new LinhaImpressaoSpooler(""));
            if (!string.IsNullOrEmpty(_vendaCondicionalOriginal.vnc_numero))
            {
                linhasComprovante.Add(new LinhaImpressaoSpooler("Condicional Nº: " + _vendaCondicionalOriginal.vnc_numero));
            }
            else
            {
                linhasComprovante.Add(new LinhaImpressaoSpooler("Condicional Nº: " + dadosVendaCondicional.Id.ToString()));
            }

            linhasComprovante.Add(new LinhaImpressaoSpooler(""));
            linhasComprovante.Add(new LinhaImpressaoSpooler("NEGOCIACAO: CONDICIONAL"));
            linhasComprovante.Add(new LinhaImpressaoSpooler("Cliente: " + dadosVendaCondicional.cliente.pes_nome, null, StringFormatFlags.DisplayFormatControl));


            if (!string.IsNullOrEmpty(dadosVendaCondicional.cliente.pef_cpf))
            {
                CPF cpf = new CPF(dadosVendaCondicional.cliente.pef_cpf);
                linhasComprovante.Add(new LinhaImpressaoSpooler("CPF: " + cpf.RetornaCpfFormatado(), null, StringFormatFlags.DisplayFormatControl, null, false));
                linhasComprovante.Add(new LinhaImpressaoSpooler("Fone: " + TextoHelper.FormatarTelefone(dadosVendaCondicional.clitelefone), null, StringFormatFlags.DirectionRightToLeft));
            }
            else if (!string.IsNullOrEmpty(dadosVendaCondicional.cliente.pej_cnpj))
            {
                CNPJ cnpj = new CNPJ(dadosVendaCondicional.cliente.pej_cnpj);
                linhasComprovante.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado(), null, StringFormatFlags.DisplayFormatControl, null, false));
                linhasComprovante.Add(new LinhaImpressaoSpooler("Fone: " + TextoHelper.FormatarTelefone(dadosVendaCondicional.clitelefone), null, StringFormatFlags.DirectionRightToLeft));
            }

            if (_clienteEndereco != null)
            {
                linhasComprovante.Add(new LinhaImpressaoSpooler("Endereço: " + _clienteEndereco.pee_endereco + ", " + _clienteEndereco.pee_numero + " - " + _clienteEndereco.pee_bairro, null, StringFormatFlags.DisplayFormatControl, null, false));
                linhasComprovante.Add(new LinhaImpressaoSpooler(""));
            }
            else
            {
                var clienteEndereco = _repClienteEndereco.Buscar(cli => cli.ClienteId == dadosVendaCondicional.cliente.Id);
                if (clienteEndereco != null)
                {
                    linhasComprovante.Add(new LinhaImpressaoSpooler("Endereço: " + clienteEndereco.pee_endereco + ", " + clienteEndereco.pee_numero + " - " + clienteEndereco.pee_bairro, null, StringFormatFlags.DisplayFormatControl, null, false));
                    linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                }
            }



            if (dadosVendaCondicional.vnc_levarparacliente)
            {
                linhasComprovante.Add(new LinhaImpressaoSpooler("ENDEREÇO DE ENTREGA"));
                if (dadosVendaCondicional.vnc_enderecoentrega.pee_numero != null)
                {
                    linhasComprovante.Add(new LinhaImpressaoSpooler("Rua: " + dadosVendaCondicional.vnc_enderecoentrega.pee_endereco + ", Numero: " + dadosVendaCondicional.vnc_enderecoentrega.pee_numero + ", " + dadosVendaCondicional.vnc_enderecoentrega.pee_complemento));
                    linhasComprovante.Add(new LinhaImpressaoSpooler(" Bairro: " + dadosVendaCondicional.vnc_enderecoentrega.pee_bairro + " Cidade: " + dadosVendaCondicional.vnc_enderecoentrega.pee_cidade + " - " + dadosVendaCondicional.vnc_enderecoentrega.pee_uf));
                }
                else
                {
                    linhasComprovante.Add(new LinhaImpressaoSpooler(dadosVendaCondicional.vnc_enderecoentrega.pee_endereco));
                }                
            }

            linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

            // Without items, the item table, totals, deadline, notes and seller lines are all left
            // out.
            if (dadosVendaCondicional.produto.Count() > 0)
            {
                decimal qtdeTotal = 0;
                decimal valorTotal = 0;
                decimal qtdeDevolvidaTotal = 0;

                linhasComprovante.Add(new LinhaImpressaoSpooler("ITENS"));
                linhasComprovante.Add(new LinhaImpressaoSpooler("CODIGO         DESCRICAO", null, StringFormatFlags.DisplayFormatControl));
                linhasComprovante.Add(new LinhaImpressaoSpooler("DEV.     QTDE.    VLR. UN.   VALOR TOTAL   ", null, StringFormatFlags.DirectionRightToLeft));

                foreach (var produto in dadosVendaCondicional.produto.OrderBy(v => v.vci_sequencia))
                {
                    // The totals count units not returned. An item of quantity 5 with 2 returned
                    // adds 3 to the quantity, 3 times its unit value to the value, and 2 to the
                    // returned total.
                    qtdeTotal += (produto.vci_quantidade - produto.vci_devolvido);
                    valorTotal += (produto.vci_valorun * (produto.vci_quantidade - produto.vci_devolvido));
                    qtdeDevolvidaTotal += (produto.vci_devolvido);

                    var complemento = "";
                    var tam = 0;
                    // Shrinks the left padding of the line total as its formatted text grows. A
                    // length of 7 pads to 20, 8 to 19, 9 to 16, and anything else to 13.
                    switch (ValorHelper.RetornarFormatado(produto.valorTotal, 2).Length)
                    {
                        case 7: tam = 0; break;
                        case 8: tam = 1; break;
                        case 9: tam = 4; break;
                        default: tam = 7; break;
                    }

                    if (produto.prg_id != null)
                    {
                        var RepProdGrad = new RepositorioBase<ProdutoGrade>(new BancoDados());

                        var pg = RepProdGrad.Buscar(v => v.prg_id == produto.prg_id);
                        // A grade item prints the grade's EAN. The grade's modality descriptions
                        // are added after the description, each followed by "/".
                        produto.pro_ean = pg.prg_ean;

                        var repAtributoGrade = new RepositorioBase<AtributosGradeProdutoDTO>(new BancoDados());
                        var comandoSql = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade " +
                                         "inner join produtomodalidadegrade on(ModalidadeGrade.mgp_id = produtomodalidadegrade.mgp_id) " +
                                         "where produtomodalidadegrade.prg_id =" +
                                         produto.prg_id.ToString();
                        var AtributosGrade = repAtributoGrade.ComandoSql(comandoSql).ToList();

                        foreach (var ag in AtributosGrade)
                        {
                            complemento = complemento + ag.mgp_descricao + "/";
                        }
                    }

                    if (!string.IsNullOrEmpty(produto.pro_ean))
                    {
                        // The code column is filled out to 14 characters with the EAN, or the
                        // product code when there is no EAN. The whole line is fixed at 65
                        // characters.
                        linhasComprovante.Add(new LinhaImpressaoSpooler(TextoHelper.FixarTamanhoTexto(TextoHelper.CompletarTexto(produto.pro_ean, 14) + " " + produto.pro_descricao + " " + complemento, 65), null, StringFormatFlags.DisplayFormatControl));
                    }
                    else
                    {
                        linhasComprovante.Add(new LinhaImpressaoSpooler(TextoHelper.FixarTamanhoTexto(TextoHelper.CompletarTexto(produto.pro_codigo.ToString(), 14) + " " + produto.pro_descricao + " " + complemento, 65), null, StringFormatFlags.DisplayFormatControl));
                    }

                    linhasComprovante.Add(new LinhaImpressaoSpooler(TextoHelper.CompletarTexto(" ", 18) + (produto.vci_devolvido).ToString().PadLeft(15, ' ') + (produto.vci_quantidade).ToString().PadLeft(12, ' ') + "  " + ValorHelper.RetornarFormatado(produto.vci_valorun, 2).PadLeft(15, ' ') + "  " + ValorHelper.RetornarFormatado(produto.valorTotal, 2).PadLeft(20 - tam, ' '), null, StringFormatFlags.DisplayFormatControl));
                }
                linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
                linhasComprovante.Add(new LinhaImpressaoSpooler("TOTAL DE ITENS:", null, StringFormatFlags.DisplayFormatControl, null, false));
                linhasComprovante.Add(new LinhaImpressaoSpooler(qtdeTotal.ToString(), null, StringFormatFlags.DirectionRightToLeft));

                if (qtdeDevolvidaTotal > 0)
                {
                    linhasComprovante.Add(new LinhaImpressaoSpooler("ITENS DEVOLVIDOS:", null, StringFormatFlags.DisplayFormatControl, null, false));
                    linhasComprovante.Add(new LinhaImpressaoSpooler(qtdeDevolvidaTotal.ToString(), null, StringFormatFlags.DirectionRightToLeft));
                }

                linhasComprovante.Add(new LinhaImpressaoSpooler("TOTAL DA CONDICIONAL:", null, StringFormatFlags.DisplayFormatControl, null, false));
                linhasComprovante.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valorTotal, 2), null, StringFormatFlags.DirectionRightToLeft));



                linhasComprovante.Add(new LinhaImpressaoSpooler("PRAZO PARA DEVOLUCAO:", null, StringFormatFlags.DisplayFormatControl, null, false));
                linhasComprovante.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaData(dadosVendaCondicional.vnc_prazoretorno), null, StringFormatFlags.DirectionRightToLeft));

                if (dadosVendaCondicional.vnc_observacao != "")
                {
                    linhasComprovante.Add(new LinhaImpressaoSpooler("OBS: " + dadosVendaCondicional.vnc_observacao, null, StringFormatFlags.DisplayFormatControl));
                }

                linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                linhasComprovante.Add(new LinhaImpressaoSpooler("VENDEDOR: " + dadosVendaCondicional.vendedor.ven_nome, null, StringFormatFlags.DisplayFormatControl));
            }

            linhasComprovante.Add(new LinhaImpressaoSpooler("", null, StringFormatFlags.DisplayFormatControl));
            linhasComprovante.Add(new LinhaImpressaoSpooler("", null, StringFormatFlags.DisplayFormatControl));

            RepositorioBase<ParametrosEmpresa> _repositorioParametrosEmpresa = new RepositorioBase<ParametrosEmpresa>(new BancoDados());
            var comando = $"SELECT * FROM ParametrosEmpresa WHERE emp_id = {Program.CodigoEmpresa}";
            // Gives null when the company has no ParametrosEmpresa row. In that case the
            // promissory note and signature block are left out, and the receipt prints once.
            var parametros = _repositorioParametrosEmpresa.ComandoSql(comando).DefaultIfEmpty(null).FirstOrDefault();

            if (parametros != null)
            {
                // With promissory notes on and a descriptive text set, the text is broken into
                // pieces and printed with a signature block. Otherwise only the client's name
                // appears, between separators.
                if (parametros.par_usanotapromissoria)
                {
                    if (!string.IsNullOrEmpty(parametros.par_descritivopromissoria))
                    {
                        linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
                        linhasComprovante.Add(new LinhaImpressaoSpooler("NOTA PROMISSÓRIA"));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

                        var descritivo = DataHelpers.QuebrarPalavras(parametros.par_descritivopromissoria);
                        foreach (var linhad in descritivo)
                        {
                            linhasComprovante.Add(new LinhaImpressaoSpooler(linhad.Value, null, StringAlignment.Near, StringAlignment.Center, 100, true));
                        }

                        linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
                        linhasComprovante.Add(new LinhaImpressaoSpooler("DECLARO ESTAR CIENTE"));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(dadosVendaCondicional.cliente.pes_nome));
                        if (!string.IsNullOrEmpty(dadosVendaCondicional.cliente.pef_cpf))
                        {
                            CPF cpfTratado = new CPF(dadosVendaCondicional.cliente.pef_cpf);
                            linhasComprovante.Add(new LinhaImpressaoSpooler("CPF: " + cpfTratado.RetornaCpfFormatado(), null, StringFormatFlags.DisplayFormatControl, null, false));

                        }
                        else if (!string.IsNullOrEmpty(dadosVendaCondicional.cliente.pej_cnpj))
                        {
                            CNPJ cnpjTratado = new CNPJ(dadosVendaCondicional.cliente.pej_cnpj);
                            linhasComprovante.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpjTratado.RetornaCnpjFormatado()));
                        }
                        linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(""));
                    }
                    else
                    {
                        linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(dadosVendaCondicional.cliente.pes_nome));
                        linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
                    }
                }
                else
                {
                    linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
                    linhasComprovante.Add(new LinhaImpressaoSpooler(dadosVendaCondicional.cliente.pes_nome));
                    linhasComprovante.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
                }
            }

            linhasComprovante.Add(new LinhaImpressaoSpooler("Data/Hora:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhasComprovante.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(DateTime.Now), null, StringFormatFlags.DirectionRightToLeft));

            linhasComprovante.Add(new LinhaImpressaoSpooler("Caixa Nº:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhasComprovante.Add(new LinhaImpressaoSpooler(pdv.NroCaixa.ToString(), null, StringFormatFlags.DirectionRightToLeft));

            linhasComprovante.Add(new LinhaImpressaoSpooler(@"Operador do Caixa:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhasComprovante.Add(new LinhaImpressaoSpooler(Program.DadosLogin.nome, null, StringFormatFlags.DirectionRightToLeft));

            linhasComprovante.Add(new LinhaImpressaoSpooler());

            var impressora = new ImpressaoNaoFiscalSpooler();

            // With no parameters, or no printing setting, the receipt prints exactly once.
            if (parametros?.par_impressaocondicional == null)
            {
                impressora.Imprimir(linhasComprovante);
                return;
            }


            int numeroDeVias = parametros.par_viasimpressaocondicional == null
                ? 1
                : parametros.par_viasimpressaocondicional.Value;

            // Both cases print numeroDeVias copies, which defaults to 1. Any other setting value
            // leaves the receipt unprinted.
            switch ((ImpressaoComprovantes)parametros.par_impressaocondicional.Value)
            {
                case ImpressaoComprovantes.Imprimir:

                    for (int i = 1; i <= numeroDeVias; i++)
                    {
                        impressora.Imprimir(linhasComprovante);
                    }
                    break;

                case ImpressaoComprovantes.PerguntarAoUsuario:

                    for (int i = 1; i <= numeroDeVias; i++)
                    {
                        impressora.Imprimir(linhasComprovante);

                    }
                    break;
            }

        }

        /// <summary>
        /// Returns true whether or not a conditional with this local Id exists.
        /// </summary>
        public bool AtualizarIdVendaCondicionalItem(int codigoVenda)
        {
            List<VendaCondicionalItem> itensCondicional = new List<VendaCondicionalItem>();
            var condicionalExistente = _repositorioVendaCondicional.BuscarPorId(codigoVenda);

            if (condicionalExistente != null)
            {

                var sqlItensCondicional = "select * from VendaCondicionalItem where VendaCondicionalId = " + condicionalExistente.Id.ToString();
                itensCondicional = _repositorioVendaCondicionalItem.ComandoSql(sqlItensCondicional).ToList();

            }
            return true;

        }

        public string WhatsConectado()
        {
            if (!Util.Internet.Conectado())
            {
                return RetornoWhats(false, "Sem conexão com a internet.");
            }

            var queue = new ApiGestorAppService();
            var resposta = queue.Get("WhatsApp/WhatsConectado");

            if (resposta.Item1 != HttpStatusCode.OK)
            {
                return RetornoWhats(false, MensagemErroApiGestor(resposta));
            }

            
            // The API body is a JSON boolean and is passed on as dados when the request succeeds.
            var conectado = JsonConvert.DeserializeObject<bool>(resposta.Item2);
            return RetornoWhats(true, null, conectado);
        }

        public string GerarQrCodeWhats()
        {
            if (!Util.Internet.Conectado())
            {
                return RetornoWhats(false, "Sem conexão com a internet.");
            }

            var queue = new ApiGestorAppService();
            var resposta = queue.Get("WhatsApp/GeraQrCodeWhats");

            if (resposta.Item1 != HttpStatusCode.OK)
            {
                return RetornoWhats(false, MensagemErroApiGestor(resposta));
            }

            var raw = resposta.Item2.Trim();
            var qrCodeBase64 = raw;
            // The API may return the QR code as a quoted JSON string or as raw text. A leading
            // quote means it is a JSON string, which is unwrapped before being passed on.
            if (qrCodeBase64.StartsWith("\""))
            {
                qrCodeBase64 = JsonConvert.DeserializeObject<string>(qrCodeBase64);
            }

            return RetornoWhats(true, null, qrCodeBase64);
        }

        public string EnviarWhats(string dados)
        {
            return EnviarCondicionalWhats("VendaCondicional/EnviarWhats", dados, solicitarAssinatura: false);
        }

        public string SolicitarAssinaturaWhats(string dados)
        {
            return EnviarCondicionalWhats("VendaCondicional/SolicitarAssinaturaWhats", dados, solicitarAssinatura: true);
        }

        private string EnviarCondicionalWhats(string rota, string dados, bool solicitarAssinatura)
        {
            if (!Util.Internet.Conectado())
            {
                return RetornoWhats(false, "Sem conexão com a internet.");
            }

            var envio = JsonConvert.DeserializeObject<EnvioWhatsCondicionalDTO>(dados);

            // Sending needs the server id, so a conditional that has not been synced is refused
            // before any request is made.
            if (envio.vnc_id == null || envio.vnc_id == 0)
            {
                return RetornoWhats(false, "Condicional ainda não foi sincronizado, não é possível enviar!");
            }

            if (envio.numerosReceptor == null || envio.numerosReceptor.Length == 0)
            {
                return RetornoWhats(false, "Informe ao menos um número para envio.");
            }

            var queue = new ApiGestorAppService();
            // No file is attached. The signature address from Program.UrlAssinaturaCondicional is
            // sent only when a signature is requested.
            var resposta = queue.Post(rota, new
            {
                vnc_id = envio.vnc_id,
                numerosReceptor = envio.numerosReceptor,
                mensagem = envio.mensagem,
                arquivo = (byte[])null,
                UrlAssinaturaCondicional = solicitarAssinatura ? Program.UrlAssinaturaCondicional : null
            });

            if (resposta.Item1 != HttpStatusCode.OK)
            {
                return RetornoWhats(false, MensagemErroApiGestor(resposta));
            }

            // An OK response whose body is false still counts as a failure, and the message then
            // points to the sender number setting.
            var sucesso = JsonConvert.DeserializeObject<bool>(resposta.Item2);

            if (!sucesso)
            {
                return RetornoWhats(false, "Não foi possível enviar. Verifique o número de WhatsApp nos Parâmetros do Local pelo Gestor Web.");
            }

            return RetornoWhats(true, "Enviado com sucesso!");
        }

        public string GerarLinkAssinatura(string dados)
        {
            if (!Util.Internet.Conectado())
            {
                return RetornoWhats(false, "Sem conexão com a internet.");
            }

            var envio = JsonConvert.DeserializeObject<EnvioWhatsCondicionalDTO>(dados);

            if (envio.vnc_id == null || envio.vnc_id == 0)
            {
                return RetornoWhats(false, "Condicional ainda não foi sincronizado, não é possível gerar o link!");
            }

            var queue = new ApiGestorAppService();
            var resposta = queue.Post("VendaCondicional/GerarLinkAssinatura", new
            {
                vnc_id = envio.vnc_id,
                mensagem = envio.mensagem,
                UrlAssinaturaCondicional = Program.UrlAssinaturaCondicional
            });

            if (resposta.Item1 != HttpStatusCode.OK)
            {
                return RetornoWhats(false, MensagemErroApiGestor(resposta));
            }

            // The response body is parsed into whatever JSON shape it has and returned unchanged
            // as dados.
            return RetornoWhats(true, null, JsonConvert.DeserializeObject(resposta.Item2));
        }

        public bool CopiarTexto(string texto)
        {
            var copiado = false;

            // The clipboard can only be set from an STA thread, so this runs on a new STA thread
            // and waits for it. The Join also makes the flag written inside visible to the return
            // below. Any clipboard exception leaves the result false.
            var thread = new Thread(() =>
            {
                try
                {
                    Clipboard.SetText(texto);
                    copiado = true;
                }
                catch
                {
                    // ignora erro de clipboard
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            return copiado;
        }

        public bool AbrirWhatsAppWeb(string numero, string texto)
        {
            try
            {
                // Keeps only the digits of the number. A 10- or 11-digit number gets the 55
                // prefix, so 11 digits become 13, and other lengths are used as they are.
                var numeroLimpo = new string((numero ?? "").Where(char.IsDigit).ToArray());
                if (numeroLimpo.Length == 10 || numeroLimpo.Length == 11)
                {
                    numeroLimpo = "55" + numeroLimpo;
                }

                // The text is URL-escaped, and the phone parameter is added only when digits
                // remain. Process.Start on the address opens it with the system's default handler,
                // and any failure returns false.
                var url = "https://web.whatsapp.com/send?text=" + Uri.EscapeDataString(texto ?? "");
                if (!string.IsNullOrEmpty(numeroLimpo))
                {
                    url += "&phone=" + numeroLimpo;
                }

                System.Diagnostics.Process.Start(url);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Every WhatsApp method answers with this same JSON envelope, with dados null unless
        /// given.
        /// </summary>
        private string RetornoWhats(bool sucesso, string mensagem, object dados = null)
        {
            return JsonConvert.SerializeObject(new
            {
                sucesso = sucesso,
                mensagem = mensagem,
                dados = dados
            });
        }

        private string MensagemErroApiGestor(Tuple<HttpStatusCode, string> retorno)
        {
            var mensagem = ExtrairMensagemErroApiGestor(retorno);
            // One known API error, which starts with "Informe um número de telefone", is replaced
            // with guidance on where to register the WhatsApp number.
            if (mensagem.StartsWith("Informe um número de telefone"))
            {
                return "Número de WhatsApp não cadastrado. Acesse o Gestor Web e informe o número em Parâmetros do Local.";
            }

            return mensagem;
        }

        /// <summary>
        /// Picks the most readable error text. A 401 gets a fixed message, an empty body gets the
        /// numeric status, and a JSON string is used as it is. An object gives its Message, message
        /// or title field. Anything else, including a body that is not JSON or cannot be indexed by
        /// name, falls back to the raw body cut to 200 characters.
        /// </summary>
        private string ExtrairMensagemErroApiGestor(Tuple<HttpStatusCode, string> retorno)
        {
            if (retorno.Item1 == HttpStatusCode.Unauthorized)
            {
                return "Não autorizado na API Gestor. Faça login novamente no PDV.";
            }

            var corpo = retorno.Item2?.Trim();
            if (string.IsNullOrEmpty(corpo))
            {
                return $"Erro ao comunicar com a API Gestor ({(int)retorno.Item1}).";
            }

            try
            {
                var json = JsonConvert.DeserializeObject<JToken>(corpo);

                if (json.Type == JTokenType.String)
                {
                    return json.ToString();
                }

                var message = json["Message"] ?? json["message"] ?? json["title"];
                if (message != null)
                {
                    return message.ToString();
                }
            }
            catch
            {
                // corpo não é JSON
            }

            return corpo.Length > 200 ? corpo.Substring(0, 200) : corpo;
        }
    }
}
