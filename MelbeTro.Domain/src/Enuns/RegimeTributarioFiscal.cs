/*
 * Tax regime as written in fiscal XML, coded 1 to 3: Simples Nacional, Simples over the revenue
 * sublimit, or normal regime.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum RegimeTributarioFiscal
    {
        [XmlEnum("1"), Description("Simples Nacional")]
        SimplesNacional = 1,
        [XmlEnum("2"), Description("Simples Nacional - excesso de sublimite de receita bruta")]
        SimplesNacionalExcessoSublimite = 2,
        [XmlEnum("3"), Description("Regime normal")]
        RegimeNormal = 3
    }
}
