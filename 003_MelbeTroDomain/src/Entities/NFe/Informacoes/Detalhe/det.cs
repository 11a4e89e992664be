using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe
{
    /// <summary>
    /// Detalhamento de um item da NF-e (grupo H).
    /// </summary>
    public class det
    {
        [XmlAttribute]
        public int nItem { get; set; }

        public prod prod { get; set; }

        public imposto imposto { get; set; }

        public impostoDevol impostoDevol { get; set; }

        public string infAdProd { get; set; }

        public decimal? vItem { get; set; }

        public bool ShouldSerializevItem() { return vItem.HasValue; }
    }

    /// <summary>
    /// Produto ou serviço do item (grupo I). pro_id and ProdutoGradeId are the product's and the
    /// grade's keys in the database and are not part of the layout.
    /// </summary>
    public class prod
    {
        [XmlIgnore]
        public long pro_id { get; set; }

        [XmlIgnore]
        public long? ProdutoGradeId { get; set; }

        public string cProd { get; set; }

        public string cEAN { get; set; }

        public string xProd { get; set; }

        public string NCM { get; set; }

        public string CEST { get; set; }

        public indEscala? indEscala { get; set; }

        public string CNPJFab { get; set; }

        public string EXTIPI { get; set; }

        public int CFOP { get; set; }

        public string uCom { get; set; }

        public decimal qCom { get; set; }

        public decimal vUnCom { get; set; }

        public decimal vProd { get; set; }

        public string cEANTrib { get; set; }

        public string uTrib { get; set; }

        public decimal qTrib { get; set; }

        public decimal vUnTrib { get; set; }

        public decimal? vFrete { get; set; }

        public decimal? vSeg { get; set; }

        public decimal? vDesc { get; set; }

        public decimal? vOutro { get; set; }

        public IndicadorTotal indTot { get; set; }

        public string xPed { get; set; }

        public int? nItemPed { get; set; }

        public string nFCI { get; set; }

        [XmlElement("rastro")]
        public List<rastro> rastro { get; set; }

        public bool ShouldSerializeindEscala() { return indEscala.HasValue; }

        public bool ShouldSerializevFrete() { return vFrete.HasValue; }

        public bool ShouldSerializevSeg() { return vSeg.HasValue; }

        public bool ShouldSerializevDesc() { return vDesc.HasValue; }

        public bool ShouldSerializevOutro() { return vOutro.HasValue; }

        public bool ShouldSerializenItemPed() { return nItemPed.HasValue; }
    }

    /// <summary>
    /// Rastreabilidade do produto (grupo I80). prl_id is the lot's key in the database and is not
    /// part of the layout.
    /// </summary>
    public class rastro
    {
        [XmlIgnore]
        public long prl_id { get; set; }

        public string nLote { get; set; }

        public decimal qLote { get; set; }

        [XmlElement(DataType = "date")]
        public DateTime dFab { get; set; }

        [XmlElement(DataType = "date")]
        public DateTime dVal { get; set; }
    }

    /// <summary>
    /// Informação do imposto devolvido (grupo UA).
    /// </summary>
    public class impostoDevol
    {
        public decimal pDevol { get; set; }

        public IPIDevolvido IPI { get; set; }
    }
}
