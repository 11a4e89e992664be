using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Protocolo
{
    /// <summary>
    /// Protocolo de recebimento da NF-e.
    /// </summary>
    [XmlRoot("protNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class protNFe
    {
        /// <summary>
        /// infProt starts filled, as the PDV sets its fields right after creating a protocol.
        /// </summary>
        public protNFe()
        {
            infProt = new infProt();
        }

        [XmlAttribute]
        public string versao { get; set; }

        public infProt infProt { get; set; }
    }

    public class infProt
    {
        [XmlAttribute]
        public string Id { get; set; }

        public TipoAmbiente? tpAmb { get; set; }

        public string verAplic { get; set; }

        public string chNFe { get; set; }

        [XmlIgnore]
        public DateTime dhRecbto { get; set; }

        /// <summary>
        /// dhRecbto as the layout writes it (AAAA-MM-DDThh:mm:ssTZD, no fraction of a second).
        /// </summary>
        [XmlElement("dhRecbto")]
        public string dhRecbtoXml
        {
            get { return dhRecbto.ToString("yyyy-MM-ddTHH:mm:sszzz"); }
            set { dhRecbto = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture).LocalDateTime; }
        }

        public string nProt { get; set; }

        public string digVal { get; set; }

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        [XmlElement("mensagens")]
        public List<MensagemSefaz> mensagens { get; set; }

        public bool ShouldSerializetpAmb() { return tpAmb.HasValue; }
    }

    /// <summary>
    /// Mensagem da SEFAZ ao emissor (código e texto), sent with some authorizations.
    /// </summary>
    public class MensagemSefaz
    {
        public string cMsg { get; set; }

        public string xMsg { get; set; }
    }
}
