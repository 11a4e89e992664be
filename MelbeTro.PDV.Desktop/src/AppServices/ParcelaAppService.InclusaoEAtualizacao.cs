/*
 * Saves a receivable account's installments in the local store. For the first installment due
 * today it also settles the installment at once: it records card receipts with their link rows,
 * queues those receipts for the API sync and creates a cash movement. It also looks up one
 * installment by barcode, refreshing it through EncontrouParcelaMelbeTro first, and downloads a
 * customer's accounts inside one transaction. It fills in missing foreign keys by re-selecting
 * rows through a join and writing them back with UpdateAll. Installments are written through
 * _repositorioParcela, and the key repairs read through their own repositories.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using Convert = System.Convert;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        /// <summary>
        /// dadosParcela must be a JSON array string, which JavaScriptSerializer turns into
        /// ParcelasDTO items. contaPagarReceber.Id must be set, because its Value becomes each
        /// installment's ContaPagarReceberId. The register, company parameters and fiscal series
        /// are loaded once and shared by every installment in the call. parametrosEmpresa is only
        /// read when an installment is settled below.
        /// </summary>
        public void IncluirParcela(ContaPagarReceber contaPagarReceber, dynamic dadosParcela, int? idNotaFiscal = null, bool sincronizarRecebimentoCartaoParcela = true)
        {
            var pdvAppService = new PdvAppService();
            var pdv = pdvAppService.RetornaDadosPdv();
            var repositorioParametroEmpresa = new RepositorioBase<ParametrosEmpresa>(new BancoDados());
            var parametrosEmpresa = repositorioParametroEmpresa.Buscar(p => p.emp_id == pdv.emp_id);
            var repositorioSerieFiscal = new RepositorioBase<SerieFiscal>(new BancoDados());
            var serieFiscal = repositorioSerieFiscal.BuscarPorId(pdv.ser_id);

            // prc_id is copied only when cpr_id is present. A missing barcode is built from
            // zero-padded parts: location (8), fiscal model (2), series number (3), document
            // number (9) and installment number (3). For example, location 5, model 65, series 1,
            // document 123 and installment 2 give 0000000565001000000123002. PadLeft never
            // shortens, so a longer part makes a longer code.
            foreach (ParcelasDTO parcela in new JavaScriptSerializer().Deserialize<List<ParcelasDTO>>(dadosParcela))
            {
                //Para caso de SAT será enviado os dados das parcelas para gerar vinculo dessas parcelas com a contaPagarReceber
                var parcel = new Parcela()
                {
                    bol_id = null,
                    cpr_id = parcela.cpr_id == null ? null : parcela.cpr_id,
                    prc_id = parcela.cpr_id == null ? null : parcela.prc_id,
                    ContaPagarReceberId = contaPagarReceber.Id.Value,
                    prc_dataprevisao = DataHelpers.RetornaDataComHora(Convert.ToDateTime(parcela.prc_dataprevisao)),
                    prc_dataprorrogacao = DataHelpers.RetornaDataComHora(Convert.ToDateTime(parcela.prc_dataprorrogacao)),
                    prc_datavencimento = DataHelpers.RetornaDataComHora(Convert.ToDateTime(parcela.prc_datavencimento)),
                    prc_numeroparcela = Convert.ToInt32(parcela.prc_numeroparcela),
                    prc_valor = Convert.ToDecimal(parcela.prc_valor),
                    prc_codigobarras = string.IsNullOrEmpty(parcela.prc_codigobarras) ?
                                      pdv.loc_id.ToString().PadLeft(8, '0') +
                                      serieFiscal.mdf_id.ToString().PadLeft(2, '0') +
                                      serieFiscal.ser_numero.ToString().PadLeft(3, '0') +
                                      contaPagarReceber.cpr_numerodocumento.ToString().PadLeft(9, '0') +
                                      parcela.prc_numeroparcela.ToString().PadLeft(3, '0') : parcela.prc_codigobarras,
                    fpg_id = parcela.formaPagamento == null ? (long?)null : parcela.formaPagamento.fpg_id,
                    cpg_id = parcela.condicaoPagamento == null ? (long?)null : parcela.condicaoPagamento.cpg_id
                };

                // The row is inserted first so that parcel.Id exists, because the card link rows
                // and the cash movement below reference it.
                _repositorioParcela.Incluir(parcel);

                #region recebimento cartao

                // Only installment 1 whose due date is today is treated as paid at the moment of
                // sale; the date is compared without time and comes from the raw DTO value. Every
                // other installment is stored open.
                if (parcel.prc_numeroparcela == 1 && Convert.ToDateTime(parcela.prc_datavencimento).Date == DateTime.Today)
                {
                    parcel.prc_status = (int)FluxoCaixaStatusEnum.Quitado;
                    // The settled status is saved by editing the row that was just inserted.
                    _repositorioParcela.Editar(parcel);

                    //recebimentoCartao para nota fiscal consumidor
                    if (parcela.formaPagamento != null && (parcela.formaPagamento.fpg_tipopagamento == (int)FormaPagamentoEnum.CartaoDebito ||
                                           parcela.formaPagamento.fpg_tipopagamento == (int)FormaPagamentoEnum.CartaoCredito) && parcela.recebimentoCartao != null)
                    {
                        // Card receipts are created only for debit or credit forms that carry
                        // receipt data. parcel.fpg_id.Value throws if the form's fpg_id was null.
                        var recebimentoCartaoAppService = new RecebimentoCartaoAppService();
                        List<RecebimentoCartao> recebimentoCartao = recebimentoCartaoAppService.Incluir(parcela.recebimentoCartao, parcel.fpg_id.Value, parcel.cpg_id, idNotaFiscal);
                        var repositorioRecebimentoCartaoParcela = new RepositorioBase<RecebimentoCartaoParcela>(new BancoDados());

                        foreach (var recebimentoCartaoFor in recebimentoCartao)
                        {
                            // One link row per receipt ties the local receipt Id and its rcc_id to
                            // the local installment Id and its prc_id, with the receipt's full
                            // value.
                            repositorioRecebimentoCartaoParcela.Incluir(new RecebimentoCartaoParcela(recebimentoCartaoFor.Id, parcel.Id, recebimentoCartaoFor.rcc_valor, recebimentoCartaoFor.rcc_id, parcel.prc_id));
                        }

                        List<RecebimentoCartaoDTO> listRecebimentoCartaoDTO = new List<RecebimentoCartaoDTO>();

                        foreach (var recebimento in recebimentoCartao)
                        {
                            RecebimentoCartaoDTO recebimentoCartaoDTO = new RecebimentoCartaoDTO(recebimento);

                            // The links are read back from the database rather than taken from the
                            // loop above, so the DTO carries the Ids the store assigned.
                            foreach (RecebimentoCartaoParcela recebimentoCartaoParcela in repositorioRecebimentoCartaoParcela.Consultar(rcp => rcp.recebimentoCartaoId == recebimento.Id).ToList())
                            {
                                RecebimentoCartaoParcelaDTO recebimentoCartaoParcelaDTO = new RecebimentoCartaoParcelaDTO(
                                    recebimentoCartaoParcela.recebimentoCartaoId == null ? (long?)null : (long)recebimentoCartaoParcela.recebimentoCartaoId,
                                    recebimentoCartaoParcela.Id == null ? (long?)null : (long)recebimentoCartaoParcela.Id,
                                    recebimentoCartaoParcela.prc_id);

                                recebimentoCartaoDTO.recebimentoCartaoParcela.Add(recebimentoCartaoParcelaDTO);
                            }

                            listRecebimentoCartaoDTO.Add(recebimentoCartaoDTO);
                        }

                        // Nothing is queued when no receipt was created or when the caller passes
                        // sincronizarRecebimentoCartaoParcela as false.
                        if (listRecebimentoCartaoDTO.Count > 0 && sincronizarRecebimentoCartaoParcela)
                        {
                            var sincronizacaoDadosAppService = new SincronizaDadosAppService();

                            var objeto = JsonConvert.SerializeObject(listRecebimentoCartaoDTO);

                            var sincrodadosPendentes = new SincronizacaoDadosPendentes("ContasPagarReceber/GerarRecebimentoCartaoParcela", "POST", objeto);
                            // The entry is stored before sending, so a failed Enviar leaves it
                            // pending for a later sync.
                            sincronizacaoDadosAppService.Incluir(sincrodadosPendentes);
                            sincronizacaoDadosAppService.Enviar(sincrodadosPendentes.Id);
                        }
                    }

                    //fim recebimentoCartao para nota fiscal consumidor

                    //Gerar movimentoCaixa a vista
                    MovimentoCaixa movimentoCaixa = new MovimentoCaixa();
                    var movimentoCaixaAppService = new MovimentoCaixaAppService();
                    // The cash movement covers the full installment value under the company's
                    // installment-receipt category. It is created whether or not card receipts
                    // were made, and parametrosEmpresa must not be null here.
                    movimentoCaixaAppService.Incluir(parcel.prc_valor, parcel.fpg_id, parcel.cpg_id, contaPagarReceber.ntf_id, parcel.prc_id, contaPagarReceber.NotaFiscalId, parcel.Id, null, null, null, parametrosEmpresa.par_ctgrecebimentoparcela, null, null);
                }

                #endregion
            }
        }

        /// <summary>
        /// Single quotes are removed because the code is placed inside a quoted SQL literal.
        /// valorQuitado sums every non-reversed cash movement tied to the installment by remote
        /// prc_id or local Id. The account join accepts either the local Id or the remote cpr_id,
        /// so both locally created and downloaded rows match. With no match, the result serializes
        /// as null.
        /// </summary>
        public string BuscarParcelaPorCodigoBarras(string codigoBarras)
        {
            var repositorio = new RepositorioBase<ParcelaPdvDTO>(new BancoDados());
            codigoBarras = codigoBarras.Replace("'", "");
            string sql = @"select Parcela.ContaPagarReceberId, Parcela.Id as parcelaId,parcela.cpr_id, ContaPagarReceber.pes_id,ContaPagarReceber.notaFiscalId, ContaPagarReceber.cpr_numerodocumento ,
                                    ContaPagarReceber.cpr_numeroparcelas, ContaPagarReceber.pes_id, ContaPagarReceber.pes_nome, parcela.prc_id,parcela.prc_numeroparcela,parcela.prc_valor, Cliente.cli_id,Cliente.pef_cpf,Cliente.pej_cnpj,Cliente.Id as ClienteId,
                                    parcela.prc_datavencimento,parcela.prc_codigobarras, Parcela.prc_estornado, parcela.prc_status,ContaPagarReceber.cpr_datainclusao,
                                    (select coalesce(sum(MovimentoCaixa.mvx_valormovimento),0)
                                    from MovimentoCaixa
                                    where (MovimentoCaixa.prc_id = Parcela.prc_id or movimentocaixa.parcelaId = parcela.Id) and movimentocaixa.mvx_estornado = 0) as valorQuitado 
                                    from parcela                       
                                    inner join ContaPagarReceber on (ContaPagarReceber.Id = Parcela.ContaPagarReceberId or Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                    inner join Cliente on(Cliente.pes_id = ContaPagarReceber.pes_id)
                                    where Parcela.prc_codigobarras = '" + codigoBarras + "'";
            var objParcela = repositorio.ComandoSql(sql).FirstOrDefault();

            // EncontrouParcelaMelbeTro may insert or update local rows from the API, and only when
            // it reports success is the query run again so the returned row reflects them. A null
            // objParcela is passed through and, when online, leads to the installment being
            // created locally.
            if (EncontrouParcelaMelbeTro(codigoBarras, objParcela))
                objParcela = repositorio.ComandoSql(sql).FirstOrDefault();

            return JsonConvert.SerializeObject(objParcela);
        }

        /// <summary>
        /// Downloads the customer's accounts changed since the last installment sync. It returns
        /// false only when an exception occurs, after logging it; offline or with no API connection
        /// it does nothing and returns true. It never updates the sync stamp, so it must run before
        /// AtualizaDadosParcelasPessoa, which writes it.
        /// </summary>
        private bool AtualizaDadosContasPagarReceberPessoa(Cliente cliente)
        {
            try
            {
                if (Internet.Conectado() && Program.connectionApi)
                {
                    var bancoDados = new BancoDados();
                    bancoDados.BeginTransaction();
                    try
                    {
                    DateTime? ultimaSincroParcelas = cliente.ultimaSincronizacaoParcelas;

                    // The start point falls back from the customer's own stamp to the shared
                    // parcela sync record, and then to a fixed early date, which fetches
                    // everything.
                    if (ultimaSincroParcelas == null)
                    {
                        var repositorioSincroParcela = new RepositorioBase<Sincronizacao>(bancoDados);
                        var sincro = repositorioSincroParcela.Buscar(s => s.entidade.ToLower() == "parcela".ToLower());
                        if (sincro != null)
                            ultimaSincroParcelas = sincro.ultimaSincronizacao;
                        else
                            ultimaSincroParcelas = new DateTime(1900, 01, 01);
                    }

                    var http = new Http();
                    // pes_id.Value throws if the customer has no remote person id. The date is
                    // sent in ISO form without an offset.
                    var uri = Program.ApiMelbeTro + string.Format("ContasPagarReceber/DownloadDados?codigoPessoa={0}&dataSincro={1}", cliente.pes_id.Value, ultimaSincroParcelas.Value.ToString("yyyy-MM-dd'T'HH:mm:ss"));
                    var requisicao = http.Get(uri);

                    if (requisicao.Item1 == HttpStatusCode.OK)
                    {
                        // Date strings are not parsed while the JSON is read. They are converted
                        // when assigned to the entity's date properties, with zone handling set to
                        // Local.
                        var contasPagarReceber = JsonConvert.DeserializeObject<List<ContaPagarReceber>>(requisicao.Item2,
                               new JsonSerializerSettings
                               {
                                   DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Local,
                                   DateParseHandling = Newtonsoft.Json.DateParseHandling.None
                               });

                        // Inserted rows may lack ClienteId, so the update fills it from the
                        // Cliente with the same pes_id; rows with no such customer stay null.
                        bancoDados.IncluirRegistros(contasPagarReceber.AsEnumerable());
                        //Inserir o ClienteId nas tuplas que não foram inseridas corretamente ao popular as tuplas na tabela ContaPagarReceber
                        bancoDados.ExecutaComando("UPDATE ContaPagarReceber SET ClienteId = (SELECT Cliente.Id FROM Cliente WHERE Cliente.pes_id = ContaPagarReceber.pes_id) WHERE ClienteId IS NULL");
                    }
                    // Commit is reached only when no exception occurred; a non-OK response commits
                    // an empty transaction.
                    bancoDados.Commit();
                    }
                    catch (Exception)
                    {
                        // The rollback undoes the inserts and the ClienteId update together. The
                        // rethrow lets the outer block log the error and return false.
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
        /// Repairs installments whose ContaPagarReceberId is null or 0. The query returns each such
        /// row with ContaPagarReceber.Id, found through cpr_id, aliased into that column, and
        /// UpdateAll writes the rows back by primary key. With the LEFT JOIN, a row whose cpr_id
        /// matches no account is written back with a null key.
        /// </summary>
        public void AtualizarContaPagarId()
        {
            var repositorioParcela = new RepositorioBase<Parcela>(new BancoDados());
            // Writes go through a separate sqlite-net connection opened with storeDateTimeAsTicks
            // false, inside its own transaction, while the select runs through the repository.
            using (var transacao = new SQLiteConnection(new BancoDados().arquivoBancoDados, false))
            {
                transacao.BeginTransaction();
                string sql = @"SELECT Parcela.prc_id, Parcela.cpr_id, Parcela.bol_id, Parcela.prc_numeroparcela, Parcela.prc_valor,Parcela.prc_datavencimento,Parcela.prc_dataprevisao,Parcela.prc_dataprorrogacao,Parcela.prc_codigobarras,
                               Parcela.prc_status,Parcela.prc_valorquitadoparcial,ContaPagarReceber.Id as ContaPagarReceberId,Parcela.prc_estornado,Parcela.fpg_id,Parcela.cpg_id,Parcela.Id
                                    FROM Parcela
                                    LEFT JOIN ContaPagarReceber ON (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                               where (Parcela.ContaPagarReceberId is null or Parcela.ContaPagarReceberId = 0)";
                var parcela = repositorioParcela.ComandoSql(sql);

                transacao.UpdateAll(parcela);
                transacao.Commit();
                transacao.Close();
            }
        }

        /// <summary>
        /// Applies the same repair to accounts. Rows with no ClienteId are re-selected with
        /// Cliente.Id, matched on pes_id and aliased as ClienteId, then written back with
        /// UpdateAll. Accounts whose pes_id matches no customer keep a null ClienteId.
        /// </summary>
        public void AtualizarClienteId()
        {
            var repositorioContaPagarReceber = new RepositorioBase<ContaPagarReceber>(new BancoDados());
            using (var transacao = new SQLiteConnection(new BancoDados().arquivoBancoDados, false))
            {
                transacao.BeginTransaction();
                string sql = @"SELECT ContaPagarReceber.cpr_id,ContaPagarReceber.loc_id,ContaPagarReceber.ctg_id,ContaPagarReceber.ctc_id,ContaPagarReceber.ntf_id,ContaPagarReceber.pes_id,ContaPagarReceber.cpr_numerodocumento,
                               ContaPagarReceber.cpr_numeroparcelas,ContaPagarReceber.cpr_pagarreceber,ContaPagarReceber.cpr_observacao,ContaPagarReceber.cpr_periodicidade,ContaPagarReceber.cpr_intervalodias,
                               ContaPagarReceber.cpr_dataprimeiropagamento,ContaPagarReceber.cpr_descricao,ContaPagarReceber.cpr_datainclusao,ContaPagarReceber.cpr_estornado,ContaPagarReceber.cpr_contaestornadarelacionada,ContaPagarReceber.nfp_id,
                               ContaPagarReceber.cpr_valorpagarreceber,Cliente.Id as ClienteId, ContaPagarReceber.pes_nome,ContaPagarReceber.NotaFiscalId,ContaPagarReceber.PessoaAutorizadaId,ContaPagarReceber.Id
                                    FROM ContaPagarReceber                               
							        LEFT JOIN Cliente ON (ContaPagarReceber.pes_id = Cliente.pes_id)
                                WHERE ClienteId IS NULL";
                var contaPagar = repositorioContaPagarReceber.ComandoSql(sql);

                transacao.UpdateAll(contaPagar);
                transacao.Commit();
                transacao.Close();
            }
        }
    }
}
