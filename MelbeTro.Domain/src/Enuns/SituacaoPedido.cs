/*
 * Order billing status, from pending (1) through partially billed to fully billed (3).
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum SituacaoPedido
    {
        [Description("Pendente de faturamento")]
        PendenteFaturamento = 1,
        [Description("Faturado parcial")]
        FaturadoParcial = 2,
        [Description("Faturado")]
        Faturado = 3
    }
}
