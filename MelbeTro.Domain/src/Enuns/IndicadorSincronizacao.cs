using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// indSinc do lote de NF-e: síncrono devolve o protocolo na própria resposta.
    /// </summary>
    public enum IndicadorSincronizacao
    {
        [XmlEnum("0"), Description("Assíncrono")]
        Assincrono = 0,
        [XmlEnum("1"), Description("Síncrono")]
        Sincrono = 1
    }
}
