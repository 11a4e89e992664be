using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// Grupo COFINS do item: holds one of the CST groups below.
    /// </summary>
    public class COFINS
    {
        [XmlElement("COFINSAliq", typeof(COFINSAliq))]
        [XmlElement("COFINSQtde", typeof(COFINSQtde))]
        [XmlElement("COFINSNT", typeof(COFINSNT))]
        [XmlElement("COFINSOutr", typeof(COFINSOutr))]
        public COFINSBasico TipoCOFINS { get; set; }
    }

    /// <summary>
    /// Base of the COFINS groups; CST leads each of them.
    /// </summary>
    public abstract class COFINSBasico
    {
        public CSTCOFINS CST { get; set; }
    }

    /// <summary>
    /// COFINS tributado pela alíquota.
    /// </summary>
    public class COFINSAliq : COFINSBasico
    {
        public decimal vBC { get; set; }

        public decimal pCOFINS { get; set; }

        public decimal vCOFINS { get; set; }
    }

    /// <summary>
    /// COFINS tributado por quantidade.
    /// </summary>
    public class COFINSQtde : COFINSBasico
    {
        public decimal qBCProd { get; set; }

        public decimal vAliqProd { get; set; }

        public decimal vCOFINS { get; set; }
    }

    /// <summary>
    /// COFINS não tributado (CST 04 a 09).
    /// </summary>
    public class COFINSNT : COFINSBasico
    {
    }

    /// <summary>
    /// COFINS outras operações.
    /// </summary>
    public class COFINSOutr : COFINSBasico
    {
        public decimal? vBC { get; set; }

        public decimal? pCOFINS { get; set; }

        public decimal? qBCProd { get; set; }

        public decimal? vAliqProd { get; set; }

        public decimal vCOFINS { get; set; }

        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepCOFINS() { return pCOFINS.HasValue; }

        public bool ShouldSerializeqBCProd() { return qBCProd.HasValue; }

        public bool ShouldSerializevAliqProd() { return vAliqProd.HasValue; }
    }
}
