/*
 * Pre-sale states numbered 0 to 2; Pendente is 0, the default for an unset value.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusPreVenda
    {
        [Description("Pendente")]
        Pendente = 0,

        [Description("Venda Realizada")]
        VendaRealizada = 1,

        [Description("Cancelada")]
        Cancelada = 2
    }
}
