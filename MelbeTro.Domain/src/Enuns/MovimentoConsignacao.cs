/*
 * Consignment stock movement, numbered 1 to 3: goods going out, coming back, or being sold.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum MovimentoConsignacao
    {
        [Description("Saída")]
        Saida = 1,
        [Description("Retorno")]
        Retorno = 2,
        [Description("Venda")]
        Venda = 3
    }
}
