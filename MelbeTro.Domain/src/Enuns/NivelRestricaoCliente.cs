/*
 * Severity of a customer restriction: a warning (1) or a block (2).
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum NivelRestricaoCliente
    {
        [Description("Alerta")]
        Alerta = 1,
        [Description("Bloqueio")]
        Bloqueio = 2
    }
}
