/*
 * Describes the IPI group of an item: identification fields on IPI, plus one concrete group,
 * IPITrib or IPINT, chosen by its runtime type during XML serialization. IPIDevolvido carries the
 * returned-IPI amount. Amounts go through ValorHelper.Arredondar on both set and get, with 2 for
 * values and 4 for rates and units. Optional numbers are nullable and paired with ShouldSerialize
 * methods, so null ones are left out of the XML.
 */
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// Grupo IPI do item (grupo O): the enquadramento code and one of IPITrib or IPINT.
    /// </summary>
    public class IPI
    {
        /// <summary>
        /// XmlSerializer omits strings left null, so clEnq, CNPJProd and cSelo need no
        /// ShouldSerialize method.
        /// </summary>
        public string clEnq { get; set; }

        public string CNPJProd { get; set; }

        public string cSelo { get; set; }

        /// <summary>
        /// Omitted when null through ShouldSerializeqSelo.
        /// </summary>
        public int? qSelo { get; set; }

        /// <summary>
        /// cEnq is a non-nullable int, so it is always written, 0 included.
        /// </summary>
        public int cEnq { get; set; }

        /// <summary>
        /// The runtime type selects &lt;IPITrib&gt; or &lt;IPINT&gt;. Any other subclass of
        /// IPIBasico makes serialization fail, and null writes neither.
        /// </summary>
        [XmlElement("IPITrib", typeof(IPITrib))]
        [XmlElement("IPINT", typeof(IPINT))]
        public IPIBasico TipoIPI { get; set; }

        public bool ShouldSerializeqSelo() { return qSelo.HasValue; }
    }

    public abstract class IPIBasico
    {
        public CSTIPI CST { get; set; }
    }

    /// <summary>
    /// IPI tributado: by rate (vBC, pIPI) or by unit (qUnid, vUnid).
    /// </summary>
    public class IPITrib : IPIBasico
    {
        /// <summary>
        /// vBC with pIPI and qUnid with vUnid are nullable, so either pair can be filled and the
        /// other left null and omitted. vIPI is always written.
        /// </summary>
        private decimal? _vBC;
        private decimal? _pIPI;
        private decimal? _qUnid;
        private decimal? _vUnid;
        private decimal _vIPI;

        public decimal? vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pIPI
        {
            get { return ValorHelper.Arredondar(this._pIPI, 4); }
            set { this._pIPI = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? qUnid
        {
            get { return ValorHelper.Arredondar(this._qUnid, 4); }
            set { this._qUnid = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vUnid
        {
            get { return ValorHelper.Arredondar(this._vUnid, 4); }
            set { this._vUnid = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vIPI
        {
            get { return ValorHelper.Arredondar(this._vIPI, 2); }
            set { this._vIPI = ValorHelper.Arredondar(value, 2); }
        }

        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepIPI() { return pIPI.HasValue; }

        public bool ShouldSerializeqUnid() { return qUnid.HasValue; }

        public bool ShouldSerializevUnid() { return vUnid.HasValue; }
    }

    /// <summary>
    /// IPI não tributado.
    /// </summary>
    public class IPINT : IPIBasico
    {
    }

    /// <summary>
    /// IPI devolvido (grupo UA, inside impostoDevol).
    /// </summary>
    public class IPIDevolvido
    {
        /// <summary>
        /// Stored through Arredondar with 2, like the other money amounts, and always written when
        /// the group exists.
        /// </summary>
        private decimal _vIPIDevol;

        public decimal vIPIDevol
        {
            get { return ValorHelper.Arredondar(this._vIPIDevol, 2); }
            set { this._vIPIDevol = ValorHelper.Arredondar(value, 2); }
        }
    }
}
