using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Row ids of the TipoOperacao table that the code picks by kind (OperacaoFiscal.tip_id); 1 is the sale.
    /// </summary>
    public enum TipoOperacaoFiscal
    {
        [Description("Compra")]
        Compra = 2
    }
}
