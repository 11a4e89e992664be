/*
 * Lists cash movement operations such as sale, instalment receipt, opening, expense, transfer and
 * cancellation, each stored as its int value.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum OperacaoMovimentoCaixa
    {
        Venda = 1,
        BaixaParcelaReceber = 2,
        AberturaCaixa = 3,
        EntradaAvulsa = 4,
        SaidaDespesa = 5,
        TransferenciaEntreContas = 6,
        Cancelamento = 7,
        TransferenciaContaEntrada = 12,
        TransferenciaContaSaida = 12,
        AutoTransferencia = 10,
        Lancto = 11,
        LANCAMENTOMANUAL = 12,
        Dinheiro = 13
    }
}
