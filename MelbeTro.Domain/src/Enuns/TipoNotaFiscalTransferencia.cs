/*
 * Transfer invoice state: pending (0, the default) or transferred (1).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoNotaFiscalTransferencia
    {
        [Description("Pendente")]
        Pendente = 0,

        [Description("Transferido")]
        Transferido = 1
    }
}
