/*
 * Serves the register's installment screens: it searches customers, lists a customer's open
 * installments and looks up a single installment by barcode against the API. It also runs a TEF
 * card payment to build an NFe payment detail. When online, listing first refreshes the customer's
 * accounts and then their installments; the installment refresh links them to local accounts,
 * stamps the customer's sync time and removes local-only accounts. The barcode lookup either
 * creates missing local rows through IncluirParcela and ContaPagarReceberAppService or updates the
 * matching row. Offline, it only recomputes the paid amount from local cash movements.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Enuns;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Net;
using MelbeTro.Helpers;
using System.Linq;
using System.Threading;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        /// <summary>
        /// Returns true when offline or when the download succeeds, and false only after logging an
        /// exception. The inner block rolls back its transaction and rethrows, so every write below
        /// is undone together.
        /// </summary>
        bool AtualizaDadosParcelasPessoa(Cliente cliente)
        {
            try
            {
                if (Internet.Conectado() && Program.connectionApi)
                {
                    var bancoDados = new BancoDados();
                    bancoDados.BeginTransaction();
                    try
                    {

                    // The start point falls back from the customer's stamp to the shared parcela
                    // sync record, then to a fixed early date that fetches all installments.
                    var dataSincronizacao = cliente.ultimaSincronizacaoParcelas;
                    if (!dataSincronizacao.HasValue)
                    {
                        var _sincronizacaoRepositorio = new RepositorioBase<Sincronizacao>(bancoDados);
                        var sincronizacao = _sincronizacaoRepositorio.Buscar(s => s.entidade.ToLower() == "parcela");
                        if (sincronizacao != null)
                        {
                            dataSincronizacao = sincronizacao.ultimaSincronizacao;
                        }
                        else
                        {
                            dataSincronizacao = new DateTime(1900, 1, 1);
                        }
                    }

                    var clienteHttp = new Http();
                    var host = Program.ApiMelbeTro + string.Format("Parcela/DownloadDados?codigoPessoa={0}&dataSincro={1}", cliente.pes_id.Value, dataSincronizacao.Value.ToString("yyyy-MM-dd'T'HH:mm:ss"));
                    var responseHttp = clienteHttp.Get(host, true);

                    if (responseHttp.Item1 == HttpStatusCode.OK)
                    {
                        var parcelas = JsonConvert.DeserializeObject<List<Parcela>>(responseHttp.Item2, new JsonSerializerSettings
                        {
                            DateParseHandling = DateParseHandling.None,
                            DateTimeZoneHandling = DateTimeZoneHandling.Local
                        });
                        bancoDados.IncluirRegistros(parcelas.AsEnumerable());
                        // Downloaded installments are linked to local accounts by cpr_id, so the
                        // accounts must already be stored; this is why ListarParcelas refreshes
                        // accounts first. Installments whose cpr_id has no local account keep a
                        // null key.
                        bancoDados.ExecutaComando("UPDATE Parcela SET ContaPagarReceberId = (SELECT ContaPagarReceber.Id FROM ContaPagarReceber WHERE ContaPagarReceber.cpr_id = Parcela.cpr_id) WHERE ContaPagarReceberId IS NULL");
                        // The stamp is written as the default string form of DateTime.Now, and
                        // only after a successful download, so a failed request keeps the previous
                        // start point.
                        bancoDados.ExecutaComando(string.Format("UPDATE Cliente SET ultimaSincronizacaoParcelas = '{0}' WHERE Id = {1}", DateTime.Now, cliente.Id));
                        // Installments of this customer's accounts that have neither a remote
                        // cpr_id nor a NotaFiscalId are deleted before the accounts themselves,
                        // because the subquery needs those account rows to still exist.
                        bancoDados.ExecutaComando(string.Format("DELETE FROM Parcela where ContaPagarReceberId = (select Id from ContaPagarReceber where ClienteId =  {0} and cpr_id is null and NotaFiscalId is null)", cliente.Id));
                        bancoDados.ExecutaComando(string.Format("DELETE FROM ContaPagarReceber where ClienteId =  {0} and cpr_id is null and NotaFiscalId is null", cliente.Id));
                    }

                    bancoDados.Commit();
                    }
                    catch (Exception)
                    {
                        bancoDados.Rollback();
                        throw;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                RegistrarLogErro.RegistrarErro(ex);
                return false;
            }
        }

        /// <summary>
        /// filtro is the local Cliente Id as text, and an empty value returns an empty serialized
        /// DTO instead of a list. Reversed rows and statuses 2 and 3 are left out, and rows are
        /// ordered by due date, earliest first.
        /// </summary>
        public string ListarParcelas(string filtro)
        {
            if (string.IsNullOrEmpty(filtro))
            {
                return JsonConvert.SerializeObject(new ParcelaPdvDTO());
            }
            filtro = filtro.Replace("'", "");

            if (Internet.Conectado() && Program.connectionApi)
            {
                var _clientePdvRepositorio = new RepositorioBase<Cliente>(new BancoDados());
                // When online, a filter that is not a number makes Convert.ToInt32 throw. Offline,
                // the TryParse below turns it into 0.
                var _clienteEdit = _clientePdvRepositorio.BuscarPorId(Convert.ToInt32(filtro));
                if (_clienteEdit != null && _clienteEdit.pes_id != null)
                {
                    // The two refreshes run in this order because the installment refresh links
                    // rows to accounts by cpr_id. Their results are ignored, so a failed download
                    // still lists the local data.
                    AtualizaDadosContasPagarReceberPessoa(_clienteEdit);
                    AtualizaDadosParcelasPessoa(_clienteEdit);
                }
            }
            

            var _repositorio = new RepositorioBase<ParcelaPdvDTO>(new BancoDados());

            int clienteId;
            int.TryParse(filtro, out clienteId);
            
            // The paid amount comes from the stored prc_valorquitadoparcial, not from summing cash
            // movements. LocaisEmpresa is joined only for locations that belong to no register, so
            // loc_descricao is null for any register's own location.
            string sql = @" select Parcela.ContaPagarReceberId, Parcela.Id as parcelaId,parcela.cpr_id,ContaPagarReceber.pes_id, ContaPagarReceber.notaFiscalId as notaFiscalId,
                                    ContaPagarReceber.ntf_id, ContaPagarReceber.cpr_numerodocumento ,ContaPagarReceber.cpr_numeroparcelas, ContaPagarReceber.pes_id, ContaPagarReceber.pes_nome,
                                    parcela.prc_id,parcela.prc_numeroparcela,parcela.prc_valor,
                                    parcela.prc_datavencimento,parcela.prc_codigobarras, parcela.prc_status,ContaPagarReceber.cpr_datainclusao,
                                    parcela.prc_valorquitadoparcial as valorQuitado,
                                    ContaPagarReceber.loc_id, LocaisEmpresa.loc_descricao
                                    from parcela                       
                                    inner join ContaPagarReceber on (ContaPagarReceber.Id = Parcela.ContaPagarReceberId or Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                    left join LocaisEmpresa on (ContaPagarReceber.loc_id = LocaisEmpresa.loc_id and LocaisEmpresa.loc_id not in (select loc_id from Pdv))
                                    where Parcela.prc_estornado = 0 and ContaPagarReceber.cpr_estornado =0 and
                                        Parcela.prc_status <> " + 2 + " and Parcela.prc_status <> "+3+" and ContaPagarReceber.ClienteId = "+clienteId+" order by parcela.prc_datavencimento asc";

            return JsonConvert.SerializeObject(_repositorio.ComandoSql(sql));
        }

        /// <summary>
        /// Matches customers by name containing the filter, by CNPJ starting with the text from
        /// RetornaLetrasNumeros, and by CPF prefix or exact cli_codigo using the text from
        /// RetornaNumeros. Each extra condition is added only when its derived text is not empty.
        /// The address and phone joins can give several rows per customer; the group by collapses
        /// them to one, with SQLite taking the address and phone values from one of the grouped
        /// rows.
        /// </summary>
        public string ListarClientesParcelas(string filtro)
        {
            if (string.IsNullOrEmpty(filtro))
            {
                return JsonConvert.SerializeObject(new ListaClienteDTO());
            }
            filtro = filtro.Replace("'", "");
            var _repositorio = new RepositorioBase<ListaClienteDTO>(new BancoDados());

            string sql = @" select Cliente.Id, Cliente.pes_nome, Cliente.pef_cpf, Cliente.pej_cnpj, 
                            ClienteEndereco.pee_cep, ClienteEndereco.pee_endereco, ClienteEndereco.pee_numero, 
                            ClienteEndereco.pee_complemento, ClienteEndereco.pee_bairro, ClienteEndereco.pee_cidade, ClienteEndereco.pee_uf,
                            ClienteTelefone.psc_numero
                            from Cliente    
                            left join ClienteEndereco on (Cliente.Id = ClienteEndereco.ClienteId)
                            left join ClienteTelefone on (Cliente.Id = ClienteTelefone.ClienteId)";
            if (!string.IsNullOrEmpty(filtro))
            {
                sql += "where Cliente.pes_nome LIKE '%" + TextoHelper.SafeSqlLiteral(filtro) + "%'";

                string cnpj = TextoHelper.RetornaLetrasNumeros(filtro);
                if (!string.IsNullOrEmpty(cnpj))
                {
                    sql += " OR Cliente.pej_cnpj LIKE '" + cnpj + "%'";
                }
                string cpfCodCliente = TextoHelper.RetornaNumeros(filtro);
                if (!string.IsNullOrEmpty(cpfCodCliente))
                { 
                    // cli_codigo is compared as an unquoted number, so a filter of 42 finds the
                    // customer coded 42 as well as CPFs starting with 42.
                    sql += " OR Cliente.pef_cpf LIKE '" + cpfCodCliente + "%' OR Cliente.cli_codigo = " + cpfCodCliente;
                }
                
            }
            sql += " group by Cliente.Id, Cliente.pes_nome ";

            return JsonConvert.SerializeObject(_repositorio.ComandoSql(sql));
        }

        /// <summary>
        /// When online, it fetches the installments with this barcode from the API. It returns true
        /// on an OK response, and false on any other status or on any exception, which is
        /// swallowed. Offline it returns false in every case, so BuscarParcelaPorCodigoBarras does
        /// not rerun its query.
        /// </summary>
        public bool EncontrouParcelaMelbeTro(string codigoBarras, ParcelaPdvDTO parcelaPDV)
        {
            if (Internet.Conectado() && Program.connectionApi)
            {
                Http _http = new Http();
                string host = Program.ApiMelbeTro + "parcela/BuscarParcelaPorCodigoBarras?codigoBarras=" + codigoBarras;
                Tuple<HttpStatusCode, string> requerimento = _http.Get(host, true);

                try
                {
                    if (requerimento.Item1 == HttpStatusCode.OK)
                    {
                        ContaPagarReceberAppService _cliFinanceiro = new ContaPagarReceberAppService();

                        foreach (var parcela in JsonConvert.DeserializeObject<List<ParcelaPdvDTO>>(requerimento.Item2))
                        {
                            // With no local row, each remote installment becomes a one-item list
                            // in the shape IncluirParcela reads; its forecast date is taken from
                            // the account's inclusion date.
                            if (parcelaPDV == null)
                            {
                                List<dynamic> pars = new List<dynamic>();

                                dynamic parc = new System.Dynamic.ExpandoObject();
                                parc.prc_dataprevisao = parcela.cpr_datainclusao;
                                parc.prc_dataprorrogacao = null;
                                parc.prc_datavencimento = parcela.prc_datavencimento;
                                parc.prc_numeroparcela = parcela.prc_numeroparcela;
                                parc.prc_valor = parcela.prc_valor;
                                parc.dataPagamento = "";
                                parc.prc_id = parcela.prc_id;
                                parc.cpr_id = parcela.cpr_id;
                                parc.prc_codigobarras = parcela.prc_codigobarras;
                                parc.prc_valorquitadoparcial = parcela.valorQuitado;
                                pars.Add(parc);

                                ContaPagarReceber cpr = _cliFinanceiro.RetornarContaPagarReceber(parcela.cpr_id);

                                // When no local account has this cpr_id, a new account is created
                                // for the local customer with the same pes_id and then given the
                                // remote cpr_id. If that customer is not stored locally, nothing
                                // is created.
                                if (cpr == null)
                                {
                                    RepositorioBase<Cliente> _repoCliente = new RepositorioBase<Cliente>(new BancoDados());
                                    Cliente _cli = _repoCliente.Buscar(c => c.pes_id == parcela.pes_id);
                                    if (_cli != null)
                                    {
                                        cpr = _cliFinanceiro.Incluir(_cli.Id.Value, Convert.ToInt64(parcela.cpr_numerodocumento), null, JsonConvert.SerializeObject(pars), parcela.ntf_id, null, parcela.loc_id);
                                        _cliFinanceiro.AtualizaCodigoContaPagarReceber(cpr.Id.Value, parcela.cpr_id);
                                    }
                                }
                                else
                                {
                                    // An existing account gets the installment through
                                    // IncluirParcela, so that method's rule applies: installment 1
                                    // due today is marked settled and receives a cash movement.
                                    IncluirParcela(cpr, JsonConvert.SerializeObject(pars), null, true);
                                }
                            }
                            else
                            {
                                RepositorioBase<Parcela> _repositorio = new RepositorioBase<Parcela>(new BancoDados());
                                
                                // The local row matches on cpr_id and either the same prc_id or,
                                // for a row not yet linked, the same barcode. Ids, status, value
                                // and paid amount are then copied from the API.
                                var parcEdit = _repositorio.Buscar(p => p.cpr_id == parcela.cpr_id && (p.prc_id == parcela.prc_id || (p.prc_id == null && p.prc_codigobarras == parcela.prc_codigobarras)));
                                
                                if (parcEdit != null)
                                {
                                    _cliFinanceiro.AtualizaCodigoContaPagarReceber(parcela.ContaPagarReceberId, parcela.cpr_id);
                                    parcEdit.prc_id = parcela.prc_id;
                                    parcEdit.cpr_id = parcela.cpr_id;
                                    parcEdit.prc_status = parcela.prc_status;
                                    parcEdit.prc_valor = parcela.prc_valor;
                                    parcEdit.prc_valorquitadoparcial = parcela.valorQuitado;

                                    _repositorio.Editar(parcEdit);
                                }
                            }
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (parcelaPDV == null)
                {
                    return false;
                }

                // The paid amount is recomputed as the sum of local cash movements linked by local
                // installment Id or remote prc_id, with no condition on mvx_estornado, and saved
                // on the installment.
                var parcela = new RepositorioBase<Parcela>(new BancoDados());
                var _par = parcela.BuscarPorId(parcelaPDV.Id);
                var _recebimentoParcialRepositorio = new RepositorioBase<ValorRecebidoParcialParcelaDTO>(new BancoDados());

                var consulta = $@"select coalesce(sum(MovimentoCaixa.mvx_valormovimento),0) as prc_valorquitadoparcial
                                    from MovimentoCaixa
                                    where movimentocaixa.parcelaId = {parcelaPDV.Id.ToString()} or movimentocaixa.prc_id = {parcelaPDV.prc_id.ToString()}";
                _par.prc_valorquitadoparcial = _recebimentoParcialRepositorio.ComandoSql(consulta).First().prc_valorquitadoparcial;

                parcela.Editar(_par);

                return false;
            }
        }

        /// <summary>
        /// Starts a TEF transaction for valorPagamento and returns a credit-card payment detail; a
        /// rejected transaction is left unconfirmed and an empty detail is returned instead. The
        /// card's CNPJ comes from the card-brand record for the register's location when that
        /// record has one, otherwise from the fixed default.
        /// </summary>
        public Domain.Entities.NFe.Informacoes.Pagamento.detPag RecebimentoParcelaTef(string valorPagamento)
        {
            Data.Local.Entidades.Pdv pdv = _repositorioPdv.ListarTodos().First();
            var _repoBandeijaCnpj = new RepositorioBase<BandeiraCartaoEmpresa>(new BancoDados());
            var bandCnpj = _repoBandeijaCnpj.Buscar(bce => bce.loc_id == pdv.loc_id);
            string cnpj = "05294548000105";

            if (bandCnpj != null && !string.IsNullOrEmpty(bandCnpj.bce_cnpjcredenciadora))
            {
                cnpj = bandCnpj.bce_cnpjcredenciadora;
            }

            // The '.' is swapped for ',' before Convert.ToDecimal reads the text with the current
            // culture, so "10.50" gives 10.50 under a comma-decimal culture.
            var pagamento = new Domain.Entities.NFe.Informacoes.Pagamento.detPag
            {
                tPag = Domain.Enuns.FormaPagamento.CartaoCredito,
                vPag = Convert.ToDecimal(valorPagamento.Replace('.', ','))
            };

            var tef = new TefAppService();
            var retTef = tef.IniciarTef(Convert.ToDecimal(valorPagamento.Replace('.', ',')));
            if (retTef.RetornoCRT == true)
            {
                // The brand is derived from the network name returned by TEF, and the
                // authorization code comes from the same result.
                var card = new Domain.Entities.NFe.Informacoes.Pagamento.card
                {
                    cAut = retTef.CodigoAutorizacaoTransacao,
                    tpIntegra = TipoIntegracaoPagamento.TipIntegradoAutomacao,
                    tBand = BandeiraCartaoAppService.RetornaBandeira(retTef.Rede),
                    CNPJ = cnpj
                };
                pagamento.card = card;
            }
            else
            {
                tef.NaoConfirmaTransacao(retTef.Rede,retTef.NSU,retTef.Finalizacao);
                pagamento = new Domain.Entities.NFe.Informacoes.Pagamento.detPag();
            }
            // On both paths, the calling thread waits two seconds before the TEF popup is closed.
            Thread.Sleep(2000);
            tef.FecharPopupTef();

            return pagamento;
        }
    }
}
