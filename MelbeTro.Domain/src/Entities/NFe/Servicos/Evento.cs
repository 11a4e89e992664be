/*
 * Maps the NF-e event messages for XmlSerializer. evento is the signed request, retEnvEvento is
 * the answer to a batch of events, and procEventoNFe joins one request with its answer. The
 * request and the answer each have their own infEvento class because their content differs. In
 * infEventoEnv, tpAmb and cOrgao are required and always written; in infEventoRet they are
 * nullable and left out when absent. Dates travel as strings, so the caller produces and reads
 * their format.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Entities.NFe.Assinatura;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Servicos.Evento
{
    /// <summary>
    /// Evento da NF-e (cancelamento, carta de correção, manifestação do destinatário).
    /// </summary>
    [XmlRoot("evento", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class evento
    {
        [XmlAttribute]
        public string versao { get; set; }

        public infEventoEnv infEvento { get; set; }

        /// <summary>
        /// The Signature element is written in the XML-DSig namespace, while its parent stays in
        /// the NF-e namespace given by XmlRoot.
        /// </summary>
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public Signature Signature { get; set; }
    }

    public class infEventoEnv
    {
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// Non-nullable enum, so cOrgao and tpAmb are always written in a request.
        /// </summary>
        public EstadoIBGE cOrgao { get; set; }

        public TipoAmbiente tpAmb { get; set; }

        public string CNPJ { get; set; }

        public string CPF { get; set; }

        public string chNFe { get; set; }

        /// <summary>
        /// Kept as text. No parsing or formatting happens here, so the string is sent exactly as
        /// the caller builds it.
        /// </summary>
        public string dhEvento { get; set; }

        /// <summary>
        /// Plain ints, written as numbers even when 0 if never set.
        /// </summary>
        public int tpEvento { get; set; }

        public int nSeqEvento { get; set; }

        public string verEvento { get; set; }

        public detEvento detEvento { get; set; }
    }

    /// <summary>
    /// Detalhe do evento: nProt and xJust for a cancellation, xCorrecao for a correction letter.
    /// </summary>
    public class detEvento
    {
        /// <summary>
        /// One class serves every event type. String properties left null are not written, so only
        /// the fields a given event fills appear in the XML.
        /// </summary>
        [XmlAttribute]
        public string versao { get; set; }

        public string nProt { get; set; }

        public string xJust { get; set; }

        public string xCorrecao { get; set; }
    }

    /// <summary>
    /// Retorno do envio de eventos (NFeRecepcaoEvento4).
    /// </summary>
    [XmlRoot("retEnvEvento", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class retEnvEvento
    {
        [XmlAttribute]
        public string versao { get; set; }

        public TipoAmbiente? tpAmb { get; set; }

        public EstadoIBGE? cOrgao { get; set; }

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        /// <summary>
        /// Each returned event becomes its own retEvento element at this level, with no wrapper.
        /// </summary>
        [XmlElement("retEvento")]
        public List<retEvento> retEvento { get; set; }

        /// <summary>
        /// Optional in the answer: tpAmb and cOrgao are left out when null instead of being written
        /// as nil.
        /// </summary>
        public bool ShouldSerializetpAmb() { return tpAmb.HasValue; }

        public bool ShouldSerializecOrgao() { return cOrgao.HasValue; }
    }

    public class retEvento
    {
        [XmlAttribute]
        public string versao { get; set; }

        public infEventoRet infEvento { get; set; }
    }

    public class infEventoRet
    {
        [XmlAttribute]
        public string Id { get; set; }

        public TipoAmbiente? tpAmb { get; set; }

        public string verAplic { get; set; }

        public EstadoIBGE? cOrgao { get; set; }

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public string chNFe { get; set; }

        public int tpEvento { get; set; }

        public string xEvento { get; set; }

        public int nSeqEvento { get; set; }

        /// <summary>
        /// The registration time stays as the text received, with no conversion.
        /// </summary>
        public string dhRegEvento { get; set; }

        public string nProt { get; set; }

        public bool ShouldSerializetpAmb() { return tpAmb.HasValue; }

        public bool ShouldSerializecOrgao() { return cOrgao.HasValue; }
    }

    /// <summary>
    /// Evento com o seu registro (the document kept for an event).
    /// </summary>
    [XmlRoot("procEventoNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class procEventoNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        /// <summary>
        /// Holds the sent evento and its retEvento side by side. This class does not check that
        /// they refer to the same key or sequence number.
        /// </summary>
        public evento evento { get; set; }

        public retEvento retEvento { get; set; }
    }
}
