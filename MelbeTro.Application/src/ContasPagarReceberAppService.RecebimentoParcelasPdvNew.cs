/*
 * Records a batch of installment payments sent by a point-of-sale terminal, all inside one unit of
 * work. The payload may carry an electronic-document control record and a receipt. These are
 * inserted first, so the receipt can point at the control record and every financial movement can
 * point at the receipt. Each entry of movimentoCaixa then resolves its installment, by id or by
 * barcode, and may create an incoming current-account movement. It then updates the installment's
 * status. The ids created are echoed back per entry. Any exception ends in a rollback and is
 * rethrown.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;


namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        /// <summary>
        /// dadosRecebimento is read by key (recibo, controleDocumentoEletronico, movimentoCaixa)
        /// and each entry by member name, so these names are the contract with the sender.
        /// codigoLocal is stamped on every movement created.
        /// </summary>
        public RetornoRecebimentoParcelasCaixaDTO RecebimentoParcelasPDVNew(long codigoLocal, dynamic dadosRecebimento)
        {
            // Every repository and the ParcelaAppService below are built on this unit's context.
            // The method ends either in its Commit, after the last entry, or in its Rollback, on
            // any exception.
            using (var unitOfWork = new UnitOfWork())
            {
                try
                {
                    ParcelaRepository parRep = new ParcelaRepository(unitOfWork.contexto);
                    FormaPagamentoRepository fpgRep = new FormaPagamentoRepository(unitOfWork.contexto);
                    ContaPagarReceberRepository cprRep = new ContaPagarReceberRepository(unitOfWork.contexto);
                    MovimentoContaCorrenteRepository mccRep = new MovimentoContaCorrenteRepository(unitOfWork.contexto);
                    RetornoRecebimentoParcelasCaixaDTO retorno = new RetornoRecebimentoParcelasCaixaDTO();
                    // Both stay null when the payload has no section for them. The ?. reads
                    // further down then turn that into null ids instead of failing.
                    ControleDocumentoEletronico cdeNovo = null;
                    Recibo reciboNovo = null;

                    dynamic recibo = dadosRecebimento["recibo"];
                    dynamic cdoe = dadosRecebimento["controleDocumentoEletronico"];

                    if (cdoe != null)
                    {
                        ControleDocEletronicoRepository cdeRep = new ControleDocEletronicoRepository(unitOfWork.contexto);
                        string cde_chaveAcesso = (string)cdoe["cde_chaveacesso"];
                        string cde_protocolo = (string)cdoe["cde_protocolo"];
                        long cde_cstat = (long)cdoe["cde_cstat"];
                        string cde_xmotivo = (string)cdoe["cde_xmotivo"];

                        cdeNovo = new ControleDocumentoEletronico(cde_chaveAcesso, cde_protocolo, cde_cstat, cde_xmotivo);

                        cdeRep.Inserir(cdeNovo);
                        // Saved before the receipt is built, so that cdeNovo.cde_id holds the
                        // stored id when it is copied into the receipt and into the reply.
                        cdeRep.Salvar();
                    }

                    /****** GERA O RECIBO *******/
                    if (recibo != null)
                    {
                        long? cdeId = cdeNovo?.cde_id;

                        ReciboRepository recRep = new ReciboRepository(unitOfWork.contexto);
                        long rec_local = (long)recibo["loc_id"];
                        long rec_usuario = (long)recibo["usu_id"];
                        long? rec_servidor = (long?)recibo["ser_id"];
                        DateTime rec_datahora = (DateTime)recibo["rec_datahora"];
                        string rec_numero = (string)recibo["rec_numero"];
                        int? rec_statusdoceletronico = (int?)recibo["rec_statusdoceletronico"];
                        // The payload key is read with the spelling shown here, which differs from
                        // the variable name, so the sender must use that same key.
                        string rec_descrifinanceiro = (string)recibo["rec_decricaofinanceiro"];
                        long? rec_controledocumento = cdeNovo?.cde_id;
                        long? pdv_id = (long?)recibo["pdv_id"];

                        reciboNovo = new Recibo(rec_local, rec_usuario, rec_servidor, rec_datahora, rec_numero,
                                                rec_statusdoceletronico, rec_descrifinanceiro, rec_controledocumento, pdv_id);

                        recRep.Inserir(reciboNovo);
                        // Saved first, so that rec_numero can feed the sequence updates below and
                        // rec_id can be linked to every movement.
                        recRep.Salvar();

                        // ATUALIZAÇÃO DE SEQUÊNCIAL NO TERMINAL DO FRONT 
                        if (reciboNovo.pdv_id != null && reciboNovo.ser_id == null)
                        {
                            PdvRepository pdvrepo = new PdvRepository(unitOfWork.contexto);
                            Pdv pdv = pdvrepo.BuscarPorId((long)reciboNovo.pdv_id);
                            // The terminal counter only moves forward. With pdv_nroultimorecibo at
                            // 41, a receipt numbered "42" sets it to 42, while "40" leaves it at
                            // 41; a null counter is always set. long.Parse throws on text that is
                            // not a whole number, which sends the whole batch to the rollback.
                            if (pdv.pdv_nroultimorecibo == null || pdv.pdv_nroultimorecibo < long.Parse(reciboNovo.rec_numero))
                            {
                                pdv.SetPdv_NroUltimoRecibo(long.Parse(reciboNovo.rec_numero));
                                pdvrepo.Editar(pdv);
                                pdvrepo.Salvar();
                            }
                        }

                        // ATUALIZAÇÃO DE SEQUÊNCIAL NO TERMINAL DO SERVIDOR LOCAL
                        if (reciboNovo.ser_id != null)
                        {
                            SerieFiscalRepository serrepo = new SerieFiscalRepository(unitOfWork.contexto);
                            SerieFiscal ser = serrepo.BuscarPorId((long)reciboNovo.ser_id);
                            // The same forward-only rule applies to the series counter, which is
                            // used instead of the terminal counter whenever the receipt names a
                            // series.
                            if (ser.ser_ultimonumemitido < long.Parse(reciboNovo.rec_numero))
                            {
                                ser.SetSer_UltimoNumEmitido(long.Parse(reciboNovo.rec_numero));
                                serrepo.Editar(ser);
                                serrepo.Salvar();
                            }
                        }

                        // ReciboId echoes the Id the sender put on its own receipt object, so the
                        // sender can match the reply. rec_id is the id stored here.
                        retorno.ReciboId = recibo.Id;
                        retorno.rec_id = reciboNovo.rec_id;
                        retorno.cde_id = cdeId;
                    }

                    // Null when no receipt was sent; the movements are then created without a
                    // receipt link.
                    long? rec_id = reciboNovo?.rec_id;

                    /*** GERA OS MOVIMENTOS FINANCEIROS ***/
                    foreach (dynamic movimento in dadosRecebimento["movimentoCaixa"])
                    {
                        string dataPagamentoTexto = Convert.ToString(movimento.dataPagamentoRecebimento);
                        DataHelpers.RetornaDataComHoraAtual(dataPagamentoTexto);
                        long? parId = (long?)movimento.prc_id;
                        long? fpgId = (long?)movimento.fpg_id;
                        long? cpgId = (long?)movimento.cpg_id;
                        long? nfeId = (long?)movimento.ntf_id;
                        string codigoBarras = null;

                        // Para gerar o Codigo de Controle de Terminal caso o recebimento tenha o Debito ou crédito como meio de pagamento
                        if (fpgId != null)
                        {
                            // For payment forms of the listed types, the entry's ctc_id is
                            // replaced with the form's ctc_id, so the movement is posted to that
                            // form's account. Other types keep the ctc_id sent in the payload.
                            FormaPagamento formaPagamento = fpgRep.BuscarPorId((long)fpgId);
                            if (formaPagamento != null)
                                if (formaPagamento.fpg_tipopagamento == 20 || formaPagamento.fpg_tipopagamento == 17 ||
                                    formaPagamento.fpg_tipopagamento == 16 || formaPagamento.fpg_tipopagamento == 18)
                                    movimento.ctc_id = formaPagamento.ctc_id;
                        }

                        // An empty barcode is treated like a missing one.
                        if ((string)movimento.prc_codigobarras != null && (string)movimento.prc_codigobarras != "")
                        {
                            codigoBarras = (string)movimento.prc_codigobarras;
                        }

                        // Without an installment id, the barcode must find an installment;
                        // otherwise the exception aborts the whole batch.
                        if (parId == null || parId == 0)
                        {
                            Parcela par = parRep.Buscar(p => p.prc_codigobarras.Equals(codigoBarras));
                            if (par != null)
                            {
                                parId = par.prc_id;
                                // The note id is taken from the installment's account record,
                                // replacing whatever the entry carried.
                                nfeId = cprRep.Buscar(c => c.cpr_id == par.cpr_id).ntf_id;

                                // A zero value leaves the amount to the installment: an entry with
                                // mcc_valor 0 for an installment of 150.00 posts 150.00. This
                                // fill-in happens only on the barcode path.
                                if (movimento.mcc_valor == 0)
                                    movimento.mcc_valor = par.prc_valor;
                            }
                            else
                                throw new Exception("Parcela não encontrada");
                        }

                        MovimentoContaCorrente mcc = null;

                        // With gerarEntrada false, no movement is written. The installment status
                        // below is still changed, and the reply item gets no mcc_id.
                        if ((bool)movimento.gerarEntrada)
                        {
                            // The complement always ends in " (PDV)". A null complement gives just
                            // " (PDV)", because string concatenation treats null as empty.
                            mcc = new MovimentoContaCorrente
                            (
                                (long?)movimento.ctc_id,
                                codigoLocal,
                                (long?)movimento.ctg_id,
                                null,
                                (long)movimento.pes_id,
                                parId,
                                (DateTime)movimento.dataPagamentoRecebimento,
                                (decimal)movimento.mcc_valor,
                                (decimal?)movimento.mcc_valorjuros,
                                (decimal?)movimento.mcc_valormulta,
                                (decimal?)movimento.mcc_valordesconto,
                                (string)movimento.mcc_complemento + " (PDV)",
                                TipoMovimentacaoFinanceira.Entrada,
                                false,
                                (string)movimento.cpr_numerodocumento,
                                nfeId,
                                null,
                                null,
                                false,
                                null,
                                null,
                                fpgId,
                                cpgId,
                                null,
                                null,
                                null,
                                false,
                                rec_id
                            );

                            mccRep.Inserir(mcc);
                            // Saved per entry, so mcc.mcc_id is already filled when the reply item
                            // is built.
                            mccRep.Salvar();
                        }

                        if (parId != null)
                        {
                            // Built on the same context, so the status change goes through this
                            // unit of work. The new status is the entry's prc_status cast to
                            // StatusParcela.
                            ParcelaAppService parAppService = new ParcelaAppService(unitOfWork.contexto);
                            long idParam = (long)parId;
                            parAppService.EditarStatusParcela(idParam, (StatusParcela)movimento.prc_status);
                        }

                        // Created on the first entry, so the reply's list stays null when
                        // movimentoCaixa is empty.
                        if (retorno.movimentacaoCaixa == null)
                        {
                            retorno.movimentacaoCaixa = new List<RetornoMovimentacaoCaixaDTO>();
                        }

                        RetornoMovimentacaoCaixaDTO retornoMovimento = new RetornoMovimentacaoCaixaDTO()
                        {
                            movimentoCaixaId = movimento.movimentoCaixaId
                        };

                        if (mcc != null)
                            retornoMovimento.mcc_id = mcc.mcc_id;

                        retorno.movimentacaoCaixa.Add(retornoMovimento);
                    }

                    // Reached only after every entry has succeeded.
                    unitOfWork.Commit();
                    return retorno;
                }
                catch (Exception e)
                {
                    // The exception is rethrown after the rollback, so callers still see the
                    // failure.
                    unitOfWork.Rollback();
                    throw e;
                }
            }
        }
    }
}
