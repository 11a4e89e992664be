/*
 * Records payments or receipts for a batch of instalments given as dynamic objects, each becoming
 * one current-account movement. All repositories here share one new MelbeTroContext, so each
 * Commit persists work done through that context. For every item the movement is inserted and
 * committed, the linked instalment's status is recomputed from its non-reversed movements, and the
 * account balance is recalculated from the payment date. It returns false only when the batch is
 * empty.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        public bool EfetuarPagamentoRecebimento(long codigoLocal, dynamic parcelas)
        {

            var contextNovo = new MelbeTroContext();
            var _contacorrente_contextNovo = new ContaCorrenteAppService(contextNovo);
            var _repMovContaCorrenteNovo = new MovimentoContaCorrenteRepository(contextNovo);
            var _parcelaRepNovo = new ParcelaRepository(contextNovo);

            // An empty batch writes nothing and reports false.
            if (parcelas.Count > 0)
            {

                foreach (var parcela in parcelas)
                {
                    // ToLocalTime treats a value of unspecified kind as UTC before converting it.
                    DateTime dataPreenchida = Convert.ToDateTime(parcela.dataPagamentoRecebimento).ToLocalTime();

                    int tipoMovimentacao;
                    // Only the value 1 gives an additions movement; every other value, including
                    // null, gives a deductions movement.
                    if (parcela.cpr_pagarreceber == 1)
                        tipoMovimentacao = (int)TipoMovimentacaoFinanceira.OutrosResultadosAdicionais;
                    else
                        tipoMovimentacao = (int)TipoMovimentacaoFinanceira.OutrosResultadosDeducoes;


                    long? codigoParcela = (long?)parcela.prc_id;

                    // Missing fine, interest or discount counts as zero here, but the constructor
                    // below still receives the original nullable values.
                    decimal multa = ((decimal?)parcela.mcc_valormulta).HasValue ? (decimal)parcela.mcc_valormulta : 0;
                    decimal juros = ((decimal?)parcela.mcc_valorjuros).HasValue ? (decimal)parcela.mcc_valorjuros : 0;
                    decimal desconto = ((decimal?)parcela.mcc_valordesconto).HasValue ? (decimal)parcela.mcc_valordesconto : 0;
                    // The stored amount adds the discount and subtracts fine plus interest: a
                    // value of 100 with discount 5, fine 2 and interest 3 gives 100 + 5 − 5 = 100.
                    decimal valorRetorno = (decimal)parcela.mcc_valor + desconto - (multa + juros);

                    var movimentoContaCorrente = new MovimentoContaCorrente(
                        (long)parcela.ctc_id,
                        codigoLocal,
                        (long?)parcela.ctg_id,
                        null,
                        (long)parcela.pes_id,
                        codigoParcela,
                        dataPreenchida,
                        valorRetorno,
                        (decimal?)parcela.mcc_valorjuros, (decimal?)parcela.mcc_valormulta, (decimal?)parcela.mcc_valordesconto,
                        (string)parcela.mcc_complemento,
                        (TipoMovimentacaoFinanceira)tipoMovimentacao,
                        false,
                        (string)parcela.cpr_numerodocumento,
                        (long?)parcela.ntf_id,
                        integra_contabil: false
                    );

                    _repMovContaCorrenteNovo.Inserir(movimentoContaCorrente);
                    // Committing before the query below lets the sum include this new movement.
                    _repMovContaCorrenteNovo.Commit();

                    //ATUALIZA O STATUS DA PARCELA
                    if (codigoParcela != null)
                    {
                        var movimentos = _repMovContaCorrenteNovo.Consultar(cc => cc.prc_id == codigoParcela && cc.mcc_estornado == false).ToList();
                        decimal valorPagamentoRecebimento = 0;
                        foreach (var m in movimentos)
                        {
                            valorPagamentoRecebimento += m.mcc_valor;
                        }
                        //obtem a parcela
                        var parcelaBase = _parcelaRepNovo.BuscarPorId((long)codigoParcela);
                        // The comparison is exact, so any total above or below the instalment
                        // value leaves it open.
                        if (valorPagamentoRecebimento == parcelaBase.prc_valor)
                            _parcela.EditarStatusParcela((long)codigoParcela, StatusParcela.Liquidada);
                        else
                            _parcela.EditarStatusParcela((long)codigoParcela, StatusParcela.ParcelaAberta);
                    }

                    // Runs for every item, whether or not it is linked to an instalment.
                    _contacorrente_contextNovo.removerSaldoContaCorrente((long)parcela.ctc_id, dataPreenchida);
                }
                return true;
            }
            return false;
        }

    }
}
