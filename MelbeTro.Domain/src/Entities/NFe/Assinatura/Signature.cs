using System.Xml;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Entities.NFe.Assinatura
{
    /// <summary>
    /// Assinatura digital XMLDSig (Signature) of an NF-e or event. Its child elements are kept
    /// exactly as SignedXml produced them, so the signature stays valid when it is written back.
    /// </summary>
    [XmlRoot("Signature", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class Signature
    {
        [XmlAnyElement]
        public XmlElement[] Elementos { get; set; }
    }
}
