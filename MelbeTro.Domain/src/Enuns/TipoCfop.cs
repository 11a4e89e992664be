/*
 * CFOP operation kinds numbered 0 to 6: sale, purchase, their returns, outgoing and incoming
 * transfers, and other. Venda is 0, the default for an unset value.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoCfop
    {
        [Description("Venda")]
        Venda = 0,

        [Description("Compra")]
        Compra = 1,

        [Description("Devolução venda")]
        DevolucaoVenda = 2,

        [Description("Devolução compra")]
        DevolucaoCompra = 3,

        [Description("Transferência saída")]
        TransferenciaSaida = 4,

        [Description("Transferência entrada")]
        TransferenciaEntrada = 5,

        [Description("Outros")]
        Outros = 6
    }
}
