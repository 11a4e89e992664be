/*
 * Records how an invoice is paid. Each method walks a list of payment lines and saves one
 * NotaFiscalFormaPgto row per line. It then books a financial entry chosen by the numeric
 * fpg_tipopagamento of the FormaPagamento record that the line points to. Incluir handles the
 * "Venda" side: entries through RegistrarEntrada, cheques, card installments, IncluirContaReceber,
 * gift-voucher use or advance settlement. IncluirEntrada and IncluirFormaPgtoImportacaoXML handle
 * the "Compra" side with RegistrarSaida and IncluirContaPagar only. All services and repositories
 * are built on the one shared context, and each method returns the saved rows in the order of its
 * input lines.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class NotaFiscalFormaPgtoAppService : INotaFiscalFormaPgtoAppService
    {
        /// <summary>
        /// Context handed to every repository and service the methods create; it is the only state
        /// the class keeps between calls.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// Passing null, or nothing, makes the instance create its own context; passing one lets
        /// the caller share its context with this service.
        /// </summary>
        public NotaFiscalFormaPgtoAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public List<NotaFiscalFormaPgto> Incluir(NotaFiscal NotaF, Domain.DTO.API.NotaFiscal notaFiscal)
        {
            // Every helper below gets the same _contexto, so the entries they write go through the
            // same context as the NotaFiscalFormaPgto rows.
            AntecipacaoClienteFornecedorAppService antecipacaoClienteFornecedorService = new AntecipacaoClienteFornecedorAppService(_contexto);
            MovimentoContaCorrenteAppService movimentoContaCorrenteService = new MovimentoContaCorrenteAppService(_contexto);
            RecebimentoCartaoAppService recebimentoCartaoService = new RecebimentoCartaoAppService(_contexto);
            ContasPagarReceberAppService contasPagarReceberService = new ContasPagarReceberAppService(_contexto);
            ChequeAppService chequeService = new ChequeAppService(_contexto);
            OperacaoFiscalRepository operacaoFiscalRepository = new OperacaoFiscalRepository(_contexto);
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(_contexto);
            NotaFiscalFormaPgtoRepository formaPagamentoNotaFiscalRepository = new NotaFiscalFormaPgtoRepository(_contexto);
            PdvRepository pdvRepository = new PdvRepository(_contexto);

            // cat_id comes from the fiscal operation of the invoice and is put on every entry; it
            // stays null when the invoice has no ope_id. ctc_id is recomputed for each payment
            // line, so no value carries over from a previous line.
            long? ctc_id = null;
            long? cat_id = null;
            Pdv pdv = null;
            if (NotaF.ope_id != null)
            {
                var op = operacaoFiscalRepository.BuscarPorId((long)NotaF.ope_id);
                cat_id = op.ctg_id;
            }

            // The point of sale is loaded once, outside the loop, and serves only as the last
            // fallback for the account inside the loop.
            if (notaFiscal.pdv_id != null)
            {
                pdv = pdvRepository.BuscarPorId((long)notaFiscal.pdv_id);
            }

            List<NotaFiscalFormaPgto> listaFormaPagamento = new List<NotaFiscalFormaPgto>();
            foreach (Domain.DTO.API.NotaFiscalFaturamento formaPagamento in notaFiscal.notaFiscalFaturamento)
            {
                // The FormaPagamento record is read before the row is built because its type can
                // change the value stored on that row.
                var formaP = formaPagamentoRepository.BuscarPorId(formaPagamento.fpg_id);

                // For type 90 the value is set to 0 on the DTO itself, so the saved row carries 0
                // whatever amount the caller sent.
                if (formaP.fpg_tipopagamento == 90)
                {
                    formaPagamento.nfp_valor = 0;
                }

                var formaPagamentoNota = new NotaFiscalFormaPgto(NotaF.ntf_id, formaPagamento.fpg_id, formaPagamento.cpg_id,
                                                                    formaPagamento.nfp_valor, formaPagamento.nfp_codigovalepresente,
                                                                    null, null);
                // The row is saved before any branch runs; the branches then read
                // formaPagamentoNota.nfp_id to tie their entries to this row.
                formaPagamentoNotaFiscalRepository.Inserir(formaPagamentoNota);
                formaPagamentoNotaFiscalRepository.Salvar();
                ctc_id = formaP.ctc_id == null ? formaPagamento.ctc_id : formaP.ctc_id;
                if (notaFiscal.pdv_id != null && ctc_id == null && pdv != null)
                {
                    ctc_id = pdv.ctc_id;
                }
                // Lines whose payment method is flagged fpg_quitacaoantecipacao skip every type
                // branch and go straight to LiquidarAntecipacao.
                if (!formaP.fpg_quitacaoantecipacao)
                {
                    // Types 1, 16/18, 2 and 17/20 each call RegistrarEntrada with the same fields
                    // and differ only in the complemento text. A type matched by no branch leaves
                    // just the saved row.
                    if (formaP.fpg_tipopagamento == 01)
                    {
                        Domain.DTO.API.MovimentoContaCorrente dadosMoveContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                        dadosMoveContaCorrente.loc_id = NotaF.loc_id;
                        dadosMoveContaCorrente.ctc_id = ctc_id;
                        dadosMoveContaCorrente.mcc_valor = formaPagamento.nfp_valor;
                        dadosMoveContaCorrente.nfp_id = formaPagamentoNota.nfp_id;
                        dadosMoveContaCorrente.ntf_id = NotaF.ntf_id;
                        dadosMoveContaCorrente.pes_id = NotaF.pes_id;
                        dadosMoveContaCorrente.ctg_id = cat_id;
                        // The invoice number, as text, serves both as the document number and as
                        // the suffix of the description.
                        dadosMoveContaCorrente.cpr_numerodocumento = Convert.ToString(NotaF.ntf_numero);
                        dadosMoveContaCorrente.mcc_complemento = "Venda à Vista Nota Fiscal Nº" + dadosMoveContaCorrente.cpr_numerodocumento;
                        movimentoContaCorrenteService.RegistrarEntrada(NotaF.loc_id, dadosMoveContaCorrente);
                    }
                    else if (formaP.fpg_tipopagamento == 16 || formaP.fpg_tipopagamento == 18)
                    {
                        Domain.DTO.API.MovimentoContaCorrente dadosMoveContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                        dadosMoveContaCorrente.loc_id = NotaF.loc_id;
                        dadosMoveContaCorrente.ctc_id = ctc_id;
                        dadosMoveContaCorrente.mcc_valor = formaPagamento.nfp_valor;
                        dadosMoveContaCorrente.nfp_id = formaPagamentoNota.nfp_id;
                        dadosMoveContaCorrente.ntf_id = NotaF.ntf_id;
                        dadosMoveContaCorrente.pes_id = NotaF.pes_id;
                        dadosMoveContaCorrente.ctg_id = cat_id;
                        dadosMoveContaCorrente.cpr_numerodocumento = Convert.ToString(NotaF.ntf_numero);
                        // Types 16 and 18 share one branch and one description text.
                        dadosMoveContaCorrente.mcc_complemento = "Venda à Vista(Depósito/Transferência Bancária) Nota Fiscal Nº" + dadosMoveContaCorrente.cpr_numerodocumento;
                        movimentoContaCorrenteService.RegistrarEntrada(NotaF.loc_id, dadosMoveContaCorrente);
                    }
                    else if (formaP.fpg_tipopagamento == 2)
                    {
                        Domain.DTO.API.MovimentoContaCorrente dadosMoveContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                        dadosMoveContaCorrente.loc_id = NotaF.loc_id;
                        dadosMoveContaCorrente.ctc_id = ctc_id;
                        dadosMoveContaCorrente.mcc_valor = formaPagamento.nfp_valor;
                        dadosMoveContaCorrente.nfp_id = formaPagamentoNota.nfp_id;
                        dadosMoveContaCorrente.ntf_id = NotaF.ntf_id;
                        dadosMoveContaCorrente.pes_id = NotaF.pes_id;
                        dadosMoveContaCorrente.ctg_id = cat_id;
                        dadosMoveContaCorrente.cpr_numerodocumento = Convert.ToString(NotaF.ntf_numero);
                        dadosMoveContaCorrente.mcc_complemento = "Venda à Vista(Cheque) Nota Fiscal Nº" + dadosMoveContaCorrente.cpr_numerodocumento;
                        // The returned movement is kept because every cheque of the line is linked
                        // to its mcc_id; all cheques hang off this single movement for the whole
                        // line value.
                        var _mcc = movimentoContaCorrenteService.RegistrarEntrada(NotaF.loc_id, dadosMoveContaCorrente);
                        foreach (Domain.DTO.API.Cheques cheque in formaPagamento.cheques)
                        {
                            DateTime? dataEm = null;
                            int? chq_emissorclientedesde = null;
                            // The client-since date is converted to local time and packed as month
                            // digits followed by year digits. March 2021 gives "3"+"2021", i.e.
                            // 32021, and November 2021 gives 112021. With no date the field stays
                            // null.
                            if (cheque.chq_emissorclientedesde != null)
                            {
                                dataEm = Convert.ToDateTime(cheque.chq_emissorclientedesde);
                                dataEm = dataEm.Value.ToLocalTime();
                                chq_emissorclientedesde = Convert.ToInt32(dataEm.Value.Month.ToString() + dataEm.Value.Year.ToString());
                            }

                            Cheque _cheque = new Cheque(NotaF.loc_id, cheque.ban_id, _mcc.mcc_id, cheque.pes_id, cheque.chq_agencia,
                                cheque.chq_numero, cheque.chq_dataemissao, cheque.chq_bompara, cheque.chq_valor, cheque.chq_codigocompensacao,
                                cheque.chq_c1, cheque.chq_c2, cheque.chq_c3, cheque.chq_serie, cheque.chq_contacorrente, cheque.chq_nomeemissor,
                                cheque.chq_cpfcnpjemissor, cheque.chq_rgieemissor, cheque.chq_telefoneemissor, chq_emissorclientedesde, cheque.chq_observacao, 0,cheque.chq_cmc7);
                            chequeService.Incluir(_cheque);
                        }
                    }
                    else if (formaP.fpg_tipopagamento == 5)
                    {
                        // IncluirContaReceber gets the invoice, the whole line, the new row's id
                        // and cat_id; any split of the value is left to that service.
                        contasPagarReceberService.IncluirContaReceber(NotaF, formaPagamento, formaPagamentoNota.nfp_id, cat_id);
                    }
                    else if (formaP.fpg_tipopagamento == 3 || formaP.fpg_tipopagamento == 4)
                    {
                        // One RecebimentoCartao is inserted and saved per installment, each with
                        // its own number, value and due date. bce_id, rcc_nsu, fpg_id and cpg_id
                        // come from the line, and DateTime.Now is stamped. bce_id must be set,
                        // because casting a null long? throws.
                        foreach (var parcela in formaPagamento.parcelas)
                        {
                            var recebimentoCartaoRepository = new RecebimentoCartaoRepository(_contexto);
                            var _recebimentoCartao = new RecebimentoCartao(NotaF.loc_id, NotaF.ntf_id, (long)formaPagamento.bce_id, parcela.prc_numeroparcela, parcela.prc_valor, formaPagamento.rcc_nsu, parcela.prc_datavencimento, false, formaPagamentoNota.nfp_id, formaPagamento.fpg_id, formaPagamento.cpg_id, DateTime.Now, null, false);
                            recebimentoCartaoRepository.Inserir(_recebimentoCartao);
                            recebimentoCartaoRepository.Salvar();
                        }
                    }
                    else if (formaP.fpg_tipopagamento == 12)//Vale Presente
                    {
                        // The voucher is looked up by store and code. When none matches, nothing
                        // is booked for the line, although its row is already saved.
                        var antecipacao = antecipacaoClienteFornecedorService.BuscarValePresente(NotaF.loc_id, formaPagamento.nfp_codigovalepresente);
                        if(antecipacao!=null)
                        {
                            // The voucher movement uses the line value and the invoice's issue
                            // date, not the current date.
                            antecipacaoClienteFornecedorService.IncluirMovimentoSaidaVale(NotaF.ntf_id, antecipacao.acf_id, formaPagamento.nfp_valor, NotaF.ntf_dataemissao);
                        }
                        
                    }
                    else if(formaP.fpg_tipopagamento == 20 || formaP.fpg_tipopagamento == 17)
                    {
                        // Types 17 and 20 share this branch and the PIX description text.
                        Domain.DTO.API.MovimentoContaCorrente dadosMoveContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                        dadosMoveContaCorrente.loc_id = NotaF.loc_id;
                        dadosMoveContaCorrente.ctc_id = ctc_id;
                        dadosMoveContaCorrente.mcc_valor = formaPagamento.nfp_valor;
                        dadosMoveContaCorrente.nfp_id = formaPagamentoNota.nfp_id;
                        dadosMoveContaCorrente.ntf_id = NotaF.ntf_id;
                        dadosMoveContaCorrente.pes_id = NotaF.pes_id;
                        dadosMoveContaCorrente.ctg_id = cat_id;
                        dadosMoveContaCorrente.cpr_numerodocumento = Convert.ToString(NotaF.ntf_numero);
                        dadosMoveContaCorrente.mcc_complemento = "Venda à Vista(PIX) Nota Fiscal Nº" + dadosMoveContaCorrente.cpr_numerodocumento;
                        movimentoContaCorrenteService.RegistrarEntrada(NotaF.loc_id, dadosMoveContaCorrente);
                    }
                }
                else
                {
                    // The line's antecipacoes list is settled against this invoice's id; no
                    // movement, cheque or receivable is created for such a line.
                    antecipacaoClienteFornecedorService.LiquidarAntecipacao(formaPagamento.antecipacoes, NotaF.ntf_id);
                }

                // Rows are added only after their entries are booked, so the returned list matches
                // notaFiscalFaturamento one to one and in order.
                listaFormaPagamento.Add(formaPagamentoNota);
            }
            return listaFormaPagamento;
        }

        /// <summary>
        /// Incluir a forma de pagamento de nota fiscal pelo Entrada
        /// </summary>
        public List<NotaFiscalFormaPgto> IncluirEntrada(NotaFiscal notaF, Domain.DTO.API.NotaFiscal notaFiscal)
        {
            // Same setup as Incluir but without a point of sale, so the account falls back only
            // from the payment method to the line.
            AntecipacaoClienteFornecedorAppService antecipacaoClienteFornecedorService = new AntecipacaoClienteFornecedorAppService(_contexto);
            MovimentoContaCorrenteAppService movimentoContaCorrenteService = new MovimentoContaCorrenteAppService(_contexto);
            RecebimentoCartaoAppService recebimentoCartaoService = new RecebimentoCartaoAppService(_contexto);
            ContasPagarReceberAppService contasPagarReceberService = new ContasPagarReceberAppService(_contexto);
            ChequeAppService chequeService = new ChequeAppService(_contexto);
            OperacaoFiscalRepository operacaoFiscalRepository = new OperacaoFiscalRepository(_contexto);
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(_contexto);
            NotaFiscalFormaPgtoRepository formaPagamentoNotaFiscalRepository = new NotaFiscalFormaPgtoRepository(_contexto);
            // A category sent with the invoice takes precedence, and the fiscal operation is read
            // only when it is null. Example: ctg_id 4 on the DTO keeps 4 even if the operation's
            // ctg_id is 9.
            long? cat_id = notaFiscal.ctg_id;


            if (cat_id == null)
            {
                if (notaF.ope_id != null)
                {
                    var op = operacaoFiscalRepository.BuscarPorId((long)notaF.ope_id);
                    cat_id = op.ctg_id;
                }
            }

            List<NotaFiscalFormaPgto> listaFormaPagamento = new List<NotaFiscalFormaPgto>();
            foreach (Domain.DTO.API.NotaFiscalFaturamento formaPagamento in notaFiscal.notaFiscalFaturamento)
            {
                // Unlike Incluir, the row is saved before the payment method is read, and no value
                // is zeroed for any type.
                var formaPagamentoNota = new NotaFiscalFormaPgto(notaF.ntf_id, formaPagamento.fpg_id, formaPagamento.cpg_id,
                                                                    formaPagamento.nfp_valor, formaPagamento.nfp_codigovalepresente,
                                                                    null, null);
                formaPagamentoNotaFiscalRepository.Inserir(formaPagamentoNota);
                formaPagamentoNotaFiscalRepository.Salvar();
                var formaP = formaPagamentoRepository.BuscarPorId(formaPagamento.fpg_id);

                long? ctc_id = formaP.ctc_id == null ? formaPagamento.ctc_id : formaP.ctc_id;

                // Only types 1, 17/20 and 5 book anything here. The first two call RegistrarSaida
                // with the "Compra à Vista" texts, and 5 calls IncluirContaPagar.
                // Advance-settlement methods and all other types leave just the saved row.
                if (!formaP.fpg_quitacaoantecipacao)
                {
                    if (formaP.fpg_tipopagamento == 01)
                    {
                        Domain.DTO.API.MovimentoContaCorrente dadosMoveContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                        dadosMoveContaCorrente.loc_id = notaF.loc_id;
                        dadosMoveContaCorrente.ctc_id = ctc_id;
                        dadosMoveContaCorrente.mcc_valor = formaPagamento.nfp_valor;
                        dadosMoveContaCorrente.nfp_id = formaPagamentoNota.nfp_id;
                        dadosMoveContaCorrente.ntf_id = notaF.ntf_id;
                        dadosMoveContaCorrente.pes_id = notaF.pes_id;
                        dadosMoveContaCorrente.ctg_id = cat_id;
                        dadosMoveContaCorrente.cpr_numerodocumento = Convert.ToString(notaF.ntf_numero);
                        dadosMoveContaCorrente.mcc_complemento = "Compra à Vista Nota Fiscal Nº" + dadosMoveContaCorrente.cpr_numerodocumento;
                        movimentoContaCorrenteService.RegistrarSaida(notaF.loc_id, dadosMoveContaCorrente);
                    }
                    else if (formaP.fpg_tipopagamento == 20 || formaP.fpg_tipopagamento == 17)
                    {
                        Domain.DTO.API.MovimentoContaCorrente dadosMoveContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                        dadosMoveContaCorrente.loc_id = notaF.loc_id;
                        dadosMoveContaCorrente.ctc_id = ctc_id;
                        dadosMoveContaCorrente.mcc_valor = formaPagamento.nfp_valor;
                        dadosMoveContaCorrente.nfp_id = formaPagamentoNota.nfp_id;
                        dadosMoveContaCorrente.ntf_id = notaF.ntf_id;
                        dadosMoveContaCorrente.pes_id = notaF.pes_id;
                        dadosMoveContaCorrente.ctg_id = cat_id;
                        dadosMoveContaCorrente.cpr_numerodocumento = Convert.ToString(notaF.ntf_numero);
                        dadosMoveContaCorrente.mcc_complemento = "Compra à Vista(PIX) Nota Fiscal Nº" + dadosMoveContaCorrente.cpr_numerodocumento;
                        movimentoContaCorrenteService.RegistrarSaida(notaF.loc_id, dadosMoveContaCorrente);
                    }
                    else if (formaP.fpg_tipopagamento == 5)
                    {
                        contasPagarReceberService.IncluirContaPagar(notaF, formaPagamento, formaPagamentoNota.nfp_id, cat_id);
                    }
                }
                listaFormaPagamento.Add(formaPagamentoNota);
            }
            return listaFormaPagamento;
        }

        /// <summary>
        /// Incluir a forma de pagamento de nota fiscal pelo importação do XML
        /// </summary>
        public List<NotaFiscalFormaPgto> IncluirFormaPgtoImportacaoXML(NotaFiscal notaFiscal, List<Domain.DTO.API.NotaFiscalEntradaXML.FaturamentoNotaEntradaDTO> dadosPagamento)
        {
            // Works like IncluirEntrada on lines taken from an imported XML, but the category
            // comes only from the fiscal operation, and type 15 is handled as well.
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(_contexto);
            OperacaoFiscalRepository operacaoFiscalRepository = new OperacaoFiscalRepository(_contexto);
            NotaFiscalFormaPgtoRepository formaPagamentoNotaFiscalRepository = new NotaFiscalFormaPgtoRepository(_contexto);
            MovimentoContaCorrenteAppService movimentoContaCorrenteService = new MovimentoContaCorrenteAppService(_contexto);
            ContasPagarReceberAppService contasPagarReceberService = new ContasPagarReceberAppService(_contexto);
            long? cat_id = null;

            if (notaFiscal.ope_id != null)
            {
                var op = operacaoFiscalRepository.BuscarPorId((long)notaFiscal.ope_id);
                cat_id = op.ctg_id;
            }

            List<NotaFiscalFormaPgto> listaFormaPagamento = new List<NotaFiscalFormaPgto>();

            foreach (Domain.DTO.API.NotaFiscalEntradaXML.FaturamentoNotaEntradaDTO formaPagamento in dadosPagamento)
            {
                // The XML lines carry no gift-voucher code, so an empty string is stored on the
                // row.
                var formaPagamentoNota = new NotaFiscalFormaPgto(notaFiscal.ntf_id, formaPagamento.fpg_id, formaPagamento.cpg_id,
                                                                    formaPagamento.nfp_valor, "",
                                                                    null, null);
                formaPagamentoNotaFiscalRepository.Inserir(formaPagamentoNota);
                formaPagamentoNotaFiscalRepository.Salvar();
                var formaP = formaPagamentoRepository.BuscarPorId(formaPagamento.fpg_id);

                // Same fallback as the other methods: the payment method's account first, then the
                // line's.
                long? ctc_id = formaP.ctc_id == null ? formaPagamento.ctc_id : formaP.ctc_id;

                if (!formaP.fpg_quitacaoantecipacao)
                {
                    if (formaP.fpg_tipopagamento == 01)
                    {
                        Domain.DTO.API.MovimentoContaCorrente dadosMoveContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                        dadosMoveContaCorrente.loc_id = notaFiscal.loc_id;
                        dadosMoveContaCorrente.ctc_id = ctc_id;
                        dadosMoveContaCorrente.mcc_valor = formaPagamento.nfp_valor;
                        dadosMoveContaCorrente.nfp_id = formaPagamentoNota.nfp_id;
                        dadosMoveContaCorrente.ntf_id = notaFiscal.ntf_id;
                        dadosMoveContaCorrente.pes_id = notaFiscal.pes_id;
                        dadosMoveContaCorrente.ctg_id = cat_id;
                        dadosMoveContaCorrente.cpr_numerodocumento = Convert.ToString(notaFiscal.ntf_numero);
                        dadosMoveContaCorrente.mcc_complemento = "Compra à Vista Nota Fiscal Nº" + dadosMoveContaCorrente.cpr_numerodocumento;
                        movimentoContaCorrenteService.RegistrarSaida(notaFiscal.loc_id, dadosMoveContaCorrente);
                    }
                    else if (formaP.fpg_tipopagamento == 20 || formaP.fpg_tipopagamento == 17)
                    {
                        Domain.DTO.API.MovimentoContaCorrente dadosMoveContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                        dadosMoveContaCorrente.loc_id = notaFiscal.loc_id;
                        dadosMoveContaCorrente.ctc_id = ctc_id;
                        dadosMoveContaCorrente.mcc_valor = formaPagamento.nfp_valor;
                        dadosMoveContaCorrente.nfp_id = formaPagamentoNota.nfp_id;
                        dadosMoveContaCorrente.ntf_id = notaFiscal.ntf_id;
                        dadosMoveContaCorrente.pes_id = notaFiscal.pes_id;
                        dadosMoveContaCorrente.ctg_id = cat_id;
                        dadosMoveContaCorrente.cpr_numerodocumento = Convert.ToString(notaFiscal.ntf_numero);
                        dadosMoveContaCorrente.mcc_complemento = "Compra à Vista(PIX) Nota Fiscal Nº" + dadosMoveContaCorrente.cpr_numerodocumento;
                        movimentoContaCorrenteService.RegistrarSaida(notaFiscal.loc_id, dadosMoveContaCorrente);
                    }
                    else if (formaP.fpg_tipopagamento == 5)
                    {
                        contasPagarReceberService.IncluirContaPagar(notaFiscal, formaPagamento, formaPagamentoNota.nfp_id, cat_id);
                    }
                    else if (formaP.fpg_tipopagamento == 15)//Pagamento Parcial.
                    {
                        contasPagarReceberService.IncluirContaPagar(notaFiscal, formaPagamento, formaPagamentoNota.nfp_id, cat_id);
                    }
                }
                listaFormaPagamento.Add(formaPagamentoNota);
            }
            return listaFormaPagamento;
        }
    }
}
