using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Arquivo xsd no caminho "\Gestor2305.git\Produtos\webservice_nfe\RTC_052_XML_v1.30"
    /// Foi necessário detalhar o enum por causa do trecho com a palavra "type".
    /// </summary>
    public enum CSTIS
    {
        /// <summary>
        /// This is the only member; being 0, it is also the default and is written as "000".
        /// </summary>
        [XmlEnum("000")]
        [Description("Tributada integralmente")]
        Is000 = 0
    }
}
