/*
 * Holds the PIS group of an item as a wrapper whose single property carries one concrete CST
 * group, and XmlSerializer names its element after the runtime type. Every amount sits in a
 * private field and goes through ValorHelper.Arredondar on set and on get, with 2 for values and 4
 * for rates and quantities. PISOutr alone has nullable fields with ShouldSerialize methods, so its
 * unfilled base, rate and quantity elements are left out. PISAliq and PISQtde always write every
 * field.
 */
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// Grupo PIS do item: holds one of the CST groups below.
    /// </summary>
    public class PIS
    {
        /// <summary>
        /// On writing, a PISAliq instance becomes &lt;PISAliq&gt; and so on. On reading, the
        /// element name decides which class is created. A subclass not listed here makes
        /// serialization fail, and null writes no element.
        /// </summary>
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
        /// <summary>
        /// Kept on the base class so every group writes it first, because XmlSerializer emits base
        /// members before derived ones.
        /// </summary>
        public CSTPIS CST { get; set; }
    }

    /// <summary>
    /// PIS tributado pela alíquota.
    /// </summary>
    public class PISAliq : PISBasico
    {
        /// <summary>
        /// Non-nullable fields: a PISAliq never omits vBC, pPIS or vPIS, and writes an element for
        /// them even when they were never set.
        /// </summary>
        private decimal _vBC;
        private decimal _pPIS;
        private decimal _vPIS;

        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The rate uses 4, while vBC and vPIS use 2.
        /// </summary>
        public decimal pPIS
        {
            get { return ValorHelper.Arredondar(this._pPIS, 4); }
            set { this._pPIS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vPIS
        {
            get { return ValorHelper.Arredondar(this._vPIS, 2); }
            set { this._vPIS = ValorHelper.Arredondar(value, 2); }
        }
    }

    /// <summary>
    /// PIS tributado por quantidade.
    /// </summary>
    public class PISQtde : PISBasico
    {
        /// <summary>
        /// Quantity and unit rate both use 4, and vPIS uses 2.
        /// </summary>
        private decimal _qBCProd;
        private decimal _vAliqProd;
        private decimal _vPIS;

        public decimal qBCProd
        {
            get { return ValorHelper.Arredondar(this._qBCProd, 4); }
            set { this._qBCProd = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vAliqProd
        {
            get { return ValorHelper.Arredondar(this._vAliqProd, 4); }
            set { this._vAliqProd = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vPIS
        {
            get { return ValorHelper.Arredondar(this._vPIS, 2); }
            set { this._vPIS = ValorHelper.Arredondar(value, 2); }
        }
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
        /// <summary>
        /// Only vPIS is always written. The four nullable fields are written only when they hold a
        /// value, so a rate-based entry can leave qBCProd and vAliqProd null and have them omitted.
        /// </summary>
        private decimal? _vBC;
        private decimal? _pPIS;
        private decimal? _qBCProd;
        private decimal? _vAliqProd;
        private decimal _vPIS;

        public decimal? vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pPIS
        {
            get { return ValorHelper.Arredondar(this._pPIS, 4); }
            set { this._pPIS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? qBCProd
        {
            get { return ValorHelper.Arredondar(this._qBCProd, 4); }
            set { this._qBCProd = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vAliqProd
        {
            get { return ValorHelper.Arredondar(this._vAliqProd, 4); }
            set { this._vAliqProd = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vPIS
        {
            get { return ValorHelper.Arredondar(this._vPIS, 2); }
            set { this._vPIS = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Read by XmlSerializer before vBC is written. It checks the property after Arredondar,
        /// and when it returns false &lt;vBC&gt; is omitted.
        /// </summary>
        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepPIS() { return pPIS.HasValue; }

        public bool ShouldSerializeqBCProd() { return qBCProd.HasValue; }

        public bool ShouldSerializevAliqProd() { return vAliqProd.HasValue; }
    }
}
