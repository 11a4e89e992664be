/*
 * Which price to use: none (0, the default), sale price, last purchase cost or average cost.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoPrecoUtilizar
    {
        [Description("Não Considerar")]
        NaoConsiderar = 0,

        [Description("Preço de Venda")]
        PrecoVenda = 1,

        [Description("Custo da Última Compra")]
        PrecoCustoAtual = 2,

        [Description("Custo Médio")]
        PrecoCustoMedio = 3
    }
}
