/*
 * Lists unreconciled card receipts for a location and records the reconciliation a user submits
 * for them. ListarMovimentacao runs one raw SQL query and folds the rows into ConciliacaoCartaoDTO
 * groups, one per pair of bce_id and payment type, each holding detail lines. Groups of payment
 * type 3 also get the stored installment fee ranges. EfetuarConciliacao takes a dynamic payload
 * whose items carry bce_id, ctc_id, totals and marked detail lines. For each item it flags the
 * marked receipts as reconciled, stores one HistoricoConciliacaoCartao, and posts a
 * current-account entry for the gross total plus an exit for the fees, all within one UnitOfWork.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO.API;
using MovimentoContaCorrente = MelbeTro.Domain.DTO.API.MovimentoContaCorrente;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds no fields; each call creates its own contexts or unit of work, so calls share no
    /// state.
    /// </summary>
    public class ConciliacaoCartaoAppService : IConciliacaoCartaoAppService
    {
        /// <summary>
        /// Returns receipts for codigoLocal that are not yet reconciled and whose expected receipt
        /// date, compared as a date only, lies between dataInicial and dataFinal. When
        /// tipoMovimentacao is given, only that payment type is returned. The IQueryable wraps a
        /// list already loaded in memory, so any further LINQ runs in memory and not against the
        /// database.
        /// </summary>
        public IQueryable<ConciliacaoCartaoDTO> ListarMovimentacao(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, int? tipoMovimentacao = null)
        {
            // The order of these entries matches placeholders {0}, {1} and {2} in the SQL; the
            // optional type is appended fourth so it lines up with {3}.
            List<object> listaParametros = new List<object>();
            listaParametros.Add(codigoLocal);
            listaParametros.Add(dataInicial);
            listaParametros.Add(dataFinal);
            // Each repository gets its own new context, and both are only read from here.
            RepositoryBase<MovimentoConciliacaoCartaoDTO> repBase = new RepositoryBase<MovimentoConciliacaoCartaoDTO>(new MelbeTro.Data.Context.MelbeTroContext());
            RepositoryBase<TaxasCartaoCreditoParcelado> repBaseTaxasParcelas = new RepositoryBase<TaxasCartaoCreditoParcelado>(new MelbeTro.Data.Context.MelbeTroContext());
            // distinct drops duplicate rows. numeroParcelas counts the Parcelamento rows of the
            // receipt's payment condition and is 0 when the left join leaves cpg_id null. Banco,
            // FormaPagamento, NotaFiscal, SerieFiscal and CondicaoPagamento are left joins, so
            // their columns can be null. A receipt needs a BandeiraCartaoEmpresa and a
            // ContaCorrente to appear at all.
            var query = @"select distinct RecebimentoCartao.rcc_id,RecebimentoCartao.bce_id,BandeiraCartaoEmpresa.bnd_id,BandeiraCartaoEmpresa.bce_nomecredenciadora,BandeiraCartaoEmpresa.bce_taxapadraocredito,BandeiraCartaoEmpresa.bce_taxapadraodebito,Banco.ban_id,
                           RecebimentoCartao.rcc_valor,RecebimentoCartao.rcc_nsu,RecebimentoCartao.rcc_datalancamento,RecebimentoCartao.rcc_previsaorecebimento,
                           Banco.ban_descricao,ContaCorrente.ctc_id,ContaCorrente.ctc_numeroconta,ContaCorrente.ctc_numeroagencia,FormaPagamento.fpg_tipopagamento,NotaFiscal.ntf_numero,RecebimentoCartao.rcc_parcelarecebimento,
                           SerieFiscal.ser_serie, (select count(*) from parcelamento where Parcelamento.cpg_id = CondicaoPagamento.cpg_id) as numeroParcelas
                                from RecebimentoCartao
                                inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = RecebimentoCartao.bce_id)
                                inner join ContaCorrente on (BandeiraCartaoEmpresa.ctc_id = ContaCorrente.ctc_id)
                                left join Banco on (ContaCorrente.ban_id = Banco.ban_id)
                                left join FormaPagamento on (FormaPagamento.fpg_id = RecebimentoCartao.fpg_id)
                                left join NotaFiscal on (NotaFiscal.ntf_id = RecebimentoCartao.ntf_id)
                                left join SerieFiscal on (Notafiscal.ser_id = SerieFiscal.ser_id)
                                left join CondicaoPagamento on (RecebimentoCartao.cpg_id = CondicaoPagamento.cpg_id)
                           where RecebimentoCartao.loc_id = {0} and RecebimentoCartao.rcc_conciliado = false and cast(RecebimentoCartao.rcc_previsaorecebimento as date) between cast({1} as date) and cast({2} as date)";



            // Filtering on FormaPagamento in the WHERE clause also drops receipts with no payment
            // form, which the left join would otherwise keep.
            if (tipoMovimentacao != null)
            {
                listaParametros.Add(tipoMovimentacao);
                query += " and FormaPagamento.fpg_tipopagamento = {3} ";
            }

          // Runs the query once; everything below works on the loaded rows.
          List<MovimentoConciliacaoCartaoDTO> movimentosCartoes = repBase.ComandoSql(query, listaParametros).ToList();

          // Groups are keyed by the pair (bce_id, fpg_tipopagamento) and kept in order of first
          // appearance. Example: rows (5,1), (5,3), (5,1) give two groups: 5/1 with two details,
          // and 5/3 with one detail plus fee ranges.
          List<ConciliacaoCartaoDTO> movimentosAgrupadoPorCartao = new List<ConciliacaoCartaoDTO>();
          for (int i = 0; i < movimentosCartoes.Count; i++)
          {
                if (movimentosAgrupadoPorCartao.Count > 0)
                {
                    bool insereNovoCartao = false;
                    // A linear search over the existing groups; the first group that matches takes
                    // the row.
                    for (int j = 0; j < movimentosAgrupadoPorCartao.Count; j++)
                    {
                        if (movimentosAgrupadoPorCartao[j].bce_id == movimentosCartoes[i].bce_id && movimentosAgrupadoPorCartao[j].fpg_tipopagamento == movimentosCartoes[i].fpg_tipopagamento)
                        {
                            // Detail lines carry the per-receipt fields. Group-level fields such
                            // as bank, account and default rates come only from the first row of
                            // each group.
                            ConciliacaoCartaoDetalhamentoDTO novoDetalhe = new ConciliacaoCartaoDetalhamentoDTO();
                            novoDetalhe.rcc_datalancamento = movimentosCartoes[i].rcc_datalancamento;
                            novoDetalhe.rcc_id = movimentosCartoes[i].rcc_id;
                            novoDetalhe.rcc_nsu = movimentosCartoes[i].rcc_nsu;
                            novoDetalhe.ser_serie = movimentosCartoes[i].ser_serie;
                            novoDetalhe.numeroParcelas = movimentosCartoes[i].numeroParcelas;
                            novoDetalhe.rcc_parcelarecebimento = movimentosCartoes[i].rcc_parcelarecebimento;
                            novoDetalhe.ntf_numero = movimentosCartoes[i].ntf_numero;
                            novoDetalhe.rcc_valor = movimentosCartoes[i].rcc_valor;
                            novoDetalhe.rcc_previsaorecebimento = movimentosCartoes[i].rcc_previsaorecebimento;
                            movimentosAgrupadoPorCartao[j].ConciliacaoCartaoDetalhamento.Add(novoDetalhe);
                            insereNovoCartao = true;
                            // Stops the search once the row is placed, so one row never lands in
                            // two groups.
                            break;
                        }
                        else
                        {
                            // A new group is appended only after the last existing group has been
                            // checked without a match.
                            if (j == movimentosAgrupadoPorCartao.Count - 1 && insereNovoCartao == false)
                            {
                                // j + 1 equals Count before the Add below, so it is the index of
                                // the group about to be appended.
                                int indexAtual = j + 1;
                                ConciliacaoCartaoDTO mov = new ConciliacaoCartaoDTO();
                                mov.bce_id = movimentosCartoes[i].bce_id;
                                mov.ban_id = movimentosCartoes[i].ban_id;
                                mov.bnd_id = movimentosCartoes[i].bnd_id;
                                mov.ctc_id = movimentosCartoes[i].ctc_id;
                                mov.bce_nomecredenciadora = movimentosCartoes[i].bce_nomecredenciadora;
                                mov.fpg_tipopagamento = movimentosCartoes[i].fpg_tipopagamento;
                                mov.ctc_numeroagencia = movimentosCartoes[i].ctc_numeroagencia;
                                mov.ctc_numeroconta = movimentosCartoes[i].ctc_numeroconta;
                                mov.bce_taxapadraodebito = movimentosCartoes[i].bce_taxapadraodebito;
                                mov.bce_taxapadraocredito = movimentosCartoes[i].bce_taxapadraocredito;
                                mov.ctc_numeroconta = movimentosCartoes[i].ctc_numeroconta;
                                mov.ban_descricao = movimentosCartoes[i].ban_descricao;
                                movimentosAgrupadoPorCartao.Add(mov);

                                ConciliacaoCartaoDetalhamentoDTO novoDetalhe = new ConciliacaoCartaoDetalhamentoDTO();
                                novoDetalhe.rcc_datalancamento = movimentosCartoes[i].rcc_datalancamento;
                                novoDetalhe.rcc_id = movimentosCartoes[i].rcc_id;
                                novoDetalhe.rcc_nsu = movimentosCartoes[i].rcc_nsu;
                                novoDetalhe.ser_serie = movimentosCartoes[i].ser_serie;
                                novoDetalhe.numeroParcelas = movimentosCartoes[i].numeroParcelas;
                                novoDetalhe.rcc_parcelarecebimento = movimentosCartoes[i].rcc_parcelarecebimento;
                                novoDetalhe.ntf_numero = movimentosCartoes[i].ntf_numero;
                                novoDetalhe.rcc_valor = movimentosCartoes[i].rcc_valor;
                                novoDetalhe.rcc_previsaorecebimento = movimentosCartoes[i].rcc_previsaorecebimento;
                                movimentosAgrupadoPorCartao[indexAtual].ConciliacaoCartaoDetalhamento.Add(novoDetalhe);
                                // Fee ranges are loaded only when a group is created. Each type-3
                                // group therefore queries TaxasCartaoCreditoParcelado once, not
                                // once per receipt.
                                if (movimentosCartoes[i].fpg_tipopagamento == 3)
                                {
                                    // Copies every range stored for this bce_id, with its minimum
                                    // installment, maximum installment and rate.
                                    var parcelasTaxas = repBaseTaxasParcelas.Consultar(t => t.bce_id == mov.bce_id).ToList();
                                    foreach (TaxasCartaoCreditoParcelado taxaParcela in parcelasTaxas)
                                    {
                                        DadosTaxaCartaoCreditoParcelaDTO itemParcela = new DadosTaxaCartaoCreditoParcelaDTO();
                                        itemParcela.tcp_parcelamaxima = taxaParcela.tcp_parcelamaxima;
                                        itemParcela.tcp_parcelaminima = taxaParcela.tcp_parcelaminima;
                                        itemParcela.tcp_taxa = taxaParcela.tcp_taxa;

                                        movimentosAgrupadoPorCartao[indexAtual].DadosTaxaCartaoCreditoParcela.Add(itemParcela);
                                    }
                                }
                                insereNovoCartao = true;
                                // This break is required. The Add above raised Count, so
                                // continuing would reach the new group, match it and add the same
                                // detail a second time.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // First row: the first group is created directly, since the search loop has
                    // nothing to compare against.
                    ConciliacaoCartaoDTO mov = new ConciliacaoCartaoDTO();
                    mov.bce_id = movimentosCartoes[i].bce_id;
                    mov.ban_id = movimentosCartoes[i].ban_id;
                    mov.bnd_id = movimentosCartoes[i].bnd_id;
                    mov.ctc_id = movimentosCartoes[i].ctc_id;
                    mov.bce_nomecredenciadora = movimentosCartoes[i].bce_nomecredenciadora;
                    mov.fpg_tipopagamento = movimentosCartoes[i].fpg_tipopagamento;
                    mov.ctc_numeroagencia = movimentosCartoes[i].ctc_numeroagencia;
                    mov.ctc_numeroconta = movimentosCartoes[i].ctc_numeroconta;
                    mov.bce_taxapadraodebito = movimentosCartoes[i].bce_taxapadraodebito;
                    mov.bce_taxapadraocredito = movimentosCartoes[i].bce_taxapadraocredito;
                    mov.ctc_numeroconta = movimentosCartoes[i].ctc_numeroconta;
                    mov.ban_descricao = movimentosCartoes[i].ban_descricao;
                    movimentosAgrupadoPorCartao.Add(mov);
                    ConciliacaoCartaoDetalhamentoDTO novoDetalhe = new ConciliacaoCartaoDetalhamentoDTO();
                    novoDetalhe.rcc_datalancamento = movimentosCartoes[i].rcc_datalancamento;
                    novoDetalhe.rcc_id = movimentosCartoes[i].rcc_id;
                    novoDetalhe.rcc_nsu = movimentosCartoes[i].rcc_nsu;
                    novoDetalhe.ser_serie = movimentosCartoes[i].ser_serie;
                    novoDetalhe.numeroParcelas = movimentosCartoes[i].numeroParcelas;
                    novoDetalhe.rcc_parcelarecebimento = movimentosCartoes[i].rcc_parcelarecebimento;
                    novoDetalhe.ntf_numero = movimentosCartoes[i].ntf_numero;
                    novoDetalhe.rcc_valor = movimentosCartoes[i].rcc_valor;
                    novoDetalhe.rcc_previsaorecebimento = movimentosCartoes[i].rcc_previsaorecebimento;
                    // Index 0 is the group just added, because the list was empty.
                    movimentosAgrupadoPorCartao[0].ConciliacaoCartaoDetalhamento.Add(novoDetalhe);
                    if (movimentosCartoes[i].fpg_tipopagamento == 3)
                    {
                        var parcelasTaxas = repBaseTaxasParcelas.Consultar(t => t.bce_id == mov.bce_id).ToList();
                        foreach (TaxasCartaoCreditoParcelado taxaParcela in parcelasTaxas)
                        {
                            DadosTaxaCartaoCreditoParcelaDTO itemParcela = new DadosTaxaCartaoCreditoParcelaDTO();
                            itemParcela.tcp_parcelamaxima = taxaParcela.tcp_parcelamaxima;
                            itemParcela.tcp_parcelaminima = taxaParcela.tcp_parcelaminima;
                            itemParcela.tcp_taxa = taxaParcela.tcp_taxa;

                            movimentosAgrupadoPorCartao[0].DadosTaxaCartaoCreditoParcela.Add(itemParcela);
                        }
                    }
                }
          }
          return movimentosAgrupadoPorCartao.AsQueryable();
        }

        /// <summary>
        /// conciliacao is read dynamically. It needs listaMovimentacao, observacao, ctg_id and
        /// ctg_id_taxas. Each item needs bce_id, ctc_id, the six hcc_ totals, and
        /// conciliacaoCartaoDetalhamento with rcc_id and marcado. Casts to long or decimal throw at
        /// run time when a value cannot be converted, and that exception goes through the catch.
        /// Success returns true; failures surface as exceptions, never as false.
        /// </summary>
        public bool EfetuarConciliacao(dynamic conciliacao, long idUsuario, long codigoLocal)
        {

            // A single unit of work supplies the context shared by both repositories and the
            // account-movement service, and it is the context that the final Commit or Rollback
            // acts on.
            var unitOfWork = new MelbeTro.Data.UoW.UnitOfWork();
            try
            {
                var contexto = unitOfWork.contexto;
                HistoricoConciliacaoCartaoRepository repHistorico = new HistoricoConciliacaoCartaoRepository(contexto);
                RecebimentoCartaoRepository reRecebimentoCartao = new RecebimentoCartaoRepository(contexto);
                var moviimentoContaCorrenteAP = new MovimentoContaCorrenteAppService(contexto);
                for (int i = 0; conciliacao.listaMovimentacao.Count > i; i++)
                {
                    var bandeira = conciliacao.listaMovimentacao[i];
                    long idBandeiraAdmCartao = (long)bandeira.bce_id;
                    long usuarioMovimento = idUsuario;
                    DateTime datahoraMovimento = DateTime.Now;
                    // The totals are taken from the caller as given and are not recomputed from
                    // the receipts. The net totals are only stored in the history and are never
                    // used for the account movements.
                    decimal hcc_totalbrutodebito = (decimal)bandeira.hcc_totalbrutodebito;
                    decimal hcc_taxadebito = (decimal)bandeira.hcc_taxadebito;
                    decimal hcc_totalliquidodebito = (decimal)bandeira.hcc_totalliquidodebito;
                    decimal hcc_totalbrutocredito = (decimal)bandeira.hcc_totalbrutocredito;
                    decimal hcc_taxacredito = (decimal)bandeira.hcc_taxacredito;
                    decimal hcc_totalliquidocredito = (decimal)bandeira.hcc_totalliquidocredito;
                    string observacaoConciliacao = (string)conciliacao.observacao;
                    // One history record per group, holding that group's totals and the single
                    // observation for the whole submission.
                    var conciliacaoCartoes = new HistoricoConciliacaoCartao(idBandeiraAdmCartao, usuarioMovimento, datahoraMovimento, hcc_totalbrutodebito, hcc_taxadebito, hcc_totalliquidodebito, hcc_totalbrutocredito, hcc_taxacredito, hcc_totalliquidocredito, observacaoConciliacao);
                    conciliacaoCartoes.RecebimentosCartoes = new List<RecebimentoCartao>();
                    foreach (var movimento in bandeira.conciliacaoCartaoDetalhamento)
                    {
                        // Only detail items whose marcado equals true are reconciled. The others
                        // stay unreconciled and ListarMovimentacao will list them again.
                        if (movimento.marcado == true)
                        {
                            long rcc_id = (long)movimento.rcc_id;
                            // Each receipt is reloaded by id, flagged as reconciled and linked to
                            // the history, then saved and committed one at a time.
                            var cartaoBusca = reRecebimentoCartao.BuscarPorId(rcc_id);
                            cartaoBusca.SetRcc_conciliado(true);
                            conciliacaoCartoes.RecebimentosCartoes.Add(cartaoBusca);
                            reRecebimentoCartao.Editar(cartaoBusca);
                            reRecebimentoCartao.Commit();
                        }

                    }

                    // The history is inserted after its RecebimentosCartoes list is filled, so it
                    // carries every receipt reconciled for this group.
                    repHistorico.Inserir(conciliacaoCartoes);
                    repHistorico.Commit();
                    // The movement is booked on the group's current account (ctc_id) under the
                    // payload's category ctg_id; every reference field not needed here is left
                    // empty.
                    MovimentoContaCorrente mov = new MovimentoContaCorrente();
                    mov.mcc_datahora = DateTime.Now;
                    mov.ctc_id = (long)bandeira.ctc_id;

                    mov.ctg_id = conciliacao.ctg_id;
                    mov.tpd_id = null;
                    mov.orc_id = null;
                    mov.pes_id = null;
                    mov.prc_id = null;
                    mov.cpr_numerodocumento = "";
                    mov.mcc_valorjuros = null;
                    mov.mcc_valormulta = null;
                    mov.mcc_valordesconto = null;
                    mov.ntf_id = null;
                    mov.mcc_transferencia = null;
                    mov.nfp_id = null;
                    mov.mcc_quitadoantecipacao = false;
                    mov.anm_id = null;
                    mov.mcc_complemento = "Conciliação de cartões de Crédito (Recebimento Cartões)";
                    // The entry amount is gross credit plus gross debit. For example, 1000 credit
                    // and 500 debit post an entry of 1500.
                    mov.mcc_valor = conciliacaoCartoes.hcc_totalbrutocredito + conciliacaoCartoes.hcc_totalbrutodebito;
                    moviimentoContaCorrenteAP.RegistrarEntrada(codigoLocal, mov);

                    // Fees are posted as a separate exit only when their sum is positive. For
                    // example, a credit fee of 20 and a debit fee of 10 post an exit of 30, while
                    // zero fees post nothing.
                    decimal totalTaxas = conciliacaoCartoes.hcc_taxadebito + conciliacaoCartoes.hcc_taxacredito;
                    if (totalTaxas > 0)
                    {
                        // The same object is reused, so any field not reassigned here keeps the
                        // value set for the entry, including the date and the account.
                        mov.ctg_id = conciliacao.ctg_id_taxas;
                        mov.mcc_complemento = "Conciliação de cartões de Crédito (Pagamento Taxas Cartões)";
                        mov.mcc_valor = totalTaxas;
                        moviimentoContaCorrenteAP.RegistrarSaida(codigoLocal, mov);
                    }

                }

                // The final commit happens after all groups and is reached only if no step threw.
                unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                // Rolls back the shared unit of work, then rethrows so the caller gets the
                // original exception.
                unitOfWork.Rollback();
                throw;
            }
        }


    }
}
