/*
 * Records card payments against installments within one unit of work. An electronic-document
 * control record and a receipt are each saved only when supplied, and a receipt in a fiscal series
 * also advances that series' last issued number. Then one card receipt is created per input item,
 * each with rows linking it to the installments it pays. Input arrives as a dynamic object whose
 * fields are cast to constructor types, so a missing or mistyped field fails at runtime and
 * reaches the rollback path. After commit, each installment that was touched has its remaining
 * balance recomputed in SQL and its status set to settled or open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        /// <summary>
        /// Returns a DTO that pairs each created row's database id with the Id the caller sent for
        /// it: the receipt, each card receipt and each installment link. This lets the caller match
        /// its own records to the saved ones.
        /// </summary>
        public MelbeTro.Domain.DTO.RetornoRecebimentoParcelasCartaoDTO GerarRecebimentoCartaoParcelaNew(long codigoLocal, dynamic dados)
        {
            using (var uof = new UnitOfWork())
            {
                try
                {
                    var retorno = new RetornoRecebimentoParcelasCartaoDTO();
                    var repo = new RecebimentoCartaoRepository(uof.contexto);
                    var repoRecebimentoCartaoParcela = new ParcelaRepository(uof.contexto);
                    RecebimentoCartao recebimentoCartao = null;
                    ControleDocumentoEletronico controleDocumentoEletronico = null;
                    Recibo recibo = null;

                    // Holds the distinct installment ids paid in this call. It is filled in the
                    // loop below and read only after commit, to recalculate each installment's
                    // status.
                    List<long> cobrancasBaixadas = new List<long>();

                    dynamic reciboDynamic = dados.recibo;
                    dynamic controleDocumentoEletronicoDynamic = dados.controleDocumentoEletronico;

                    // The control document is optional. It is inserted and saved before the
                    // receipt, so its generated cde_id already exists when the receipt references
                    // it.
                    if (controleDocumentoEletronicoDynamic != null)
                    {
                        var repoCDE = new ControleDocEletronicoRepository(uof.contexto);
                        controleDocumentoEletronico = new ControleDocumentoEletronico(
                            (string)controleDocumentoEletronicoDynamic.cde_chaveacesso,
                            (string)controleDocumentoEletronicoDynamic.cde_protocolo,
                            (long)controleDocumentoEletronicoDynamic.cde_cstat,
                            (string)controleDocumentoEletronicoDynamic.cde_xmotivo);

                        repoCDE.Inserir(controleDocumentoEletronico);
                        repoCDE.Salvar();

                    }

                    if (reciboDynamic != null)
                    {

                        // This is null when no control document was sent, and the receipt is then
                        // saved without that link.
                        var cde_id = controleDocumentoEletronico?.cde_id;

                        var repoRecibo = new ReciboRepository(uof.contexto);

                        recibo = new Recibo(
                            (long)reciboDynamic.loc_id,
                            (long)reciboDynamic.usu_id,
                            (long?)reciboDynamic.ser_id,
                            (DateTime)reciboDynamic.rec_datahora,
                            (string)reciboDynamic.rec_numero,
                            (int?)reciboDynamic.rec_statusdoceletronico,
                            (string)reciboDynamic.rec_decricaofinanceiro,
                            cde_id,
                            (long?)reciboDynamic.pdv_id);

                        repoRecibo.Inserir(recibo);
                        repoRecibo.Salvar();

                        long? ser_id = recibo.ser_id;
                        // For a receipt in a fiscal series, the receipt number becomes the series'
                        // last issued number. For example, rec_numero "125" sets it to 125. A
                        // number that is not a plain integer makes long.Parse throw, and the whole
                        // call rolls back.
                        if (ser_id != null)
                        {
                            var serieFiscalRepository = new SerieFiscalRepository(uof.contexto);
                            long? Id = recibo.ser_id;
                            SerieFiscal serieFiscal = null;
                            serieFiscal = serieFiscalRepository.BuscarPorId(Id.Value);
                            serieFiscal.SetSer_UltimoNumEmitido(long.Parse(recibo.rec_numero));

                            serieFiscalRepository.Editar(serieFiscal);
                            serieFiscalRepository.Salvar();
                        }

                        reciboDynamic = dados.recibo;
                        // ReciboId echoes the Id field from the caller's input, while rec_id below
                        // is the key the database generated.
                        retorno.ReciboId = reciboDynamic.Id;

                        retorno.rec_id = recibo.rec_id;

                        retorno.cde_id = cde_id;

                    }

                    // Without a receipt this stays null, so every installment link created below
                    // has no receipt attached.
                    long? rec_id = recibo?.rec_id;


                    foreach (dynamic recebimentosCartaoDTO in dados.recebimentosCartaoDTO)
                    {
                        // The location comes from the codigoLocal parameter rather than the
                        // receipt. The null and false arguments are the same for every card
                        // receipt.
                        recebimentoCartao = new RecebimentoCartao(
                            codigoLocal,
                            null,
                            (long)recebimentosCartaoDTO.bce_id,
                            (int)recebimentosCartaoDTO.rcc_parcelarecebimento,
                            (decimal)recebimentosCartaoDTO.rcc_valor,
                            (string)recebimentosCartaoDTO.rcc_nsu,
                            (DateTime)Convert.ToDateTime(recebimentosCartaoDTO.rcc_previsaorecebimento),
                            false,
                            null,
                            (long?)recebimentosCartaoDTO.fpg_id,
                            (long?)recebimentosCartaoDTO.cpg_id,
                            null,
                            (long?)recebimentosCartaoDTO.adq_id,
                            false);

                        repo.Inserir(recebimentoCartao);
                        // Saving here fills rcc_id, which the installment links in the inner loop
                        // need as their parent key.
                        repo.Salvar();

                        // The list is created on first use, so an empty recebimentosCartaoDTO
                        // input returns a null list rather than an empty one.
                        if (retorno.recebimentoCartao == null)
                        {
                            retorno.recebimentoCartao = new List<RetornoRecebimentoCartaoDTO>();
                        }

                        var objRetorno = new RetornoRecebimentoCartaoDTO()
                        {
                            rcc_id = recebimentoCartao.rcc_id,
                            RecebimentoCartaoId = recebimentosCartaoDTO.Id
                        };


                        foreach (dynamic dadosRecPC in recebimentosCartaoDTO.recebimentoCartaoParcela)
                        {
                            int recebimentoCartaoParcelaId = dadosRecPC.recebimentoCartaoParcelaId;

                            var prc_id = (long?)dadosRecPC.prc_id;

                            // An input entry without prc_id is skipped entirely. It creates no
                            // link row and adds no entry to the result.
                            if (prc_id != null)
                            {

                                // Duplicates are avoided, so the status update runs once per
                                // installment even when several card receipts pay the same
                                // installment.
                                if (!cobrancasBaixadas.Contains((long)prc_id))
                                {
                                    cobrancasBaixadas.Add((long)prc_id);
                                }

                                var rep = new RepositoryBase<RecebimentoCartaoParcela>(uof.contexto);

                                var recCartaoParcelaEntity = new RecebimentoCartaoParcela(recebimentoCartao.rcc_id,
                                                        (long)dadosRecPC.prc_id,
                                                        (decimal)dadosRecPC.rcp_valor,
                                                        (decimal?)dadosRecPC.rcp_valorjuros,
                                                        (decimal?)dadosRecPC.rcp_valormulta,
                                                        (decimal?)dadosRecPC.rcp_valordesconto,
                                                        rec_id);

                                rep.Inserir(recCartaoParcelaEntity);
                                rep.Salvar();

                                // Created on first use, so a card receipt whose entries all lack
                                // prc_id comes back with a null list.
                                if (objRetorno.recebimentoCartaoParcela == null)
                                {
                                    objRetorno.recebimentoCartaoParcela = new List<RetornoRecebimentoCartaoParcelaCartaoDTO>();
                                }

                                var objRetornoRecebimentoCartaoParcela = new RetornoRecebimentoCartaoParcelaCartaoDTO
                                {
                                    rcp_id = recCartaoParcelaEntity.rcp_id,
                                    RecebimentoCartaoParcelaId = recebimentoCartaoParcelaId
                                };

                                objRetorno.recebimentoCartaoParcela.Add(objRetornoRecebimentoCartaoParcela);
                            }
                        }

                        retorno.recebimentoCartao.Add(objRetorno);
                    }

                    // Payments are committed before the balance check below, which queries through
                    // a fresh context and needs to see the rows saved above.
                    uof.Commit();

                    foreach (long prc_id in cobrancasBaixadas)
                    {
                        var repoRecebimentoCartaoParcelaVT = new RepositoryBase<ValorTotalDTO>(new Data.Context.MelbeTroContext());
                        // The balance is the installment value minus what the database function
                        // F_ValorPagoParcela returns for that installment. A value of 100 with 100
                        // paid gives 0, so the installment becomes Liquidada. With 40 paid the
                        // balance is 60, and with 120 paid it is -20; both go to ParcelaAberta.
                        var valueQuery = repoRecebimentoCartaoParcelaVT.ComandoSql("select (Parcela.prc_valor-F_ValorPagoParcela(" + prc_id.ToString() + ")) as ValorTotal from parcela where prc_id =" + prc_id.ToString());
                        // First() throws if no installment row exists with that id.
                        var saldoParcela = valueQuery.First().ValorTotal;

                        if (saldoParcela == 0)
                        {
                            _parcela.EditarStatusParcela(prc_id, StatusParcela.Liquidada);
                        }
                        else
                        {
                            _parcela.EditarStatusParcela(prc_id, StatusParcela.ParcelaAberta);
                        }
                    }

                    return retorno;
                }
                catch (Exception ex)
                {
                    // Any failure rolls back the unit of work, including a failed cast from the
                    // dynamic input, and the exception is then rethrown to the caller.
                    uof.Rollback();
                    throw ex;
                }
            }

        }
    }
}
