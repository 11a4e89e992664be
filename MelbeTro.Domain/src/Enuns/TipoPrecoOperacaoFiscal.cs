using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Price that a fiscal operation (OperacaoFiscal.ope_tipoprecoutilizar) puts on the product's price lists.
    /// </summary>
    public enum TipoPrecoOperacaoFiscal
    {
        [Description("Preço do Produto")]
        PrecoProduto = 0,

        [Description("Último Custo da Operação")]
        UltimoCustoOperacao = 1,

        [Description("Último Custo de Devolução")]
        ultimoCustoDevolucao = 2
    }
}
