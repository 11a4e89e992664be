/*
 * Maps the answers of the NF-e web services for XmlSerializer, one namespace per service: batch
 * authorization, service status, number voiding and situation query. Each answer carries cStat and
 * xMotivo as plain values and marks its optional values as nullable with ShouldSerialize methods.
 * Only retEnviNFe converts its receipt time into a DateTime; the other answers keep dhRecbto as
 * the text received. retConsSitNFe reuses protNFe and procEventoNFe from the protocol and event
 * namespaces.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Entities.NFe.Protocolo;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao
{
    /// <summary>
    /// Retorno do envio de lote de NF-e (NFeAutorizacao4). A synchronous answer carries the
    /// protocol of each document in protNFe.
    /// </summary>
    [XmlRoot("retEnviNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class retEnviNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        public TipoAmbiente? tpAmb { get; set; }

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public EstadoIBGE? cUF { get; set; }

        /// <summary>
        /// Excluded from the XML. The string property dhRecbtoXml below is what XmlSerializer reads
        /// and writes under the name dhRecbto.
        /// </summary>
        [XmlIgnore]
        public DateTime dhRecbto { get; set; }

        /// <summary>
        /// dhRecbto as the layout writes it (AAAA-MM-DDThh:mm:ssTZD, no fraction of a second).
        /// </summary>
        [XmlElement("dhRecbto")]
        public string dhRecbtoXml
        {
            // The zzz specifier writes the local machine's UTC offset, which matches the setter
            // turning the parsed instant into local time. For example, text 10:00:00-02:00 read on
            // a machine at -03:00 is kept as 09:00 local and written back as 09:00:00-03:00, the
            // same instant.
            get { return dhRecbto.ToString("yyyy-MM-ddTHH:mm:sszzz"); }
            // DateTimeOffset.Parse keeps the offset found in the text and assumes the local offset
            // when none is given. An empty or malformed string makes Parse throw while the answer
            // is being deserialized.
            set { dhRecbto = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture).LocalDateTime; }
        }

        /// <summary>
        /// Each protocol becomes a sibling protNFe element with no wrapper.
        /// </summary>
        [XmlElement("protNFe")]
        public List<protNFe> protNFe { get; set; }

        public bool ShouldSerializetpAmb() { return tpAmb.HasValue; }

        public bool ShouldSerializecUF() { return cUF.HasValue; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Servicos.Status
{
    /// <summary>
    /// Retorno da consulta do status do serviço (NFeStatusServico4).
    /// </summary>
    [XmlRoot("retConsStatServ", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class retConsStatServ
    {
        [XmlAttribute]
        public string versao { get; set; }

        public TipoAmbiente? tpAmb { get; set; }

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public EstadoIBGE? cUF { get; set; }

        /// <summary>
        /// Kept as received text. Unlike in retEnviNFe, no conversion happens.
        /// </summary>
        public string dhRecbto { get; set; }

        public bool ShouldSerializetpAmb() { return tpAmb.HasValue; }

        public bool ShouldSerializecUF() { return cUF.HasValue; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Servicos.Inutilizacao
{
    /// <summary>
    /// Retorno do pedido de inutilização de numeração (NFeInutilizacao4).
    /// </summary>
    [XmlRoot("retInutNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class retInutNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        /// <summary>
        /// The answer's content sits under infInut, and versao is the only value at the root.
        /// </summary>
        public infInutRet infInut { get; set; }
    }

    public class infInutRet
    {
        [XmlAttribute]
        public string Id { get; set; }

        public TipoAmbiente? tpAmb { get; set; }

        public string verAplic { get; set; }

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public EstadoIBGE? cUF { get; set; }

        public string ano { get; set; }

        public string CNPJ { get; set; }

        /// <summary>
        /// mod, serie and the number range are nullable, so an answer without them is not written
        /// back with nil elements.
        /// </summary>
        public ModeloDocumentoNFe? mod { get; set; }

        public int? serie { get; set; }

        public long? nNFIni { get; set; }

        public long? nNFFin { get; set; }

        public string dhRecbto { get; set; }

        public string nProt { get; set; }

        public bool ShouldSerializemod() { return mod.HasValue; }

        public bool ShouldSerializeserie() { return serie.HasValue; }

        public bool ShouldSerializenNFIni() { return nNFIni.HasValue; }

        public bool ShouldSerializenNFFin() { return nNFFin.HasValue; }

        public bool ShouldSerializetpAmb() { return tpAmb.HasValue; }

        public bool ShouldSerializecUF() { return cUF.HasValue; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Servicos.Consulta
{
    using MelbeTro.Domain.Entities.NFe.Servicos.Evento;

    /// <summary>
    /// Retorno da consulta da situação da NF-e (NFeConsultaProtocolo4): the authorization
    /// protocol and the events registered for the key.
    /// </summary>
    [XmlRoot("retConsSitNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class retConsSitNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public string chNFe { get; set; }

        /// <summary>
        /// A single protocol, unlike the list in retEnviNFe. It is null when the answer has no
        /// protNFe element.
        /// </summary>
        public protNFe protNFe { get; set; }

        /// <summary>
        /// Every event registered for the key appears as its own procEventoNFe element.
        /// </summary>
        [XmlElement("procEventoNFe")]
        public List<procEventoNFe> procEventoNFe { get; set; }
    }
}
