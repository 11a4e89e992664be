/*
 * Records payment of one or more installments from a dynamic payload. It reads the client, payment
 * method, condition, cheques, integrated payment and card data, then creates one receipt. It walks
 * the paid installments oldest-first, splitting each amount into principal, interest, fine and
 * discount. Depending on the payment type it posts cash movements or per-card rows, and it updates
 * each installment's status and partially settled amount. After the commit it emits a fiscal
 * document, sends cheques and receipt data to the API, and optionally prints vouchers.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using Newtonsoft.Json;
using System.Linq;
using MelbeTro.PDV.Desktop.Enums;

using MelbeTro.Helpers;

using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;


namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        /// <summary>
        /// dadosPagamento is read as an IDictionary&lt;string, object&gt;. The keys formaPagamento,
        /// condicaoPagamento, cliente, imprimirComprovantes, parcelas and valorPago are read
        /// directly; cheques, integrapgto and recebimentoCartao are checked for first. Returns true
        /// only when every step, including the post-commit sends and printing, finishes without an
        /// exception.
        /// </summary>
        public bool ConfirmarRecebimentoParcela(dynamic dadosPagamento)
        {
            // The receipt, cash movements and installment balances are written in one transaction:
            // the repositories created below on this thread share it.
            var bancoDados = new MelbeTro.Data.Local.BancoDados();
            bancoDados.BeginTransaction();
            try
            {
                MovimentoCaixaAppService movimentoCaixaAppService = new MovimentoCaixaAppService();
                ReciboAppService reciboAppService = new ReciboAppService();
                MovimentoCaixa movimentoCaixa = new MovimentoCaixa();
                var repParametrosEmpresa = new RepositorioBase<MelbeTro.Data.Local.Entidades.ParametrosEmpresa>(new MelbeTro.Data.Local.BancoDados());
                var repCliente = new RepositorioBase<Cliente>(new MelbeTro.Data.Local.BancoDados());
                var repFormaPagamento = new RepositorioBase<FormaPagamento>(new MelbeTro.Data.Local.BancoDados());
                var repRecebimentoCartao = new RepositorioBase<RecebimentoCartaoParcela>(new MelbeTro.Data.Local.BancoDados());
                var repParcela = new RepositorioBase<MelbeTro.Data.Local.Entidades.Parcela>(new MelbeTro.Data.Local.BancoDados());

                ControleDocumentoEletronico controleDocumentoEletronico = null;
                Recibo recibo = null;
               
                var movimentoCaixaViewApi = new RecebimentoParcelasCaixaDTO();

                // First() throws when no PDV row exists; the catch then turns that into a false
                // return.
                Pdv pdv = _repositorioPdv.ListarTodos().First();
                // Buscar can return null when no parameters match the PDV's company;
                // par_ctgrecebimentoparcela is read from it in the cash and card branches.
                ParametrosEmpresa parametrosEmpresa = repParametrosEmpresa.Buscar(p => p.emp_id == pdv.emp_id);

                dynamic formaPagamento = dadosPagamento["formaPagamento"];
                dynamic condicaoPagamento = dadosPagamento["condicaoPagamento"];
                dynamic dynCliente = dadosPagamento["cliente"];
                bool imprimirComprovantes = (bool)dadosPagamento["imprimirComprovantes"];
                Cliente cliente = null;
                // The client is looked up by cli_id when that key holds a value, otherwise by the
                // local Id. If the cliente dictionary has neither key, cliente stays null.
                if (((IDictionary<string, object>)dynCliente).ContainsKey("cli_id"))
                {
                    long? CliId = dynCliente["cli_id"];
                    if(CliId != null)
                    {
                        cliente = repCliente.Buscar(c => c.cli_id == CliId);
                    } else
                    {
                        cliente = repCliente.BuscarPorId(dynCliente["Id"]);
                    }
                } else if (((IDictionary<string, object>)dynCliente).ContainsKey("Id"))
                {
                    cliente = repCliente.BuscarPorId(dynCliente["Id"]);
                }
                
                // fpg_id is required; its payment type decides which branch each installment
                // takes.
                FormaPagamento formapagamento = repFormaPagamento.BuscarPorId(formaPagamento["fpg_id"]);
                long? cpg_id = null;
                // A null condicaoPagamento leaves cpg_id null, and that null is passed on to the
                // cash movement and card inclusion.
                if(condicaoPagamento != null)
                {
                    cpg_id = condicaoPagamento["cpg_id"];
                }

                dynamic cheques = null;

                if (((IDictionary<string, object>)dadosPagamento).ContainsKey("cheques"))
                {
                    cheques = dadosPagamento["cheques"];
                }

                List< ContaPagarReceberParcelaPdvDTO> parcelas = new List<ContaPagarReceberParcelaPdvDTO>();
                // Each installment dictionary is serialized and deserialized with Json.NET so its
                // keys map onto the DTO's properties by name.
                foreach (var item in dadosPagamento["parcelas"])
                {
                    var dictionary = (Dictionary<string, Object>)item;
                    parcelas.Add(JsonConvert.DeserializeObject<ContaPagarReceberParcelaPdvDTO>(JsonConvert.SerializeObject(dictionary)));
                }

                IntegraPagto integraPagto = null;
                dynamic dynintegraPagto = new System.Dynamic.ExpandoObject();

                // The integrapgto key may be present with a null value, in which case integraPagto
                // stays null.
                if (((IDictionary<string, object>)dadosPagamento).ContainsKey("integrapgto"))
                {
                    var repIntegraPagto = new RepositorioBase<IntegraPagto>(new MelbeTro.Data.Local.BancoDados());
                    dynintegraPagto = dadosPagamento["integrapgto"];
                    if (dynintegraPagto != null)
                    {
                        integraPagto = repIntegraPagto.BuscarPorId(dynintegraPagto["id"]);
                    }
                }

                List<RecebimentoCartao> recebimentoCartao = new List<RecebimentoCartao>();

                // Card receipts are created only when the key exists and is non-null. The
                // resulting list drives the per-card split of each installment in the type 3 and 4
                // branch.
                if(((IDictionary<string, object>)dadosPagamento).ContainsKey("recebimentoCartao") && dadosPagamento["recebimentoCartao"] != null)
                {
                    var recebimentoCartaoAppService = new RecebimentoCartaoAppService();
                    // Stored outside the transaction: a new acquirer or brand is sent to the ERP at
                    // once, and its answer is written on connections of their own, which would wait on it.
                    bancoDados.Commit();
                    recebimentoCartao = recebimentoCartaoAppService.Incluir(dadosPagamento["recebimentoCartao"], formapagamento.fpg_id, cpg_id, null, integraPagto);
                    bancoDados.BeginTransaction();
                }
                
                // valorPago is the total handed over. The loop stops once valorTotalPago reaches
                // it, and it also sizes the fallback IntegraPagto.
                decimal valorPago = (decimal)dadosPagamento["valorPago"];
                decimal valorTotalPago = 0;

                var receboManutencaoParaApi = new ReciboManutencaoDTO
                {
                    pdv_id = pdv.pdv_id,
                };

                // One receipt is created before the loop; its Id links every cash movement and
                // card row written for this payment.
                recibo = reciboAppService.Incluir(receboManutencaoParaApi);

                // Only installments with a positive valorPago are used, ordered by due date, so
                // the oldest are settled first when the money runs out.
                foreach (var par in parcelas.Where(p => p.valorPago > 0).OrderBy(p => p.prc_datavencimento))
                {
                    string observacao = "Recebimento ";

                    // The check runs before processing, so the installment that crosses valorPago
                    // is still processed in full.
                    if (valorPago <= valorTotalPago)
                        break;

                    const int porcentagem = 100;
                    decimal valorJurosPercentual = 0;
                    decimal valorMultaPercentual = 0;
                    decimal valorAcrescimoPercentual = 0;
                    decimal valorDescontoPercentual = 0;

                    // valorRecebido starts as the amount paid and ends as the principal credited:
                    // prorated interest and fine are taken out and the discount is added back.
                    // Example: paid 103 with 3 interest leaves 100.
                    decimal valorRecebido = par.valorPago;

                    observacao += registraObservacao(formapagamento.fpg_tipopagamento, par.cpr_numerodocumento, par.prc_numeroparcela);

                    // The amount due: the open balance plus interest and fine, less the discount.
                    decimal valorDevido = CheckValue.CheckDecimal(par.valorOriginal, 0) - CheckValue.CheckDecimal(par.valorQuitado, 0) + CheckValue.CheckDecimal(par.valorJuros, 0) + CheckValue.CheckDecimal(par.valorMulta, 0) - CheckValue.CheckDecimal(par.valorDesconto, 0);

                    if (par.valorJuros > 0)
                    {
                        // Interest and fine are prorated by the share of the amount due actually
                        // paid: (charge / valorDevido) * valorPago, rounded to 2 places. Example:
                        // 100 due plus 3 interest, valorPago 103 gives 3/103*103 = 3.00. A
                        // zero valorDevido here throws, which the outer catch turns into a false
                        // return.
                        valorJurosPercentual = ValorHelper.Arredondar(((par.valorJuros * porcentagem) / valorDevido) / porcentagem * par.valorPago, 2).Value;
                        valorRecebido -= valorJurosPercentual;
                    }

                    if (par.valorMulta > 0)
                    {
                        // The fine uses the same proportional formula as the interest, with the
                        // same valorDevido denominator.
                        valorMultaPercentual = ValorHelper.Arredondar(((par.valorMulta * porcentagem) / valorDevido) / porcentagem * par.valorPago, 2).Value;
                        valorRecebido -= valorMultaPercentual;
                    }

                    // The discount is taken whole, not prorated. Adding it to valorRecebido
                    // credits the installment with the discount as if it were paid.
                    if (par.valorDesconto > 0)
                    {
                        valorDescontoPercentual = (decimal)par.valorDesconto;
                        valorRecebido += valorDescontoPercentual;
                    }

                    // Saldo is the original value, less what was already settled, less the
                    // principal now credited. Example: original 100, settled 0, credited 60 gives
                    // 40 and status 1; credited 100 gives 0 and status 2.
                    var valorSaldo = CheckValue.CheckDecimal(par.valorOriginal, 0) - CheckValue.CheckDecimal(par.valorQuitado, 0) - valorRecebido;

                    if (valorSaldo > 0)
                        par.prc_status = 1;

                    if (valorSaldo <= 0)
                        par.prc_status = 2;

                    // The interest and fine are added back and the discount is removed, so each
                    // pass adds exactly par.valorPago. For example, 100 + 3 + 0 + 0 - 0 = 103 for
                    // a payment of 103. valorAcrescimoPercentual stays 0 here.
                    valorTotalPago += valorRecebido + valorJurosPercentual + valorMultaPercentual + valorAcrescimoPercentual - valorDescontoPercentual;

                    // For these payment types, a cash movement is posted per installment and API
                    // data is accumulated into movimentoCaixaViewApi. movimentoCaixa keeps only
                    // the last installment's movement, which is what EnviarCheques receives.
                    if (formapagamento.fpg_tipopagamento == 1 || formapagamento.fpg_tipopagamento == 20
                    || formapagamento.fpg_tipopagamento == 17 || formapagamento.fpg_tipopagamento == 18
                    || formapagamento.fpg_tipopagamento == 16 || formapagamento.fpg_tipopagamento == 2)
                    {
                        movimentoCaixa = movimentoCaixaAppService.Incluir(valorRecebido, formaPagamento["fpg_id"], cpg_id, par.ntf_id, par.prc_id, par.notaFiscalId, par.parcelaId, valorDescontoPercentual,
                        valorJurosPercentual, valorMultaPercentual, parametrosEmpresa.par_ctgrecebimentoparcela, observacao, recibo.Id);

                        movimentoCaixaViewApi = MontarDadosRecebimentoViaCaixaParaApi(movimentoCaixa, par, pdv,
                        formapagamento, movimentoCaixaViewApi);
                    }

                    else if (formapagamento.fpg_tipopagamento == 3 || formapagamento.fpg_tipopagamento == 4)
                    {

                        // Types 3 and 4 build a Crediario cash movement against the open cash
                        // control in memory. Their amounts are written as RecebimentoCartaoParcela
                        // rows split across the card receipts.
                        var controleCaixaAppService = new ControleCaixaAppService();

                        movimentoCaixa = new MovimentoCaixa(Program.DadosLogin.codigo, controleCaixaAppService.ListaControleCaixaAberto(),
                            MelbeTro.Data.Local.Enum.TipoMovimentoCaixa.Crediario, MelbeTro.Data.Local.Enum.OperacaoMovimentoCaixa.Lancto, valorRecebido, par.ntf_id, par.prc_id, DateTime.Now.ToLocalTime(),
                            par.parcelaId, par.notaFiscalId, formapagamento.fpg_id, cpg_id, false, valorDescontoPercentual, valorJurosPercentual,
                            valorMultaPercentual, null, null, parametrosEmpresa.par_ctgrecebimentoparcela);

                        // Each amount is divided by the card count and rounded to 2 places with
                        // banker's rounding. The remainder goes to the last card, so the parts add
                        // up exactly. Example: 100 over 3 cards gives 33.33 each with 0.01 left,
                        // so the last card gets 33.34. An empty card list makes the division
                        // throw, which ends in the catch.
                        decimal valorRecebidoParcCartao = Math.Round(valorRecebido / recebimentoCartao.Count(), 2, MidpointRounding.ToEven);
                        decimal valorJurosRecebidoParcCartao = valorJurosPercentual > 0 ? Math.Round(valorJurosPercentual / recebimentoCartao.Count(), 2, MidpointRounding.ToEven) : 0;
                        decimal valorMultaRecebidoParcCartao = valorMultaPercentual > 0 ? Math.Round(valorMultaPercentual / recebimentoCartao.Count(), 2, MidpointRounding.ToEven) : 0;
                        decimal valorDescRecebidoParcCartao = valorDescontoPercentual > 0 ? Math.Round(valorDescontoPercentual / recebimentoCartao.Count(), 2, MidpointRounding.ToEven) : 0;

                        decimal valorTotalRecebidoParcCartao = valorRecebido - (valorRecebidoParcCartao * recebimentoCartao.Count());
                        decimal valorTotalJurosRecebidoParcCartao = valorJurosPercentual - (valorJurosRecebidoParcCartao * recebimentoCartao.Count());
                        decimal valorTotalMultaRecebidoParcCartao = valorMultaPercentual - (valorMultaRecebidoParcCartao * recebimentoCartao.Count());
                        decimal valorTotalDescRecebidoParcCartao = valorDescontoPercentual - (valorDescRecebidoParcCartao * recebimentoCartao.Count());

                        int contador = 1;

                        foreach (var recCartao in recebimentoCartao)
                        {
                            // Only the final card receives the rounding remainders computed above.
                            if (contador == recebimentoCartao.Count())
                            {
                                valorRecebidoParcCartao += valorTotalRecebidoParcCartao;
                                valorJurosRecebidoParcCartao += valorTotalJurosRecebidoParcCartao;
                                valorDescRecebidoParcCartao += valorTotalDescRecebidoParcCartao;
                                valorMultaRecebidoParcCartao += valorTotalMultaRecebidoParcCartao;
                            }

                            // Each row ties the card receipt, the installment (local and remote
                            // ids) and the receipt together.
                            repRecebimentoCartao.Incluir(new RecebimentoCartaoParcela(recCartao.Id, par.parcelaId, valorRecebidoParcCartao, recCartao.rcc_id, par.prc_id, valorJurosRecebidoParcCartao, valorMultaRecebidoParcCartao, valorDescRecebidoParcCartao, recibo.Id));
                            contador++;
                        }
                    }

                    // The installment is looked up by local id first, then by prc_id. If both
                    // miss, the following assignment throws and the transaction is rolled back.
                    var parcela = repParcela.BuscarPorId(par.parcelaId);
                    if (parcela == null)
                    {
                        parcela = repParcela.Buscar(p => p.prc_id == par.prc_id);
                    }
                    parcela.prc_status = par.prc_status;
                    // The nullable total is set to 0 first, because adding to a null decimal?
                    // leaves it null.
                    if (parcela.prc_valorquitadoparcial == null)
                    {
                        parcela.prc_valorquitadoparcial = 0;
                    }
                    parcela.prc_valorquitadoparcial += valorRecebido;
                    repParcela.Editar(parcela);
                }
                // Everything after this commit runs outside the transaction.
                bancoDados.Commit();

                // For types 20, 3 and 4 without an integrated payment record, a new IntegraPagto
                // carrying only the total paid is built in memory for the fiscal emission and the
                // API send.
                if (formapagamento.fpg_tipopagamento == 20 || formapagamento.fpg_tipopagamento == 4
                   || formapagamento.fpg_tipopagamento == 3)
                {
                    if (integraPagto == null)
                    {
                        integraPagto = new IntegraPagto()
                        {
                            imp_valor = valorPago
                        };
                    }
                }

                // cliente.Id is read here, after the commit, so the client must have been found.
                controleDocumentoEletronico = _ctrlDocFiscalAppService.EmitirDocumentoFiscalReferenteMeioPagamentoIntegrado(formapagamento, integraPagto, cliente.Id,
                    recibo, ItemFinanceiro.PagamentoCrediario, imprimirComprovantes);

                // cheques may be null when the payload had no cheques key. The movement passed in
                // is the last one set in the loop, or an empty one if no cash movement was posted.
                EnviarCheques(movimentoCaixa, cheques);
                EnviaRecebimentoViaPagEletronicoParaApi(pdv, formapagamento, integraPagto, recebimentoCartao, recibo, controleDocumentoEletronico, cliente, valorPago);
                EnviaRecebimentoViaCaixaParaApi(movimentoCaixaViewApi, recibo, controleDocumentoEletronico, cliente, valorPago);

                // Printing uses the original payload rather than the recorded entities.
                if (imprimirComprovantes == true)
                {
                    ImprimirComprovantePagamento(dadosPagamento);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                // On any failure the records written before the commit are rolled back, the full
                // request payload is saved with the error details so the payment data is kept, and
                // the caller receives false instead of an exception. The fiscal document and the
                // uploads after the commit are not undone here.
                bancoDados.Rollback();
                // The whole payload is serialized so the payment data can be stored alongside the
                // error.
                string dadosPagementoJson = JsonConvert.SerializeObject(dadosPagamento);

                var erroDetalhado = "Metodo :  ParcelaAppService => ConfirmarRecebimentoParcela" +
                    ", Message :" + ex.Message + "StackTrace :" + ex.StackTrace;

                var errorGravacaoDadosAppService = new ErroGravacaoDadosAppService();
                // The payload and the error text are stored with the current local time before the
                // exception is also written to the error log.
                errorGravacaoDadosAppService.IncluirDadosErro(dadosPagementoJson, erroDetalhado, DateTime.Now, true);
                RegistrarLogErro.RegistrarErro(ex);
                return false;
            }
        }

    }
}
