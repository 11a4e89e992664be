/*
 * Status of a conditional sale, numbered 1 to 5: pending, awaiting delivery, completed, cancelled,
 * or order.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum SituacaoVendaCondicional
    {
        [Description("Pendente")]
        Pendente = 1,
        [Description("Aguardando entrega")]
        AguardandoEntrega = 2,
        [Description("Concluída")]
        Concluida = 3,
        [Description("Cancelada")]
        Cancelada = 4,
        [Description("Pedido")]
        Pedido = 5
    }
}
