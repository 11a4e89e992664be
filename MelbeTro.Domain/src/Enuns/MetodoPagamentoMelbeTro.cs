/*
 * Two payment methods with display labels: bank slip (1) or credit card (2).
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum MetodoPagamentoMelbeTro
    {
        [Description("Boleto")]
        Boleto = 1,
        [Description("Cartão de crédito")]
        CartaoCredito = 2
    }
}
