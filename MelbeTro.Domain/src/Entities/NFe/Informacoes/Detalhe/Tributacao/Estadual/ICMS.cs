/*
 * Models the ICMS part of an NF-e item for XmlSerializer. ICMS holds exactly one group object, and
 * the runtime class of that object decides which element name is written; ICMSBasico gives every
 * group its origin and CST. Each amount or rate lives in a private backing field that can only be
 * reached through a setter calling ValorHelper.Arredondar, with 2 for values and 4 for rates, and
 * the getter calls it again. Nullable members are paired with ShouldSerialize methods so unset
 * optional elements are dropped, while non-nullable members are always written and hold 0 until
 * set.
 */
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual
{
    /// <summary>
    /// Grupo ICMS do item: holds one of the CST/CSOSN groups below, written under its own element
    /// name.
    /// </summary>
    public class ICMS
    {
        /// <summary>
        /// Each XmlElement line maps one concrete class to one element name. When writing, an
        /// ICMS20 instance comes out as an ICMS20 element; when reading, an ICMS20 element creates
        /// an ICMS20 object. Only the classes listed here can be serialized through this property:
        /// any other subclass of ICMSBasico, including a new group class, needs its own line here
        /// or the serializer rejects it. A null TipoICMS writes no group at all.
        /// </summary>
        [XmlElement("ICMS00", typeof(ICMS00))]
        [XmlElement("ICMS10", typeof(ICMS10))]
        [XmlElement("ICMS20", typeof(ICMS20))]
        [XmlElement("ICMS30", typeof(ICMS30))]
        [XmlElement("ICMS40", typeof(ICMS40))]
        [XmlElement("ICMS51", typeof(ICMS51))]
        [XmlElement("ICMS60", typeof(ICMS60))]
        [XmlElement("ICMS70", typeof(ICMS70))]
        [XmlElement("ICMS90", typeof(ICMS90))]
        [XmlElement("ICMSST", typeof(ICMSST))]
        [XmlElement("ICMSSN101", typeof(ICMSSN101))]
        [XmlElement("ICMSSN102", typeof(ICMSSN102))]
        [XmlElement("ICMSSN201", typeof(ICMSSN201))]
        [XmlElement("ICMSSN202", typeof(ICMSSN202))]
        [XmlElement("ICMSSN500", typeof(ICMSSN500))]
        [XmlElement("ICMSSN900", typeof(ICMSSN900))]
        public ICMSBasico TipoICMS { get; set; }
    }

    /// <summary>
    /// Base of the ICMS groups. orig and CST lead every regime-normal group in the layout; the
    /// Simples Nacional groups carry CSOSN instead, so CST is left out of their XML.
    /// </summary>
    public abstract class ICMSBasico
    {
        /// <summary>
        /// orig is written first in every group because XmlSerializer places base-class members
        /// ahead of those declared in a subclass; any member added to this class would likewise
        /// come before every group's own elements.
        /// </summary>
        public OrigemMercadoria orig { get; set; }

        /// <summary>
        /// CST is a non-nullable enum, so every group carries some value here, the enum's default
        /// if never assigned; whether that value is written depends only on the method below.
        /// </summary>
        public Csticms CST { get; set; }

        /// <summary>
        /// The test is on the runtime type. Any ICMSSimplesNacional subclass returns false, so an
        /// ICMSSN102 writes orig then CSOSN, while an ICMS00 writes orig then CST. A CST value set
        /// on a Simples group stays in memory but is never written.
        /// </summary>
        public bool ShouldSerializeCST() { return !(this is ICMSSimplesNacional); }
    }

    /// <summary>
    /// Base of the Simples Nacional groups (CSOSN).
    /// </summary>
    public abstract class ICMSSimplesNacional : ICMSBasico
    {
        /// <summary>
        /// Because CSOSN is declared on this intermediate class, it is written after orig and
        /// before the members of ICMSSN101 through ICMSSN900. It has no ShouldSerialize method, so
        /// every Simples group writes it, even ICMSSN102, which adds nothing else.
        /// </summary>
        public Csosnicms CSOSN { get; set; }
    }

    /// <summary>
    /// Tributada integralmente.
    /// </summary>
    public class ICMS00 : ICMSBasico
    {
        /// <summary>
        /// The backing fields are private and set only through the properties, so every stored
        /// value has passed through ValorHelper.Arredondar, and reading applies it again. vBC,
        /// pICMS and vICMS are non-nullable and always written, while modBC and the FCP pair are
        /// optional.
        /// </summary>
        private decimal _vBC;
        private decimal _pICMS;
        private decimal _vICMS;
        private decimal? _pFCP;
        private decimal? _vFCP;

        /// <summary>
        /// The ShouldSerialize methods can sit anywhere in the class; element order follows the
        /// properties, so modBC, when set, still comes out before vBC.
        /// </summary>
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Rates such as pICMS use Arredondar with 4, and amounts such as vBC and vICMS use 2.
        /// Nothing here derives vICMS from vBC and pICMS: the caller sets all three, and nothing
        /// checks that they agree.
        /// </summary>
        public decimal pICMS
        {
            get { return ValorHelper.Arredondar(this._pICMS, 4); }
            set { this._pICMS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMS
        {
            get { return ValorHelper.Arredondar(this._vICMS, 2); }
            set { this._vICMS = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// pFCP and vFCP follow the same pattern as the main rate and value, but are nullable, so
        /// an item with no FCP simply leaves them null.
        /// </summary>
        public decimal? pFCP
        {
            get { return ValorHelper.Arredondar(this._pFCP, 4); }
            set { this._pFCP = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCP
        {
            get { return ValorHelper.Arredondar(this._vFCP, 2); }
            set { this._vFCP = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// pFCP and vFCP are checked separately, so a group with only one of them set writes that
        /// one alone.
        /// </summary>
        public bool ShouldSerializepFCP() { return pFCP.HasValue; }

        public bool ShouldSerializevFCP() { return vFCP.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// Tributada e com cobrança do ICMS por substituição tributária.
    /// </summary>
    public class ICMS10 : ICMSBasico
    {
        /// <summary>
        /// Combines the own-operation members of ICMS00 with a substitution block. In the block,
        /// vBCST, pICMSST and vICMSST are non-nullable and always written, while modBCST, pMVAST,
        /// pRedBCST and the FCP-ST trio are optional. The own-operation FCP part here also has
        /// vBCFCP, which ICMS00 lacks.
        /// </summary>
        private decimal _vBC;
        private decimal _pICMS;
        private decimal _vICMS;
        private decimal? _vBCFCP;
        private decimal? _pFCP;
        private decimal? _vFCP;
        private decimal? _pMVAST;
        private decimal? _pRedBCST;
        private decimal _vBCST;
        private decimal _pICMSST;
        private decimal _vICMSST;
        private decimal? _vBCFCPST;
        private decimal? _pFCPST;
        private decimal? _vFCPST;

        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMS
        {
            get { return ValorHelper.Arredondar(this._pICMS, 4); }
            set { this._pICMS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMS
        {
            get { return ValorHelper.Arredondar(this._vICMS, 2); }
            set { this._vICMS = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// vBCFCP is declared ahead of pFCP and vFCP, so when all three are set the base comes
        /// first in the XML.
        /// </summary>
        public decimal? vBCFCP
        {
            get { return ValorHelper.Arredondar(this._vBCFCP, 2); }
            set { this._vBCFCP = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCP
        {
            get { return ValorHelper.Arredondar(this._pFCP, 4); }
            set { this._pFCP = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCP
        {
            get { return ValorHelper.Arredondar(this._vFCP, 2); }
            set { this._vFCP = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// modBCST is declared after the own-operation FCP members; since element order follows
        /// declaration order, moving this property would move its element too.
        /// </summary>
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST
        {
            get { return ValorHelper.Arredondar(this._pMVAST, 4); }
            set { this._pMVAST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pRedBCST
        {
            get { return ValorHelper.Arredondar(this._pRedBCST, 4); }
            set { this._pRedBCST = ValorHelper.Arredondar(value, 4); }
        }

        /// <summary>
        /// vBCST has no ShouldSerialize method, so an instance that never had it set still writes
        /// the element, as 0.
        /// </summary>
        public decimal vBCST
        {
            get { return ValorHelper.Arredondar(this._vBCST, 2); }
            set { this._vBCST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMSST
        {
            get { return ValorHelper.Arredondar(this._pICMSST, 4); }
            set { this._pICMSST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMSST
        {
            get { return ValorHelper.Arredondar(this._vICMSST, 2); }
            set { this._vICMSST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPST
        {
            get { return ValorHelper.Arredondar(this._vBCFCPST, 2); }
            set { this._vBCFCPST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPST
        {
            get { return ValorHelper.Arredondar(this._pFCPST, 4); }
            set { this._pFCPST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPST
        {
            get { return ValorHelper.Arredondar(this._vFCPST, 2); }
            set { this._vFCPST = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Each method tests only whether its property has a value, so an explicit 0 is still
        /// written and only null drops the element.
        /// </summary>
        public bool ShouldSerializevBCFCP() { return vBCFCP.HasValue; }

        public bool ShouldSerializepFCP() { return pFCP.HasValue; }

        public bool ShouldSerializevFCP() { return vFCP.HasValue; }

        public bool ShouldSerializemodBCST() { return modBCST.HasValue; }

        public bool ShouldSerializepMVAST() { return pMVAST.HasValue; }

        public bool ShouldSerializepRedBCST() { return pRedBCST.HasValue; }

        public bool ShouldSerializevBCFCPST() { return vBCFCPST.HasValue; }

        public bool ShouldSerializepFCPST() { return pFCPST.HasValue; }

        public bool ShouldSerializevFCPST() { return vFCPST.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// Com redução de base de cálculo.
    /// </summary>
    public class ICMS20 : ICMSBasico
    {
        /// <summary>
        /// Here pRedBC, vBC, pICMS and vICMS are non-nullable and always written, so a reduction of
        /// 0 still appears. The FCP trio and the exemption pair, vICMSDeson and motDesICMS, are
        /// optional.
        /// </summary>
        private decimal _pRedBC;
        private decimal _vBC;
        private decimal _pICMS;
        private decimal _vICMS;
        private decimal? _vBCFCP;
        private decimal? _pFCP;
        private decimal? _vFCP;
        private decimal? _vICMSDeson;

        public ModalidadeBaseCalculo? modBC { get; set; }

        /// <summary>
        /// pRedBC is declared before vBC, so the reduction rate is written ahead of the base it
        /// reduces; ICMS90 and ICMSSN900 declare these two the other way round.
        /// </summary>
        public decimal pRedBC
        {
            get { return ValorHelper.Arredondar(this._pRedBC, 4); }
            set { this._pRedBC = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMS
        {
            get { return ValorHelper.Arredondar(this._pICMS, 4); }
            set { this._pICMS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMS
        {
            get { return ValorHelper.Arredondar(this._vICMS, 2); }
            set { this._vICMS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCP
        {
            get { return ValorHelper.Arredondar(this._vBCFCP, 2); }
            set { this._vBCFCP = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCP
        {
            get { return ValorHelper.Arredondar(this._pFCP, 4); }
            set { this._pFCP = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCP
        {
            get { return ValorHelper.Arredondar(this._vFCP, 2); }
            set { this._vFCP = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// vICMSDeson is the last amount in this group and, like the FCP members, may stay null.
        /// </summary>
        public decimal? vICMSDeson
        {
            get { return ValorHelper.Arredondar(this._vICMSDeson, 2); }
            set { this._vICMSDeson = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// motDesICMS is checked apart from vICMSDeson, so either can be written without the other.
        /// </summary>
        public MotivoDesoneracao? motDesICMS { get; set; }

        public bool ShouldSerializevBCFCP() { return vBCFCP.HasValue; }

        public bool ShouldSerializepFCP() { return pFCP.HasValue; }

        public bool ShouldSerializevFCP() { return vFCP.HasValue; }

        public bool ShouldSerializevICMSDeson() { return vICMSDeson.HasValue; }

        public bool ShouldSerializemotDesICMS() { return motDesICMS.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// Isenta ou não tributada e com cobrança do ICMS por substituição tributária.
    /// </summary>
    public class ICMS30 : ICMSBasico
    {
        /// <summary>
        /// This group has no base, rate or value for the own operation. It carries only the
        /// substitution block, where vBCST, pICMSST and vICMSST are always written, plus the
        /// optional FCP-ST and exemption members.
        /// </summary>
        private decimal? _pMVAST;
        private decimal? _pRedBCST;
        private decimal _vBCST;
        private decimal _pICMSST;
        private decimal _vICMSST;
        private decimal? _vBCFCPST;
        private decimal? _pFCPST;
        private decimal? _vFCPST;
        private decimal? _vICMSDeson;

        /// <summary>
        /// modBCST is the first element after orig and CST when set; with it null, pMVAST or vBCST
        /// follows CST directly.
        /// </summary>
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST
        {
            get { return ValorHelper.Arredondar(this._pMVAST, 4); }
            set { this._pMVAST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pRedBCST
        {
            get { return ValorHelper.Arredondar(this._pRedBCST, 4); }
            set { this._pRedBCST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vBCST
        {
            get { return ValorHelper.Arredondar(this._vBCST, 2); }
            set { this._vBCST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMSST
        {
            get { return ValorHelper.Arredondar(this._pICMSST, 4); }
            set { this._pICMSST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMSST
        {
            get { return ValorHelper.Arredondar(this._vICMSST, 2); }
            set { this._vICMSST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPST
        {
            get { return ValorHelper.Arredondar(this._vBCFCPST, 2); }
            set { this._vBCFCPST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPST
        {
            get { return ValorHelper.Arredondar(this._pFCPST, 4); }
            set { this._pFCPST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPST
        {
            get { return ValorHelper.Arredondar(this._vFCPST, 2); }
            set { this._vFCPST = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The exemption pair closes the group, after the FCP-ST trio; each element is dropped on
        /// its own when null.
        /// </summary>
        public decimal? vICMSDeson
        {
            get { return ValorHelper.Arredondar(this._vICMSDeson, 2); }
            set { this._vICMSDeson = ValorHelper.Arredondar(value, 2); }
        }

        public MotivoDesoneracao? motDesICMS { get; set; }

        public bool ShouldSerializemodBCST() { return modBCST.HasValue; }

        public bool ShouldSerializepMVAST() { return pMVAST.HasValue; }

        public bool ShouldSerializepRedBCST() { return pRedBCST.HasValue; }

        public bool ShouldSerializevBCFCPST() { return vBCFCPST.HasValue; }

        public bool ShouldSerializepFCPST() { return pFCPST.HasValue; }

        public bool ShouldSerializevFCPST() { return vFCPST.HasValue; }

        public bool ShouldSerializevICMSDeson() { return vICMSDeson.HasValue; }

        public bool ShouldSerializemotDesICMS() { return motDesICMS.HasValue; }
    }

    /// <summary>
    /// Isenta, não tributada ou suspensão (CST 40, 41, 50).
    /// </summary>
    public class ICMS40 : ICMSBasico
    {
        /// <summary>
        /// Both members are optional, so an instance with neither set writes only orig and CST.
        /// This one class serves each CST value its summary lists, and the CST property tells them
        /// apart.
        /// </summary>
        private decimal? _vICMSDeson;

        public decimal? vICMSDeson
        {
            get { return ValorHelper.Arredondar(this._vICMSDeson, 2); }
            set { this._vICMSDeson = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// motDesICMS is a nullable enum, so leaving it null removes the element rather than
        /// writing the enum's default.
        /// </summary>
        public MotivoDesoneracao? motDesICMS { get; set; }

        public bool ShouldSerializevICMSDeson() { return vICMSDeson.HasValue; }

        public bool ShouldSerializemotDesICMS() { return motDesICMS.HasValue; }
    }

    /// <summary>
    /// Diferimento.
    /// </summary>
    public class ICMS51 : ICMSBasico
    {
        /// <summary>
        /// Every value in this group is nullable and has its own ShouldSerialize method, so the
        /// group may be written with only orig and CST. No member is computed from another:
        /// vICMSOp, pDif, vICMSDif and vICMS are each set by the caller, and nothing here checks
        /// that they agree.
        /// </summary>
        private decimal? _pRedBC;
        private decimal? _vBC;
        private decimal? _pICMS;
        private decimal? _vICMSOp;
        private decimal? _pDif;
        private decimal? _vICMSDif;
        private decimal? _vICMS;
        private decimal? _vBCFCP;
        private decimal? _pFCP;
        private decimal? _vFCP;

        /// <summary>
        /// modBC is nullable here too, so a deferral with no base-calculation data can omit the
        /// whole leading block.
        /// </summary>
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal? pRedBC
        {
            get { return ValorHelper.Arredondar(this._pRedBC, 4); }
            set { this._pRedBC = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pICMS
        {
            get { return ValorHelper.Arredondar(this._pICMS, 4); }
            set { this._pICMS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSOp
        {
            get { return ValorHelper.Arredondar(this._vICMSOp, 2); }
            set { this._vICMSOp = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// pDif is a rate and uses Arredondar with 4, like pRedBC and pICMS; the amounts in this
        /// class use 2.
        /// </summary>
        public decimal? pDif
        {
            get { return ValorHelper.Arredondar(this._pDif, 4); }
            set { this._pDif = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSDif
        {
            get { return ValorHelper.Arredondar(this._vICMSDif, 2); }
            set { this._vICMSDif = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vICMS
        {
            get { return ValorHelper.Arredondar(this._vICMS, 2); }
            set { this._vICMS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCP
        {
            get { return ValorHelper.Arredondar(this._vBCFCP, 2); }
            set { this._vBCFCP = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCP
        {
            get { return ValorHelper.Arredondar(this._pFCP, 4); }
            set { this._pFCP = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCP
        {
            get { return ValorHelper.Arredondar(this._vFCP, 2); }
            set { this._vFCP = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// There is one method for each of the ten values and for modBC, so any subset of them can
        /// appear.
        /// </summary>
        public bool ShouldSerializepRedBC() { return pRedBC.HasValue; }

        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepICMS() { return pICMS.HasValue; }

        public bool ShouldSerializevICMSOp() { return vICMSOp.HasValue; }

        public bool ShouldSerializepDif() { return pDif.HasValue; }

        public bool ShouldSerializevICMSDif() { return vICMSDif.HasValue; }

        public bool ShouldSerializevICMS() { return vICMS.HasValue; }

        public bool ShouldSerializevBCFCP() { return vBCFCP.HasValue; }

        public bool ShouldSerializepFCP() { return pFCP.HasValue; }

        public bool ShouldSerializevFCP() { return vFCP.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// ICMS cobrado anteriormente por substituição tributária.
    /// </summary>
    public class ICMS60 : ICMSBasico
    {
        /// <summary>
        /// All members are nullable and optional. They fall into three runs in declaration order:
        /// the retained substitution values (vBCSTRet, pST, vICMSSubstituto, vICMSSTRet), the
        /// retained FCP trio, and the effective values ending in Efet. Each element is dropped on
        /// its own when null.
        /// </summary>
        private decimal? _vBCSTRet;
        private decimal? _pST;
        private decimal? _vICMSSubstituto;
        private decimal? _vICMSSTRet;
        private decimal? _vBCFCPSTRet;
        private decimal? _pFCPSTRet;
        private decimal? _vFCPSTRet;
        private decimal? _pRedBCEfet;
        private decimal? _vBCEfet;
        private decimal? _pICMSEfet;
        private decimal? _vICMSEfet;

        public decimal? vBCSTRet
        {
            get { return ValorHelper.Arredondar(this._vBCSTRet, 2); }
            set { this._vBCSTRet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pST
        {
            get { return ValorHelper.Arredondar(this._pST, 4); }
            set { this._pST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSSubstituto
        {
            get { return ValorHelper.Arredondar(this._vICMSSubstituto, 2); }
            set { this._vICMSSubstituto = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vICMSSTRet
        {
            get { return ValorHelper.Arredondar(this._vICMSSTRet, 2); }
            set { this._vICMSSTRet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPSTRet
        {
            get { return ValorHelper.Arredondar(this._vBCFCPSTRet, 2); }
            set { this._vBCFCPSTRet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPSTRet
        {
            get { return ValorHelper.Arredondar(this._pFCPSTRet, 4); }
            set { this._pFCPSTRet = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPSTRet
        {
            get { return ValorHelper.Arredondar(this._vFCPSTRet, 2); }
            set { this._vFCPSTRet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The rates in this class, pST, pFCPSTRet, pRedBCEfet and pICMSEfet, use Arredondar with
        /// 4; every other member uses 2.
        /// </summary>
        public decimal? pRedBCEfet
        {
            get { return ValorHelper.Arredondar(this._pRedBCEfet, 4); }
            set { this._pRedBCEfet = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vBCEfet
        {
            get { return ValorHelper.Arredondar(this._vBCEfet, 2); }
            set { this._vBCEfet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pICMSEfet
        {
            get { return ValorHelper.Arredondar(this._pICMSEfet, 4); }
            set { this._pICMSEfet = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSEfet
        {
            get { return ValorHelper.Arredondar(this._vICMSEfet, 2); }
            set { this._vICMSEfet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Since every member has a check, an instance with nothing set writes only orig and CST.
        /// </summary>
        public bool ShouldSerializevBCSTRet() { return vBCSTRet.HasValue; }

        public bool ShouldSerializepST() { return pST.HasValue; }

        public bool ShouldSerializevICMSSubstituto() { return vICMSSubstituto.HasValue; }

        public bool ShouldSerializevICMSSTRet() { return vICMSSTRet.HasValue; }

        public bool ShouldSerializevBCFCPSTRet() { return vBCFCPSTRet.HasValue; }

        public bool ShouldSerializepFCPSTRet() { return pFCPSTRet.HasValue; }

        public bool ShouldSerializevFCPSTRet() { return vFCPSTRet.HasValue; }

        public bool ShouldSerializepRedBCEfet() { return pRedBCEfet.HasValue; }

        public bool ShouldSerializevBCEfet() { return vBCEfet.HasValue; }

        public bool ShouldSerializepICMSEfet() { return pICMSEfet.HasValue; }

        public bool ShouldSerializevICMSEfet() { return vICMSEfet.HasValue; }
    }

    /// <summary>
    /// Com redução de base de cálculo e cobrança do ICMS por substituição tributária.
    /// </summary>
    public class ICMS70 : ICMSBasico
    {
        /// <summary>
        /// Joins the ICMS20 members with the ICMS10 substitution block. pRedBC, vBC, pICMS, vICMS,
        /// vBCST, pICMSST and vICMSST are non-nullable and always written; every other member,
        /// including modBC and the exemption pair, is optional.
        /// </summary>
        private decimal _pRedBC;
        private decimal _vBC;
        private decimal _pICMS;
        private decimal _vICMS;
        private decimal? _vBCFCP;
        private decimal? _pFCP;
        private decimal? _vFCP;
        private decimal? _pMVAST;
        private decimal? _pRedBCST;
        private decimal _vBCST;
        private decimal _pICMSST;
        private decimal _vICMSST;
        private decimal? _vBCFCPST;
        private decimal? _pFCPST;
        private decimal? _vFCPST;
        private decimal? _vICMSDeson;

        /// <summary>
        /// Element order here runs modBC, pRedBC, vBC, pICMS, vICMS, own FCP, then the substitution
        /// block, following declaration order.
        /// </summary>
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal pRedBC
        {
            get { return ValorHelper.Arredondar(this._pRedBC, 4); }
            set { this._pRedBC = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMS
        {
            get { return ValorHelper.Arredondar(this._pICMS, 4); }
            set { this._pICMS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMS
        {
            get { return ValorHelper.Arredondar(this._vICMS, 2); }
            set { this._vICMS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCP
        {
            get { return ValorHelper.Arredondar(this._vBCFCP, 2); }
            set { this._vBCFCP = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCP
        {
            get { return ValorHelper.Arredondar(this._pFCP, 4); }
            set { this._pFCP = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCP
        {
            get { return ValorHelper.Arredondar(this._vFCP, 2); }
            set { this._vFCP = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// modBCST sits between the own-operation FCP members and pMVAST, in the same place as in
        /// ICMS10.
        /// </summary>
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST
        {
            get { return ValorHelper.Arredondar(this._pMVAST, 4); }
            set { this._pMVAST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pRedBCST
        {
            get { return ValorHelper.Arredondar(this._pRedBCST, 4); }
            set { this._pRedBCST = ValorHelper.Arredondar(value, 4); }
        }

        /// <summary>
        /// vBCST, pICMSST and vICMSST have no checks, so a group with no substitution values set
        /// still writes them as 0.
        /// </summary>
        public decimal vBCST
        {
            get { return ValorHelper.Arredondar(this._vBCST, 2); }
            set { this._vBCST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMSST
        {
            get { return ValorHelper.Arredondar(this._pICMSST, 4); }
            set { this._pICMSST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMSST
        {
            get { return ValorHelper.Arredondar(this._vICMSST, 2); }
            set { this._vICMSST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPST
        {
            get { return ValorHelper.Arredondar(this._vBCFCPST, 2); }
            set { this._vBCFCPST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPST
        {
            get { return ValorHelper.Arredondar(this._pFCPST, 4); }
            set { this._pFCPST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPST
        {
            get { return ValorHelper.Arredondar(this._vFCPST, 2); }
            set { this._vFCPST = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The exemption pair comes last, after the FCP-ST trio, in the same position as in ICMS30.
        /// </summary>
        public decimal? vICMSDeson
        {
            get { return ValorHelper.Arredondar(this._vICMSDeson, 2); }
            set { this._vICMSDeson = ValorHelper.Arredondar(value, 2); }
        }

        public MotivoDesoneracao? motDesICMS { get; set; }

        /// <summary>
        /// Only the nullable members have methods here; the seven non-nullable ones are always
        /// written.
        /// </summary>
        public bool ShouldSerializevBCFCP() { return vBCFCP.HasValue; }

        public bool ShouldSerializepFCP() { return pFCP.HasValue; }

        public bool ShouldSerializevFCP() { return vFCP.HasValue; }

        public bool ShouldSerializemodBCST() { return modBCST.HasValue; }

        public bool ShouldSerializepMVAST() { return pMVAST.HasValue; }

        public bool ShouldSerializepRedBCST() { return pRedBCST.HasValue; }

        public bool ShouldSerializevBCFCPST() { return vBCFCPST.HasValue; }

        public bool ShouldSerializepFCPST() { return pFCPST.HasValue; }

        public bool ShouldSerializevFCPST() { return vFCPST.HasValue; }

        public bool ShouldSerializevICMSDeson() { return vICMSDeson.HasValue; }

        public bool ShouldSerializemotDesICMS() { return motDesICMS.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// Outras.
    /// </summary>
    public class ICMS90 : ICMSBasico
    {
        /// <summary>
        /// Has the same members as ICMS70, but every one is nullable with its own ShouldSerialize
        /// method, so any subset can be written, down to orig and CST alone.
        /// </summary>
        private decimal? _vBC;
        private decimal? _pRedBC;
        private decimal? _pICMS;
        private decimal? _vICMS;
        private decimal? _vBCFCP;
        private decimal? _pFCP;
        private decimal? _vFCP;
        private decimal? _pMVAST;
        private decimal? _pRedBCST;
        private decimal? _vBCST;
        private decimal? _pICMSST;
        private decimal? _vICMSST;
        private decimal? _vBCFCPST;
        private decimal? _pFCPST;
        private decimal? _vFCPST;
        private decimal? _vICMSDeson;

        /// <summary>
        /// modBC may be null together with every value below it, leaving no own-operation elements
        /// at all.
        /// </summary>
        public ModalidadeBaseCalculo? modBC { get; set; }

        /// <summary>
        /// vBC is declared before pRedBC, the reverse of ICMS20 and ICMS70, and element order
        /// follows this declaration order.
        /// </summary>
        public decimal? vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pRedBC
        {
            get { return ValorHelper.Arredondar(this._pRedBC, 4); }
            set { this._pRedBC = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pICMS
        {
            get { return ValorHelper.Arredondar(this._pICMS, 4); }
            set { this._pICMS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMS
        {
            get { return ValorHelper.Arredondar(this._vICMS, 2); }
            set { this._vICMS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCP
        {
            get { return ValorHelper.Arredondar(this._vBCFCP, 2); }
            set { this._vBCFCP = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCP
        {
            get { return ValorHelper.Arredondar(this._pFCP, 4); }
            set { this._pFCP = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCP
        {
            get { return ValorHelper.Arredondar(this._vFCP, 2); }
            set { this._vFCP = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// modBCST starts the substitution block and, like every other member here, is dropped when
        /// null.
        /// </summary>
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST
        {
            get { return ValorHelper.Arredondar(this._pMVAST, 4); }
            set { this._pMVAST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pRedBCST
        {
            get { return ValorHelper.Arredondar(this._pRedBCST, 4); }
            set { this._pRedBCST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vBCST
        {
            get { return ValorHelper.Arredondar(this._vBCST, 2); }
            set { this._vBCST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pICMSST
        {
            get { return ValorHelper.Arredondar(this._pICMSST, 4); }
            set { this._pICMSST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSST
        {
            get { return ValorHelper.Arredondar(this._vICMSST, 2); }
            set { this._vICMSST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPST
        {
            get { return ValorHelper.Arredondar(this._vBCFCPST, 2); }
            set { this._vBCFCPST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPST
        {
            get { return ValorHelper.Arredondar(this._pFCPST, 4); }
            set { this._pFCPST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPST
        {
            get { return ValorHelper.Arredondar(this._vFCPST, 2); }
            set { this._vFCPST = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// As in ICMS70, the exemption pair closes the group after the FCP-ST trio.
        /// </summary>
        public decimal? vICMSDeson
        {
            get { return ValorHelper.Arredondar(this._vICMSDeson, 2); }
            set { this._vICMSDeson = ValorHelper.Arredondar(value, 2); }
        }

        public MotivoDesoneracao? motDesICMS { get; set; }

        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepRedBC() { return pRedBC.HasValue; }

        public bool ShouldSerializepICMS() { return pICMS.HasValue; }

        public bool ShouldSerializevICMS() { return vICMS.HasValue; }

        public bool ShouldSerializevBCFCP() { return vBCFCP.HasValue; }

        public bool ShouldSerializepFCP() { return pFCP.HasValue; }

        public bool ShouldSerializevFCP() { return vFCP.HasValue; }

        public bool ShouldSerializemodBCST() { return modBCST.HasValue; }

        public bool ShouldSerializepMVAST() { return pMVAST.HasValue; }

        public bool ShouldSerializepRedBCST() { return pRedBCST.HasValue; }

        /// <summary>
        /// Unlike ICMS10 and ICMS70, vBCST, pICMSST and vICMSST have checks here, so they are
        /// dropped when null instead of being written as 0.
        /// </summary>
        public bool ShouldSerializevBCST() { return vBCST.HasValue; }

        public bool ShouldSerializepICMSST() { return pICMSST.HasValue; }

        public bool ShouldSerializevICMSST() { return vICMSST.HasValue; }

        public bool ShouldSerializevBCFCPST() { return vBCFCPST.HasValue; }

        public bool ShouldSerializepFCPST() { return pFCPST.HasValue; }

        public bool ShouldSerializevFCPST() { return vFCPST.HasValue; }

        public bool ShouldSerializevICMSDeson() { return vICMSDeson.HasValue; }

        public bool ShouldSerializemotDesICMS() { return motDesICMS.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// Repasse do ICMS ST retido anteriormente (CST 41 e 60).
    /// </summary>
    public class ICMSST : ICMSBasico
    {
        /// <summary>
        /// Four amounts are non-nullable and always written: the retained base and ICMS, and the
        /// base and ICMS for the destination state. Only pST and vICMSSubstituto are optional. This
        /// group has no FCP or effective-value members.
        /// </summary>
        private decimal _vBCSTRet;
        private decimal? _pST;
        private decimal? _vICMSSubstituto;
        private decimal _vICMSSTRet;
        private decimal _vBCSTDest;
        private decimal _vICMSSTDest;

        public decimal vBCSTRet
        {
            get { return ValorHelper.Arredondar(this._vBCSTRet, 2); }
            set { this._vBCSTRet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// pST is declared between vBCSTRet and vICMSSubstituto, so when set it is written right
        /// after the retained base.
        /// </summary>
        public decimal? pST
        {
            get { return ValorHelper.Arredondar(this._pST, 4); }
            set { this._pST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSSubstituto
        {
            get { return ValorHelper.Arredondar(this._vICMSSubstituto, 2); }
            set { this._vICMSSubstituto = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vICMSSTRet
        {
            get { return ValorHelper.Arredondar(this._vICMSSTRet, 2); }
            set { this._vICMSSTRet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// vBCSTDest and vICMSSTDest come after the retained values and write 0 if never set.
        /// </summary>
        public decimal vBCSTDest
        {
            get { return ValorHelper.Arredondar(this._vBCSTDest, 2); }
            set { this._vBCSTDest = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vICMSSTDest
        {
            get { return ValorHelper.Arredondar(this._vICMSSTDest, 2); }
            set { this._vICMSSTDest = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Only two members have checks; the four retained and destination amounts are never
        /// dropped.
        /// </summary>
        public bool ShouldSerializepST() { return pST.HasValue; }

        public bool ShouldSerializevICMSSubstituto() { return vICMSSubstituto.HasValue; }
    }

    /// <summary>
    /// Simples Nacional com permissão de crédito.
    /// </summary>
    public class ICMSSN101 : ICMSSimplesNacional
    {
        /// <summary>
        /// pCredSN and vCredICMSSN are non-nullable with no ShouldSerialize method, so both are
        /// always written after orig and CSOSN, as 0 when not set. Nothing here derives vCredICMSSN
        /// from pCredSN.
        /// </summary>
        private decimal _pCredSN;
        private decimal _vCredICMSSN;

        public decimal pCredSN
        {
            get { return ValorHelper.Arredondar(this._pCredSN, 4); }
            set { this._pCredSN = ValorHelper.Arredondar(value, 4); }
        }

        /// <summary>
        /// pCredSN uses Arredondar with 4 and vCredICMSSN uses 2.
        /// </summary>
        public decimal vCredICMSSN
        {
            get { return ValorHelper.Arredondar(this._vCredICMSSN, 2); }
            set { this._vCredICMSSN = ValorHelper.Arredondar(value, 2); }
        }
    }

    /// <summary>
    /// Simples Nacional sem permissão de crédito (CSOSN 102, 103, 300, 400).
    /// </summary>
    public class ICMSSN102 : ICMSSimplesNacional
    {
    }

    /// <summary>
    /// Simples Nacional com permissão de crédito e cobrança do ICMS por ST.
    /// </summary>
    public class ICMSSN201 : ICMSSimplesNacional
    {
        /// <summary>
        /// Combines the substitution members of ICMSSN202 with the credit pair of ICMSSN101. The
        /// credit pair is declared last, so it is written after the FCP-ST trio. Like vBCST,
        /// pICMSST and vICMSST, it has no ShouldSerialize method and is always written.
        /// </summary>
        private decimal? _pMVAST;
        private decimal? _pRedBCST;
        private decimal _vBCST;
        private decimal _pICMSST;
        private decimal _vICMSST;
        private decimal? _vBCFCPST;
        private decimal? _pFCPST;
        private decimal? _vFCPST;
        private decimal _pCredSN;
        private decimal _vCredICMSSN;

        /// <summary>
        /// modBCST is the first element after orig and CSOSN when set; it is optional here, as in
        /// every substitution group.
        /// </summary>
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST
        {
            get { return ValorHelper.Arredondar(this._pMVAST, 4); }
            set { this._pMVAST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pRedBCST
        {
            get { return ValorHelper.Arredondar(this._pRedBCST, 4); }
            set { this._pRedBCST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vBCST
        {
            get { return ValorHelper.Arredondar(this._vBCST, 2); }
            set { this._vBCST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMSST
        {
            get { return ValorHelper.Arredondar(this._pICMSST, 4); }
            set { this._pICMSST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMSST
        {
            get { return ValorHelper.Arredondar(this._vICMSST, 2); }
            set { this._vICMSST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPST
        {
            get { return ValorHelper.Arredondar(this._vBCFCPST, 2); }
            set { this._vBCFCPST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPST
        {
            get { return ValorHelper.Arredondar(this._pFCPST, 4); }
            set { this._pFCPST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPST
        {
            get { return ValorHelper.Arredondar(this._vFCPST, 2); }
            set { this._vFCPST = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The credit pair uses Arredondar with 4 for the rate and 2 for the value, as in
        /// ICMSSN101.
        /// </summary>
        public decimal pCredSN
        {
            get { return ValorHelper.Arredondar(this._pCredSN, 4); }
            set { this._pCredSN = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vCredICMSSN
        {
            get { return ValorHelper.Arredondar(this._vCredICMSSN, 2); }
            set { this._vCredICMSSN = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Only the six nullable members have checks here; the five non-nullable ones are always
        /// written.
        /// </summary>
        public bool ShouldSerializemodBCST() { return modBCST.HasValue; }

        public bool ShouldSerializepMVAST() { return pMVAST.HasValue; }

        public bool ShouldSerializepRedBCST() { return pRedBCST.HasValue; }

        public bool ShouldSerializevBCFCPST() { return vBCFCPST.HasValue; }

        public bool ShouldSerializepFCPST() { return pFCPST.HasValue; }

        public bool ShouldSerializevFCPST() { return vFCPST.HasValue; }
    }

    /// <summary>
    /// Simples Nacional sem permissão de crédito e com cobrança do ICMS por ST (CSOSN 202, 203).
    /// </summary>
    public class ICMSSN202 : ICMSSimplesNacional
    {
        /// <summary>
        /// Carries the substitution block alone. vBCST, pICMSST and vICMSST are always written,
        /// while modBCST, pMVAST, pRedBCST and the FCP-ST trio are optional. This one class serves
        /// both CSOSN values its summary lists, and the CSOSN property tells them apart.
        /// </summary>
        private decimal? _pMVAST;
        private decimal? _pRedBCST;
        private decimal _vBCST;
        private decimal _pICMSST;
        private decimal _vICMSST;
        private decimal? _vBCFCPST;
        private decimal? _pFCPST;
        private decimal? _vFCPST;

        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST
        {
            get { return ValorHelper.Arredondar(this._pMVAST, 4); }
            set { this._pMVAST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pRedBCST
        {
            get { return ValorHelper.Arredondar(this._pRedBCST, 4); }
            set { this._pRedBCST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vBCST
        {
            get { return ValorHelper.Arredondar(this._vBCST, 2); }
            set { this._vBCST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMSST
        {
            get { return ValorHelper.Arredondar(this._pICMSST, 4); }
            set { this._pICMSST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vICMSST
        {
            get { return ValorHelper.Arredondar(this._vICMSST, 2); }
            set { this._vICMSST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPST
        {
            get { return ValorHelper.Arredondar(this._vBCFCPST, 2); }
            set { this._vBCFCPST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPST
        {
            get { return ValorHelper.Arredondar(this._pFCPST, 4); }
            set { this._pFCPST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPST
        {
            get { return ValorHelper.Arredondar(this._vFCPST, 2); }
            set { this._vFCPST = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// These methods match those of ICMSSN201 exactly; the only difference between the two
        /// groups is the credit pair.
        /// </summary>
        public bool ShouldSerializemodBCST() { return modBCST.HasValue; }

        public bool ShouldSerializepMVAST() { return pMVAST.HasValue; }

        public bool ShouldSerializepRedBCST() { return pRedBCST.HasValue; }

        public bool ShouldSerializevBCFCPST() { return vBCFCPST.HasValue; }

        public bool ShouldSerializepFCPST() { return pFCPST.HasValue; }

        public bool ShouldSerializevFCPST() { return vFCPST.HasValue; }
    }

    /// <summary>
    /// Simples Nacional, ICMS cobrado anteriormente por ST ou por antecipação.
    /// </summary>
    public class ICMSSN500 : ICMSSimplesNacional
    {
        /// <summary>
        /// Has the same eleven optional members as ICMS60, in the same order, but sits under
        /// ICMSSimplesNacional, so CSOSN is written in place of CST.
        /// </summary>
        private decimal? _vBCSTRet;
        private decimal? _pST;
        private decimal? _vICMSSubstituto;
        private decimal? _vICMSSTRet;
        private decimal? _vBCFCPSTRet;
        private decimal? _pFCPSTRet;
        private decimal? _vFCPSTRet;
        private decimal? _pRedBCEfet;
        private decimal? _vBCEfet;
        private decimal? _pICMSEfet;
        private decimal? _vICMSEfet;

        public decimal? vBCSTRet
        {
            get { return ValorHelper.Arredondar(this._vBCSTRet, 2); }
            set { this._vBCSTRet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pST
        {
            get { return ValorHelper.Arredondar(this._pST, 4); }
            set { this._pST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSSubstituto
        {
            get { return ValorHelper.Arredondar(this._vICMSSubstituto, 2); }
            set { this._vICMSSubstituto = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vICMSSTRet
        {
            get { return ValorHelper.Arredondar(this._vICMSSTRet, 2); }
            set { this._vICMSSTRet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPSTRet
        {
            get { return ValorHelper.Arredondar(this._vBCFCPSTRet, 2); }
            set { this._vBCFCPSTRet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPSTRet
        {
            get { return ValorHelper.Arredondar(this._pFCPSTRet, 4); }
            set { this._pFCPSTRet = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPSTRet
        {
            get { return ValorHelper.Arredondar(this._vFCPSTRet, 2); }
            set { this._vFCPSTRet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The effective-value members close the group and can be left out one by one.
        /// </summary>
        public decimal? pRedBCEfet
        {
            get { return ValorHelper.Arredondar(this._pRedBCEfet, 4); }
            set { this._pRedBCEfet = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vBCEfet
        {
            get { return ValorHelper.Arredondar(this._vBCEfet, 2); }
            set { this._vBCEfet = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pICMSEfet
        {
            get { return ValorHelper.Arredondar(this._pICMSEfet, 4); }
            set { this._pICMSEfet = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSEfet
        {
            get { return ValorHelper.Arredondar(this._vICMSEfet, 2); }
            set { this._vICMSEfet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// With every member nullable and checked, an instance with nothing set writes only orig
        /// and CSOSN.
        /// </summary>
        public bool ShouldSerializevBCSTRet() { return vBCSTRet.HasValue; }

        public bool ShouldSerializepST() { return pST.HasValue; }

        public bool ShouldSerializevICMSSubstituto() { return vICMSSubstituto.HasValue; }

        public bool ShouldSerializevICMSSTRet() { return vICMSSTRet.HasValue; }

        public bool ShouldSerializevBCFCPSTRet() { return vBCFCPSTRet.HasValue; }

        public bool ShouldSerializepFCPSTRet() { return pFCPSTRet.HasValue; }

        public bool ShouldSerializevFCPSTRet() { return vFCPSTRet.HasValue; }

        public bool ShouldSerializepRedBCEfet() { return pRedBCEfet.HasValue; }

        public bool ShouldSerializevBCEfet() { return vBCEfet.HasValue; }

        public bool ShouldSerializepICMSEfet() { return pICMSEfet.HasValue; }

        public bool ShouldSerializevICMSEfet() { return vICMSEfet.HasValue; }
    }

    /// <summary>
    /// Simples Nacional, outros.
    /// </summary>
    public class ICMSSN900 : ICMSSimplesNacional
    {
        /// <summary>
        /// Every member is nullable and optional, including the credit pair that ICMSSN101 and
        /// ICMSSN201 always write. vBC is declared before pRedBC, as in ICMS90, and the credit pair
        /// follows the FCP-ST trio.
        /// </summary>
        private decimal? _vBC;
        private decimal? _pRedBC;
        private decimal? _pICMS;
        private decimal? _vICMS;
        private decimal? _pMVAST;
        private decimal? _pRedBCST;
        private decimal? _vBCST;
        private decimal? _pICMSST;
        private decimal? _vICMSST;
        private decimal? _vBCFCPST;
        private decimal? _pFCPST;
        private decimal? _vFCPST;
        private decimal? _pCredSN;
        private decimal? _vCredICMSSN;

        /// <summary>
        /// modBC may be null together with every own-operation value, leaving only the substitution
        /// or credit members, or nothing beyond orig and CSOSN.
        /// </summary>
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal? vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pRedBC
        {
            get { return ValorHelper.Arredondar(this._pRedBC, 4); }
            set { this._pRedBC = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pICMS
        {
            get { return ValorHelper.Arredondar(this._pICMS, 4); }
            set { this._pICMS = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMS
        {
            get { return ValorHelper.Arredondar(this._vICMS, 2); }
            set { this._vICMS = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The substitution block here has no FCP part for the own operation; it runs from modBCST
        /// straight into pMVAST.
        /// </summary>
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST
        {
            get { return ValorHelper.Arredondar(this._pMVAST, 4); }
            set { this._pMVAST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? pRedBCST
        {
            get { return ValorHelper.Arredondar(this._pRedBCST, 4); }
            set { this._pRedBCST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vBCST
        {
            get { return ValorHelper.Arredondar(this._vBCST, 2); }
            set { this._vBCST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pICMSST
        {
            get { return ValorHelper.Arredondar(this._pICMSST, 4); }
            set { this._pICMSST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vICMSST
        {
            get { return ValorHelper.Arredondar(this._vICMSST, 2); }
            set { this._vICMSST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vBCFCPST
        {
            get { return ValorHelper.Arredondar(this._vBCFCPST, 2); }
            set { this._vBCFCPST = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? pFCPST
        {
            get { return ValorHelper.Arredondar(this._pFCPST, 4); }
            set { this._pFCPST = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vFCPST
        {
            get { return ValorHelper.Arredondar(this._vFCPST, 2); }
            set { this._vFCPST = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The credit pair uses Arredondar with 4 for the rate and 2 for the value, the same as the
        /// other Simples groups.
        /// </summary>
        public decimal? pCredSN
        {
            get { return ValorHelper.Arredondar(this._pCredSN, 4); }
            set { this._pCredSN = ValorHelper.Arredondar(value, 4); }
        }

        public decimal? vCredICMSSN
        {
            get { return ValorHelper.Arredondar(this._vCredICMSSN, 2); }
            set { this._vCredICMSSN = ValorHelper.Arredondar(value, 2); }
        }

        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepRedBC() { return pRedBC.HasValue; }

        public bool ShouldSerializepICMS() { return pICMS.HasValue; }

        public bool ShouldSerializevICMS() { return vICMS.HasValue; }

        public bool ShouldSerializemodBCST() { return modBCST.HasValue; }

        public bool ShouldSerializepMVAST() { return pMVAST.HasValue; }

        public bool ShouldSerializepRedBCST() { return pRedBCST.HasValue; }

        public bool ShouldSerializevBCST() { return vBCST.HasValue; }

        public bool ShouldSerializepICMSST() { return pICMSST.HasValue; }

        public bool ShouldSerializevICMSST() { return vICMSST.HasValue; }

        public bool ShouldSerializevBCFCPST() { return vBCFCPST.HasValue; }

        public bool ShouldSerializepFCPST() { return pFCPST.HasValue; }

        public bool ShouldSerializevFCPST() { return vFCPST.HasValue; }

        /// <summary>
        /// Here the credit pair can be dropped, unlike in ICMSSN101 and ICMSSN201.
        /// </summary>
        public bool ShouldSerializepCredSN() { return pCredSN.HasValue; }

        public bool ShouldSerializevCredICMSSN() { return vCredICMSSN.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// ICMS devido à UF de destino nas operações interestaduais com consumidor final (grupo NA).
    /// </summary>
    public class ICMSUFDest
    {
        /// <summary>
        /// This class is not an ICMSBasico and is not in the TipoICMS list, so it carries no orig
        /// or CST and cannot be assigned to TipoICMS. All nine values are non-nullable with no
        /// ShouldSerialize methods, so every element is written, 0 included.
        /// </summary>
        private decimal _vBCUFDest;
        private decimal _vBCFCPUFDest;
        private decimal _pFCPUFDest;
        private decimal _pICMSUFDest;
        private decimal _pICMSInter;
        private decimal _pICMSInterPart;
        private decimal _vFCPUFDest;
        private decimal _vICMSUFDest;
        private decimal _vICMSUFRemet;

        /// <summary>
        /// The two bases, vBCUFDest and vBCFCPUFDest, are written first, then the four rates, then
        /// the three amounts.
        /// </summary>
        public decimal vBCUFDest
        {
            get { return ValorHelper.Arredondar(this._vBCUFDest, 2); }
            set { this._vBCUFDest = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vBCFCPUFDest
        {
            get { return ValorHelper.Arredondar(this._vBCFCPUFDest, 2); }
            set { this._vBCFCPUFDest = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pFCPUFDest
        {
            get { return ValorHelper.Arredondar(this._pFCPUFDest, 4); }
            set { this._pFCPUFDest = ValorHelper.Arredondar(value, 4); }
        }

        public decimal pICMSUFDest
        {
            get { return ValorHelper.Arredondar(this._pICMSUFDest, 4); }
            set { this._pICMSUFDest = ValorHelper.Arredondar(value, 4); }
        }

        /// <summary>
        /// pICMSInter is the one rate in this class that uses Arredondar with 2; pFCPUFDest,
        /// pICMSUFDest and pICMSInterPart use 4.
        /// </summary>
        public decimal pICMSInter
        {
            get { return ValorHelper.Arredondar(this._pICMSInter, 2); }
            set { this._pICMSInter = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pICMSInterPart
        {
            get { return ValorHelper.Arredondar(this._pICMSInterPart, 4); }
            set { this._pICMSInterPart = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vFCPUFDest
        {
            get { return ValorHelper.Arredondar(this._vFCPUFDest, 2); }
            set { this._vFCPUFDest = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Nothing here computes vICMSUFDest or vICMSUFRemet from the bases and rates; the caller
        /// sets each amount, and nothing checks that they agree.
        /// </summary>
        public decimal vICMSUFDest
        {
            get { return ValorHelper.Arredondar(this._vICMSUFDest, 2); }
            set { this._vICMSUFDest = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vICMSUFRemet
        {
            get { return ValorHelper.Arredondar(this._vICMSUFRemet, 2); }
            set { this._vICMSUFRemet = ValorHelper.Arredondar(value, 2); }
        }
    }
}
