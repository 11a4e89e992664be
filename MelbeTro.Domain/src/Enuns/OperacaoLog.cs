/*
 * Direction of a logged movement: entry (1) or exit (2).
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum OperacaoLog
    {
        [Description("Entrada")]
        Entrada = 1,
        [Description("Saída")]
        Saida = 2
    }
}
