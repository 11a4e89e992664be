/*
 * Describes one item of the invoice: det carries the item number as an XML attribute and nests
 * prod, imposto and impostoDevol, and prod nests a list of rastro lots. Money, quantities and unit
 * prices go through ValorHelper.Arredondar on set and on get, with 2, 3, 4 or 10 depending on the
 * field, so a value read back has been processed as it was stored. Database keys marked XmlIgnore
 * travel with the objects but never reach the XML. Nullable fields are paired with ShouldSerialize
 * methods, so unfilled ones are omitted.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe
{
    /// <summary>
    /// Detalhamento de um item da NF-e (grupo H).
    /// </summary>
    public class det
    {
        private decimal? _vItem;

        /// <summary>
        /// Written as an nItem attribute on the &lt;det&gt; element rather than as a child element.
        /// </summary>
        [XmlAttribute]
        public int nItem { get; set; }

        public prod prod { get; set; }

        public imposto imposto { get; set; }

        /// <summary>
        /// A null impostoDevol, like a null prod or imposto, writes no element.
        /// </summary>
        public impostoDevol impostoDevol { get; set; }

        public string infAdProd { get; set; }

        public decimal? vItem
        {
            get { return ValorHelper.Arredondar(this._vItem, 2); }
            set { this._vItem = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// When vItem is null this returns false and &lt;vItem&gt; is left out.
        /// </summary>
        public bool ShouldSerializevItem() { return vItem.HasValue; }
    }

    /// <summary>
    /// Produto ou serviço do item (grupo I). pro_id and ProdutoGradeId are the product's and the
    /// grade's keys in the database and are not part of the layout.
    /// </summary>
    public class prod
    {
        /// <summary>
        /// The five nullable fields are optional elements, each with a ShouldSerialize method. The
        /// others are always written.
        /// </summary>
        private decimal _qCom;
        private decimal _vUnCom;
        private decimal _vProd;
        private decimal _qTrib;
        private decimal _vUnTrib;
        private decimal? _vFrete;
        private decimal? _vSeg;
        private decimal? _vDesc;
        private decimal? _vOutro;

        /// <summary>
        /// XmlIgnore keeps pro_id and ProdutoGradeId out of both writing and reading, so an object
        /// read back from XML has pro_id 0 and ProdutoGradeId null.
        /// </summary>
        [XmlIgnore]
        public long pro_id { get; set; }

        [XmlIgnore]
        public long? ProdutoGradeId { get; set; }

        public string cProd { get; set; }

        public string cEAN { get; set; }

        public string xProd { get; set; }

        public string NCM { get; set; }

        public string CEST { get; set; }

        /// <summary>
        /// A nullable enum: when it is null, ShouldSerializeindEscala returns false and the element
        /// is left out.
        /// </summary>
        public indEscala? indEscala { get; set; }

        public string CNPJFab { get; set; }

        public string EXTIPI { get; set; }

        /// <summary>
        /// A non-nullable int, so CFOP is always written, 0 included.
        /// </summary>
        public int CFOP { get; set; }

        public string uCom { get; set; }

        public decimal qCom
        {
            get { return ValorHelper.Arredondar(this._qCom, 4); }
            set { this._qCom = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vUnCom
        {
            // Unit prices use 10, the widest precision in this file, against 4 for quantities and
            // 2 for totals. vProd is not computed from qCom and vUnCom here, so the caller keeps
            // them consistent.
            get { return ValorHelper.Arredondar(this._vUnCom, 10); }
            set { this._vUnCom = ValorHelper.Arredondar(value, 10); }
        }

        public decimal vProd
        {
            get { return ValorHelper.Arredondar(this._vProd, 2); }
            set { this._vProd = ValorHelper.Arredondar(value, 2); }
        }

        public string cEANTrib { get; set; }

        public string uTrib { get; set; }

        public decimal qTrib
        {
            // The taxable quantity and unit price mirror qCom and vUnCom with the same 4 and 10,
            // but are stored on their own.
            get { return ValorHelper.Arredondar(this._qTrib, 4); }
            set { this._qTrib = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vUnTrib
        {
            get { return ValorHelper.Arredondar(this._vUnTrib, 10); }
            set { this._vUnTrib = ValorHelper.Arredondar(value, 10); }
        }

        public decimal? vFrete
        {
            get { return ValorHelper.Arredondar(this._vFrete, 2); }
            set { this._vFrete = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vSeg
        {
            get { return ValorHelper.Arredondar(this._vSeg, 2); }
            set { this._vSeg = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vDesc
        {
            get { return ValorHelper.Arredondar(this._vDesc, 2); }
            set { this._vDesc = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vOutro
        {
            get { return ValorHelper.Arredondar(this._vOutro, 2); }
            set { this._vOutro = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Not nullable, so it is always written.
        /// </summary>
        public IndicadorTotal indTot { get; set; }

        public string xPed { get; set; }

        public int? nItemPed { get; set; }

        public string nFCI { get; set; }

        /// <summary>
        /// Each rastro in the list is written as its own &lt;rastro&gt; element directly inside
        /// &lt;prod&gt;, with no wrapper. A null or empty list writes nothing.
        /// </summary>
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
        private decimal _qLote;

        /// <summary>
        /// XmlIgnore keeps the lot key out of the XML. After reading it stays 0.
        /// </summary>
        [XmlIgnore]
        public long prl_id { get; set; }

        public string nLote { get; set; }

        public decimal qLote
        {
            // The lot quantity uses 3, unlike the 4 used for quantities in prod.
            get { return ValorHelper.Arredondar(this._qLote, 3); }
            set { this._qLote = ValorHelper.Arredondar(value, 3); }
        }

        /// <summary>
        /// DataType date writes only the date part in yyyy-MM-dd form, dropping any time of day.
        /// dFab and dVal are non-nullable and always written, DateTime.MinValue included when they
        /// are unset.
        /// </summary>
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
        private decimal _pDevol;

        public decimal pDevol
        {
            // The percentage uses 2 here, unlike the 4 used for rates in the tax groups.
            get { return ValorHelper.Arredondar(this._pDevol, 2); }
            set { this._pDevol = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Written as &lt;IPI&gt; holding an IPIDevolvido, not the IPI class of the tax section.
        /// </summary>
        public IPIDevolvido IPI { get; set; }
    }
}
