using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Servicos.DistribuicaoDFe
{
    /// <summary>
    /// Retorno da distribuição de DF-e de interesse (NFeDistribuicaoDFe). Each document comes
    /// zipped and in base 64 in a docZip element of loteDistDFeInt.
    /// </summary>
    [XmlRoot("retDistDFeInt", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class retDistDFeInt
    {
        [XmlAttribute]
        public string versao { get; set; }

        public TipoAmbiente? tpAmb { get; set; }

        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public string ultNSU { get; set; }

        public string maxNSU { get; set; }

        [XmlArray("loteDistDFeInt")]
        [XmlArrayItem("docZip")]
        public loteDistDFeInt[] loteDistDFeInt { get; set; }

        public bool ShouldSerializetpAmb() { return tpAmb.HasValue; }
    }

    /// <summary>
    /// One docZip: the schema of the document and its content, gzip in base 64.
    /// </summary>
    public class loteDistDFeInt
    {
        [XmlAttribute]
        public string NSU { get; set; }

        [XmlAttribute]
        public string schema { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Resumo de NF-e (schema resNFe) given by the distribution service.
    /// </summary>
    [XmlRoot("resNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class resNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        public string chNFe { get; set; }

        public string CNPJ { get; set; }

        public string CPF { get; set; }

        public string xNome { get; set; }

        public string IE { get; set; }

        public string dhEmi { get; set; }

        public int tpNF { get; set; }

        public decimal vNF { get; set; }

        public string dhRecbto { get; set; }

        public string nProt { get; set; }

        public int cSitNFe { get; set; }
    }

    /// <summary>
    /// Resumo de evento (schema resEvento) given by the distribution service.
    /// </summary>
    [XmlRoot("resEvento", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class resEvento
    {
        [XmlAttribute]
        public string versao { get; set; }

        public EstadoIBGE? cOrgao { get; set; }

        public string CNPJ { get; set; }

        public string CPF { get; set; }

        public string chNFe { get; set; }

        public string dhEvento { get; set; }

        public int tpEvento { get; set; }

        public int nSeqEvento { get; set; }

        public string dhRecbto { get; set; }

        public string nProt { get; set; }

        public bool ShouldSerializecOrgao() { return cOrgao.HasValue; }
    }
}
