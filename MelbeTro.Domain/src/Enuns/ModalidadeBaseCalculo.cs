/*
 * Ways the tax calculation base is set: percentage margin, list price, maximum price or operation
 * value. XmlSerializer writes each one as its single digit.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum ModalidadeBaseCalculo
    {
        [XmlEnum("0"), Description("Margem Valor Agregado (%)")]
        MargemValorAgregado = 0,
        [XmlEnum("1"), Description("Pauta (valor)")]
        Pauta = 1,
        [XmlEnum("2"), Description("Preço tabelado máximo (valor)")]
        PrecoTabeladoMaximo = 2,
        [XmlEnum("3"), Description("Valor da operação")]
        ValorOperacao = 3
    }
}
