using System.Xml.Serialization;
using MelbeTro.Domain.Entities.NFe.Assinatura;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Protocolo;

namespace MelbeTro.Domain.Entities.NFe
{
    /// <summary>
    /// Nota Fiscal eletrônica (modelos 55 e 65), layout 4.00. The Signature element is kept as
    /// it was read or written by the signer, so a signed document round-trips unchanged.
    /// </summary>
    [XmlRoot("NFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class NFe
    {
        public infNFe infNFe { get; set; }

        public infNFeSupl infNFeSupl { get; set; }

        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public Signature Signature { get; set; }
    }

    /// <summary>
    /// Informações suplementares da NFC-e: QR-Code and the consultation URL.
    /// </summary>
    public class infNFeSupl
    {
        [XmlElement("qrCode")]
        public string _qrCode { get; set; }

        public string urlChave { get; set; }
    }

    /// <summary>
    /// NF-e com o protocolo de autorização (the document kept and sent to the recipient).
    /// </summary>
    [XmlRoot("nfeProc", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class nfeProc
    {
        [XmlAttribute]
        public string versao { get; set; }

        public NFe NFe { get; set; }

        public protNFe protNFe { get; set; }
    }
}
