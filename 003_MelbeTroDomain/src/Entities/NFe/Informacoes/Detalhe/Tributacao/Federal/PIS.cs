using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// Grupo PIS do item: holds one of the CST groups below.
    /// </summary>
    public class PIS
    {
        [XmlElement("PISAliq", typeof(PISAliq))]
        [XmlElement("PISQtde", typeof(PISQtde))]
        [XmlElement("PISNT", typeof(PISNT))]
        [XmlElement("PISOutr", typeof(PISOutr))]
        public PISBasico TipoPIS { get; set; }
    }

    /// <summary>
    /// Base of the PIS groups; CST leads each of them.
    /// </summary>
    public abstract class PISBasico
    {
        public CSTPIS CST { get; set; }
    }

    /// <summary>
    /// PIS tributado pela alíquota.
    /// </summary>
    public class PISAliq : PISBasico
    {
        public decimal vBC { get; set; }

        public decimal pPIS { get; set; }

        public decimal vPIS { get; set; }
    }

    /// <summary>
    /// PIS tributado por quantidade.
    /// </summary>
    public class PISQtde : PISBasico
    {
        public decimal qBCProd { get; set; }

        public decimal vAliqProd { get; set; }

        public decimal vPIS { get; set; }
    }

    /// <summary>
    /// PIS não tributado (CST 04 a 09).
    /// </summary>
    public class PISNT : PISBasico
    {
    }

    /// <summary>
    /// PIS outras operações.
    /// </summary>
    public class PISOutr : PISBasico
    {
        public decimal? vBC { get; set; }

        public decimal? pPIS { get; set; }

        public decimal? qBCProd { get; set; }

        public decimal? vAliqProd { get; set; }

        public decimal vPIS { get; set; }

        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepPIS() { return pPIS.HasValue; }

        public bool ShouldSerializeqBCProd() { return qBCProd.HasValue; }

        public bool ShouldSerializevAliqProd() { return vAliqProd.HasValue; }
    }
}
