using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Venda is 0, so an unset note type reads as Venda. Outros is the last value, 6.
    /// </summary>
    public enum TipoNota
    {
        [Description("Venda")]
        Venda = 0,

        [Description("Compra")]
        Compra = 1,

        [Description("Transferência")]
        Transferencia = 2,

        [Description("Débito/Crédito")]
        DebitoCredito = 3,

        [Description("Devolução")]
        Devolucao = 4,

        [Description("Estorno")]
        Estorno = 5,

        [Description("Outros")]
        Outros = 6
    }
}
