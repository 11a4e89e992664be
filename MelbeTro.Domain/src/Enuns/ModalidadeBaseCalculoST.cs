/*
 * Ways the substitution-tax calculation base is set, numbered 0 to 6. XmlSerializer writes each
 * one as that digit.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum ModalidadeBaseCalculoST
    {
        [XmlEnum("0"), Description("Preço tabelado ou máximo sugerido")]
        PrecoTabelado = 0,
        [XmlEnum("1"), Description("Lista negativa (valor)")]
        ListaNegativa = 1,
        [XmlEnum("2"), Description("Lista positiva (valor)")]
        ListaPositiva = 2,
        [XmlEnum("3"), Description("Lista neutra (valor)")]
        ListaNeutra = 3,
        /// <summary>
        /// Margin is 4 here but 0 in ModalidadeBaseCalculo, so casting a value from one enum to the
        /// other changes its meaning.
        /// </summary>
        [XmlEnum("4"), Description("Margem Valor Agregado (%)")]
        MargemValorAgregado = 4,
        [XmlEnum("5"), Description("Pauta (valor)")]
        Pauta = 5,
        [XmlEnum("6"), Description("Valor da operação")]
        ValorOperacao = 6
    }
}
