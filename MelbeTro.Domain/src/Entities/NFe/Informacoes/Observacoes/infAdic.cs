/*
 * Holds additional invoice information: two free-text strings and a list of obsCont entries, each
 * written as its own <obsCont> element directly inside infAdic, with xCampo as an attribute and
 * xTexto as a child element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Observacoes
{
    /// <summary>
    /// Informações adicionais (grupo Z).
    /// </summary>
    public class infAdic
    {
        public string infAdFisco { get; set; }

        public string infCpl { get; set; }

        [XmlElement("obsCont")]
        public List<obsCont> obsCont { get; set; }
    }

    public class obsCont
    {
        [XmlAttribute]
        public string xCampo { get; set; }

        public string xTexto { get; set; }
    }
}
