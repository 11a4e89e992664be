/*
 * Holds the COFINS group of an item as a wrapper around one concrete CST group, and XmlSerializer
 * picks that group's element by its runtime type. Each concrete group keeps its amounts in private
 * fields and passes every set and every get through ValorHelper.Arredondar, with 2 for values and
 * 4 for rates and quantities, so a value read back has had the same treatment as the value stored.
 * COFINSOutr makes its base, rate and quantity fields nullable and pairs each with a
 * ShouldSerialize method, so only the filled ones reach the XML. The other groups always write all
 * of their fields, zero included.
 */
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// Grupo COFINS do item: holds one of the CST groups below.
    /// </summary>
    public class COFINS
    {
        /// <summary>
        /// XmlSerializer writes the element named after the runtime type of TipoCOFINS, so a
        /// COFINSQtde instance comes out as &lt;COFINSQtde&gt;, and on reading, the element name
        /// picks the class. An instance of a COFINSBasico subclass not listed here makes
        /// serialization fail, and a null value writes no element.
        /// </summary>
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
        /// <summary>
        /// Declared on the base so that every group writes it. XmlSerializer writes base-class
        /// members before derived ones, which keeps CST first inside each group.
        /// </summary>
        public CSTCOFINS CST { get; set; }
    }

    /// <summary>
    /// COFINS tributado pela alíquota.
    /// </summary>
    public class COFINSAliq : COFINSBasico
    {
        /// <summary>
        /// The fields start at zero, so a group built without assignments still writes an element
        /// for each amount.
        /// </summary>
        private decimal _vBC;
        private decimal _pCOFINS;
        private decimal _vCOFINS;

        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The rate uses 4, against 2 for the money amounts vBC and vCOFINS.
        /// </summary>
        public decimal pCOFINS
        {
            get { return ValorHelper.Arredondar(this._pCOFINS, 4); }
            set { this._pCOFINS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vCOFINS
        {
            get { return ValorHelper.Arredondar(this._vCOFINS, 2); }
            set { this._vCOFINS = ValorHelper.Arredondar(value, 2); }
        }
    }

    /// <summary>
    /// COFINS tributado por quantidade.
    /// </summary>
    public class COFINSQtde : COFINSBasico
    {
        /// <summary>
        /// All three are non-nullable, so this group always writes quantity, unit rate and amount.
        /// </summary>
        private decimal _qBCProd;
        private decimal _vAliqProd;
        private decimal _vCOFINS;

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

        public decimal vCOFINS
        {
            get { return ValorHelper.Arredondar(this._vCOFINS, 2); }
            set { this._vCOFINS = ValorHelper.Arredondar(value, 2); }
        }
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
        /// <summary>
        /// Only vCOFINS is non-nullable and always written. Any of the other four left null is
        /// omitted through its ShouldSerialize method, so one pair can be filled and the other left
        /// out.
        /// </summary>
        private decimal? _vBC;
        private decimal? _pCOFINS;
        private decimal? _qBCProd;
        private decimal? _vAliqProd;
        private decimal _vCOFINS;

        public decimal? vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pCOFINS
        {
            get { return ValorHelper.Arredondar(this._pCOFINS, 4); }
            set { this._pCOFINS = ValorHelper.Arredondar(value, 4); }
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

        public decimal vCOFINS
        {
            get { return ValorHelper.Arredondar(this._vCOFINS, 2); }
            set { this._vCOFINS = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// XmlSerializer calls this before writing vBC, and when it returns false &lt;vBC&gt; is
        /// left out. It reads the property rather than the field, so it sees the value after
        /// Arredondar.
        /// </summary>
        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepCOFINS() { return pCOFINS.HasValue; }

        public bool ShouldSerializeqBCProd() { return qBCProd.HasValue; }

        public bool ShouldSerializevAliqProd() { return vAliqProd.HasValue; }
    }
}
