/*
 * Contract status, numbered 1 to 4 with no zero member: active, suspended, cancelled or ended.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusContrato
    {
        [Description("Ativo")]
        Ativo = 1,
        [Description("Suspenso")]
        Suspenso = 2,
        [Description("Cancelado")]
        Cancelado = 3,
        [Description("Encerrado")]
        Encerrado = 4
    }
}
