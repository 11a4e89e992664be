/*
 * Environment, either production or homologation; XmlEnum makes XmlSerializer write each one as
 * the digit 1 or 2.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoAmbiente
    {
        [XmlEnum("1")]
        [Description("Produção")]
        taProducao = 1,

        [XmlEnum("2")]
        [Description("Homologação")]
        taHomologacao = 2,
    }
}
