/*
 * Models the totals block of an NF-e as classes read and written by XmlSerializer. total holds one
 * object per tax group, and each group keeps its money values in private decimal fields behind
 * properties. Every setter and every getter passes the value through ValorHelper.Arredondar with 2
 * places, so a value is kept and read back at that precision. Optional values are nullable and
 * paired with ShouldSerialize methods, which XmlSerializer calls by name to leave the element out
 * when the value is null. Non-nullable values have no such method and are always written, even
 * when zero.
 */
using MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Total
{
    /// <summary>
    /// Totais da NF-e (grupo W).
    /// </summary>
    public class total
    {
        /// <summary>
        /// The groups are reference types with no ShouldSerialize method. XmlSerializer leaves a
        /// null group out, so a group appears in the output only when an object is assigned to it.
        /// </summary>
        public ICMSTot ICMSTot { get; set; }

        public ISSQNtot ISSQNtot { get; set; }

        public retTrib retTrib { get; set; }

        public ISTot ISTot { get; set; }

        /// <summary>
        /// IBSCBSTot comes from the IbsCbs namespace imported above and is written like the other
        /// groups, as a child element named after the property.
        /// </summary>
        public IBSCBSTot IBSCBSTot { get; set; }
    }

    /// <summary>
    /// Totais referentes ao ICMS (grupo W02).
    /// </summary>
    public class ICMSTot
    {
        /// <summary>
        /// The backing fields are private, so every value goes through the rounding in its
        /// property. Only the three interstate values below are nullable; the others default to 0.
        /// </summary>
        private decimal _vBC;
        private decimal _vICMS;
        private decimal _vICMSDeson;
        private decimal? _vFCPUFDest;
        private decimal? _vICMSUFDest;
        private decimal? _vICMSUFRemet;
        private decimal _vFCP;
        private decimal _vBCST;
        private decimal _vST;
        private decimal _vFCPST;
        private decimal _vFCPSTRet;
        private decimal _vProd;
        private decimal _vFrete;
        private decimal _vSeg;
        private decimal _vDesc;
        private decimal _vII;
        private decimal _vIPI;
        private decimal _vIPIDevol;
        private decimal _vPIS;
        private decimal _vCOFINS;
        private decimal _vOutro;
        private decimal _vNF;
        private decimal _vTotTrib;

        /// <summary>
        /// Rounding runs on set and again on get. The field therefore never holds more than what
        /// Arredondar returns for 2 places, whatever precision the caller assigned.
        /// </summary>
        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vICMS
        {
            get { return ValorHelper.Arredondar(this._vICMS, 2); }
            set { this._vICMS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vICMSDeson
        {
            get { return ValorHelper.Arredondar(this._vICMSDeson, 2); }
            set { this._vICMSDeson = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Nullable, unlike the ICMS values above. A null goes through the nullable overload of
        /// Arredondar, and ShouldSerializevFCPUFDest then decides whether the element is written.
        /// </summary>
        public decimal? vFCPUFDest
        {
            get { return ValorHelper.Arredondar(this._vFCPUFDest, 2); }
            set { this._vFCPUFDest = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vICMSUFDest
        {
            get { return ValorHelper.Arredondar(this._vICMSUFDest, 2); }
            set { this._vICMSUFDest = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vICMSUFRemet
        {
            get { return ValorHelper.Arredondar(this._vICMSUFRemet, 2); }
            set { this._vICMSUFRemet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vFCP
        {
            get { return ValorHelper.Arredondar(this._vFCP, 2); }
            set { this._vFCP = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vBCST
        {
            get { return ValorHelper.Arredondar(this._vBCST, 2); }
            set { this._vBCST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vST
        {
            get { return ValorHelper.Arredondar(this._vST, 2); }
            set { this._vST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vFCPST
        {
            get { return ValorHelper.Arredondar(this._vFCPST, 2); }
            set { this._vFCPST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vFCPSTRet
        {
            get { return ValorHelper.Arredondar(this._vFCPSTRet, 2); }
            set { this._vFCPSTRet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The product total is stored as assigned. Nothing in this class sums the items into it.
        /// </summary>
        public decimal vProd
        {
            get { return ValorHelper.Arredondar(this._vProd, 2); }
            set { this._vProd = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vFrete
        {
            get { return ValorHelper.Arredondar(this._vFrete, 2); }
            set { this._vFrete = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vSeg
        {
            get { return ValorHelper.Arredondar(this._vSeg, 2); }
            set { this._vSeg = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vDesc
        {
            get { return ValorHelper.Arredondar(this._vDesc, 2); }
            set { this._vDesc = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vII
        {
            get { return ValorHelper.Arredondar(this._vII, 2); }
            set { this._vII = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vIPI
        {
            get { return ValorHelper.Arredondar(this._vIPI, 2); }
            set { this._vIPI = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vIPIDevol
        {
            get { return ValorHelper.Arredondar(this._vIPIDevol, 2); }
            set { this._vIPIDevol = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vPIS
        {
            get { return ValorHelper.Arredondar(this._vPIS, 2); }
            set { this._vPIS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vCOFINS
        {
            get { return ValorHelper.Arredondar(this._vCOFINS, 2); }
            set { this._vCOFINS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vOutro
        {
            get { return ValorHelper.Arredondar(this._vOutro, 2); }
            set { this._vOutro = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// vNF is only stored. No code here derives it from vProd, vFrete, vDesc or the taxes, so
        /// the caller must compute it before setting it.
        /// </summary>
        public decimal vNF
        {
            get { return ValorHelper.Arredondar(this._vNF, 2); }
            set { this._vNF = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Written even when 0, like every non-nullable total of this group.
        /// </summary>
        public decimal vTotTrib
        {
            get { return ValorHelper.Arredondar(this._vTotTrib, 2); }
            set { this._vTotTrib = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// XmlSerializer finds these methods by the ShouldSerialize prefix followed by the exact
        /// property name. If a property is renamed without its method, the serializer ignores the
        /// method and writes a null as a nil element. The methods read the property, not the field,
        /// so the check sees the value after Arredondar.
        /// </summary>
        public bool ShouldSerializevFCPUFDest() { return vFCPUFDest.HasValue; }

        public bool ShouldSerializevICMSUFDest() { return vICMSUFDest.HasValue; }

        public bool ShouldSerializevICMSUFRemet() { return vICMSUFRemet.HasValue; }
    }

    /// <summary>
    /// Totais referentes ao ISSQN (grupo W17).
    /// </summary>
    public class ISSQNtot
    {
        /// <summary>
        /// Every ISSQN total is nullable. An ISSQNtot object with nothing set therefore serializes
        /// as an empty element, because each ShouldSerialize method below returns false.
        /// </summary>
        private decimal? _vServ;
        private decimal? _vBC;
        private decimal? _vISS;
        private decimal? _vPIS;
        private decimal? _vCOFINS;
        private decimal? _vDeducao;
        private decimal? _vOutro;
        private decimal? _vDescIncond;
        private decimal? _vDescCond;
        private decimal? _vISSRet;

        /// <summary>
        /// Same pattern as ICMSTot: 2 places through Arredondar on set and get, and null stays
        /// possible.
        /// </summary>
        public decimal? vServ
        {
            get { return ValorHelper.Arredondar(this._vServ, 2); }
            set { this._vServ = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vISS
        {
            get { return ValorHelper.Arredondar(this._vISS, 2); }
            set { this._vISS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vPIS
        {
            get { return ValorHelper.Arredondar(this._vPIS, 2); }
            set { this._vPIS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vCOFINS
        {
            get { return ValorHelper.Arredondar(this._vCOFINS, 2); }
            set { this._vCOFINS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vDeducao
        {
            get { return ValorHelper.Arredondar(this._vDeducao, 2); }
            set { this._vDeducao = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vOutro
        {
            get { return ValorHelper.Arredondar(this._vOutro, 2); }
            set { this._vOutro = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vDescIncond
        {
            get { return ValorHelper.Arredondar(this._vDescIncond, 2); }
            set { this._vDescIncond = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vDescCond
        {
            get { return ValorHelper.Arredondar(this._vDescCond, 2); }
            set { this._vDescCond = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vISSRet
        {
            get { return ValorHelper.Arredondar(this._vISSRet, 2); }
            set { this._vISSRet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// There is one method per property. A nullable added to this class needs its own method,
        /// or a null value is written as nil instead of being left out.
        /// </summary>
        public bool ShouldSerializevServ() { return vServ.HasValue; }

        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializevISS() { return vISS.HasValue; }

        public bool ShouldSerializevPIS() { return vPIS.HasValue; }

        public bool ShouldSerializevCOFINS() { return vCOFINS.HasValue; }

        public bool ShouldSerializevDeducao() { return vDeducao.HasValue; }

        public bool ShouldSerializevOutro() { return vOutro.HasValue; }

        public bool ShouldSerializevDescIncond() { return vDescIncond.HasValue; }

        public bool ShouldSerializevDescCond() { return vDescCond.HasValue; }

        public bool ShouldSerializevISSRet() { return vISSRet.HasValue; }
    }

    /// <summary>
    /// Retenções de tributos (grupo W23).
    /// </summary>
    public class retTrib
    {
        /// <summary>
        /// All retention values are optional. Each is rounded to 2 places like the other totals.
        /// </summary>
        private decimal? _vRetPIS;
        private decimal? _vRetCOFINS;
        private decimal? _vRetCSLL;
        private decimal? _vBCIRRF;
        private decimal? _vIRRF;
        private decimal? _vRetPrev;

        public decimal? vRetPIS
        {
            get { return ValorHelper.Arredondar(this._vRetPIS, 2); }
            set { this._vRetPIS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vRetCOFINS
        {
            get { return ValorHelper.Arredondar(this._vRetCOFINS, 2); }
            set { this._vRetCOFINS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vRetCSLL
        {
            get { return ValorHelper.Arredondar(this._vRetCSLL, 2); }
            set { this._vRetCSLL = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCIRRF
        {
            get { return ValorHelper.Arredondar(this._vBCIRRF, 2); }
            set { this._vBCIRRF = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vIRRF
        {
            get { return ValorHelper.Arredondar(this._vIRRF, 2); }
            set { this._vIRRF = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vRetPrev
        {
            get { return ValorHelper.Arredondar(this._vRetPrev, 2); }
            set { this._vRetPrev = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Each retention is written only when it has a value, so a retTrib object with only vIRRF
        /// set writes just that element.
        /// </summary>
        public bool ShouldSerializevRetPIS() { return vRetPIS.HasValue; }

        public bool ShouldSerializevRetCOFINS() { return vRetCOFINS.HasValue; }

        public bool ShouldSerializevRetCSLL() { return vRetCSLL.HasValue; }

        public bool ShouldSerializevBCIRRF() { return vBCIRRF.HasValue; }

        public bool ShouldSerializevIRRF() { return vIRRF.HasValue; }

        public bool ShouldSerializevRetPrev() { return vRetPrev.HasValue; }
    }

    /// <summary>
    /// Total do Imposto Seletivo.
    /// </summary>
    public class ISTot
    {
        /// <summary>
        /// vIS is non-nullable and has no ShouldSerialize method. An ISTot object always writes
        /// vIS, with 0 when it was never set.
        /// </summary>
        private decimal _vIS;

        public decimal vIS
        {
            get { return ValorHelper.Arredondar(this._vIS, 2); }
            set { this._vIS = ValorHelper.Arredondar(value, 2); }
        }
    }
}
