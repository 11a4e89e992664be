using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Venda is 0, so an unset note type reads as Venda. Outros is 6; the document kinds that
    /// the invoice list names (consumer NFC-e, print-only, rural producer) follow it.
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
        Outros = 6,

        [Description("Nota Consumidor (NFC-e)")]
        Consumidor = 7,

        [Description("Nenhuma NF-e (somente impressão)")]
        NenhumaNfe = 8,

        [Description("Nota de Produtor Rural")]
        Produtor = 9
    }
}
