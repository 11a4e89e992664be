/*
 * Final-consumer flag: cfNao is 0 and is written "0", and cfConsumidorFinal is 1 and is written
 * "1".
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum ConsumidorFinal
    {
        [XmlEnum("0")]
        [Description("Não")]
        cfNao,
        [XmlEnum("1")]
        [Description("Sim")]
        cfConsumidorFinal
    }
}
