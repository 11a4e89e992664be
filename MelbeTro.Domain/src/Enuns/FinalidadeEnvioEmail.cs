/*
 * Purpose of an outgoing e-mail: installment due, collection, NF-e, bank slip, promotion, general
 * or simple report, numbered 1 to 7 with none at 0.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum FinalidadeEnvioEmail
    {
        [Description("Vencimento Parcela")]
        VctoParcela = 1,
        [Description("Cobrança")]
        Cobranca = 2,
        [Description("Nfe")]
        Nfe = 3,
        [Description("Boleto")]
        Boleto = 4,
        [Description("Promoção")]
        Promocao = 5,
        [Description("Geral")]
        Geral = 6,
        [Description("Relatório simples (Excel, CSV ou PDF)")]
        RelatorioSimplesExcelCSVouPDF = 7
    }
}
