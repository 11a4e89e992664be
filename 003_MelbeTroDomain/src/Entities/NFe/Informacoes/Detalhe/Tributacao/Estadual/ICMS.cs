using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual
{
    /// <summary>
    /// Grupo ICMS do item: holds one of the CST/CSOSN groups below, written under its own element
    /// name.
    /// </summary>
    public class ICMS
    {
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
        public OrigemMercadoria orig { get; set; }

        public Csticms CST { get; set; }

        public bool ShouldSerializeCST() { return !(this is ICMSSimplesNacional); }
    }

    /// <summary>
    /// Base of the Simples Nacional groups (CSOSN).
    /// </summary>
    public abstract class ICMSSimplesNacional : ICMSBasico
    {
        public Csosnicms CSOSN { get; set; }
    }

    /// <summary>
    /// Tributada integralmente.
    /// </summary>
    public class ICMS00 : ICMSBasico
    {
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal vBC { get; set; }

        public decimal pICMS { get; set; }

        public decimal vICMS { get; set; }

        public decimal? pFCP { get; set; }

        public decimal? vFCP { get; set; }

        public bool ShouldSerializepFCP() { return pFCP.HasValue; }

        public bool ShouldSerializevFCP() { return vFCP.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// Tributada e com cobrança do ICMS por substituição tributária.
    /// </summary>
    public class ICMS10 : ICMSBasico
    {
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal vBC { get; set; }

        public decimal pICMS { get; set; }

        public decimal vICMS { get; set; }

        public decimal? vBCFCP { get; set; }

        public decimal? pFCP { get; set; }

        public decimal? vFCP { get; set; }

        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST { get; set; }

        public decimal? pRedBCST { get; set; }

        public decimal vBCST { get; set; }

        public decimal pICMSST { get; set; }

        public decimal vICMSST { get; set; }

        public decimal? vBCFCPST { get; set; }

        public decimal? pFCPST { get; set; }

        public decimal? vFCPST { get; set; }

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
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal pRedBC { get; set; }

        public decimal vBC { get; set; }

        public decimal pICMS { get; set; }

        public decimal vICMS { get; set; }

        public decimal? vBCFCP { get; set; }

        public decimal? pFCP { get; set; }

        public decimal? vFCP { get; set; }

        public decimal? vICMSDeson { get; set; }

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
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST { get; set; }

        public decimal? pRedBCST { get; set; }

        public decimal vBCST { get; set; }

        public decimal pICMSST { get; set; }

        public decimal vICMSST { get; set; }

        public decimal? vBCFCPST { get; set; }

        public decimal? pFCPST { get; set; }

        public decimal? vFCPST { get; set; }

        public decimal? vICMSDeson { get; set; }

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
        public decimal? vICMSDeson { get; set; }

        public MotivoDesoneracao? motDesICMS { get; set; }

        public bool ShouldSerializevICMSDeson() { return vICMSDeson.HasValue; }

        public bool ShouldSerializemotDesICMS() { return motDesICMS.HasValue; }
    }

    /// <summary>
    /// Diferimento.
    /// </summary>
    public class ICMS51 : ICMSBasico
    {
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal? pRedBC { get; set; }

        public decimal? vBC { get; set; }

        public decimal? pICMS { get; set; }

        public decimal? vICMSOp { get; set; }

        public decimal? pDif { get; set; }

        public decimal? vICMSDif { get; set; }

        public decimal? vICMS { get; set; }

        public decimal? vBCFCP { get; set; }

        public decimal? pFCP { get; set; }

        public decimal? vFCP { get; set; }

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
        public decimal? vBCSTRet { get; set; }

        public decimal? pST { get; set; }

        public decimal? vICMSSubstituto { get; set; }

        public decimal? vICMSSTRet { get; set; }

        public decimal? vBCFCPSTRet { get; set; }

        public decimal? pFCPSTRet { get; set; }

        public decimal? vFCPSTRet { get; set; }

        public decimal? pRedBCEfet { get; set; }

        public decimal? vBCEfet { get; set; }

        public decimal? pICMSEfet { get; set; }

        public decimal? vICMSEfet { get; set; }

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
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal pRedBC { get; set; }

        public decimal vBC { get; set; }

        public decimal pICMS { get; set; }

        public decimal vICMS { get; set; }

        public decimal? vBCFCP { get; set; }

        public decimal? pFCP { get; set; }

        public decimal? vFCP { get; set; }

        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST { get; set; }

        public decimal? pRedBCST { get; set; }

        public decimal vBCST { get; set; }

        public decimal pICMSST { get; set; }

        public decimal vICMSST { get; set; }

        public decimal? vBCFCPST { get; set; }

        public decimal? pFCPST { get; set; }

        public decimal? vFCPST { get; set; }

        public decimal? vICMSDeson { get; set; }

        public MotivoDesoneracao? motDesICMS { get; set; }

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
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal? vBC { get; set; }

        public decimal? pRedBC { get; set; }

        public decimal? pICMS { get; set; }

        public decimal? vICMS { get; set; }

        public decimal? vBCFCP { get; set; }

        public decimal? pFCP { get; set; }

        public decimal? vFCP { get; set; }

        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST { get; set; }

        public decimal? pRedBCST { get; set; }

        public decimal? vBCST { get; set; }

        public decimal? pICMSST { get; set; }

        public decimal? vICMSST { get; set; }

        public decimal? vBCFCPST { get; set; }

        public decimal? pFCPST { get; set; }

        public decimal? vFCPST { get; set; }

        public decimal? vICMSDeson { get; set; }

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
        public decimal vBCSTRet { get; set; }

        public decimal? pST { get; set; }

        public decimal? vICMSSubstituto { get; set; }

        public decimal vICMSSTRet { get; set; }

        public decimal vBCSTDest { get; set; }

        public decimal vICMSSTDest { get; set; }

        public bool ShouldSerializepST() { return pST.HasValue; }

        public bool ShouldSerializevICMSSubstituto() { return vICMSSubstituto.HasValue; }
    }

    /// <summary>
    /// Simples Nacional com permissão de crédito.
    /// </summary>
    public class ICMSSN101 : ICMSSimplesNacional
    {
        public decimal pCredSN { get; set; }

        public decimal vCredICMSSN { get; set; }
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
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST { get; set; }

        public decimal? pRedBCST { get; set; }

        public decimal vBCST { get; set; }

        public decimal pICMSST { get; set; }

        public decimal vICMSST { get; set; }

        public decimal? vBCFCPST { get; set; }

        public decimal? pFCPST { get; set; }

        public decimal? vFCPST { get; set; }

        public decimal pCredSN { get; set; }

        public decimal vCredICMSSN { get; set; }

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
        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST { get; set; }

        public decimal? pRedBCST { get; set; }

        public decimal vBCST { get; set; }

        public decimal pICMSST { get; set; }

        public decimal vICMSST { get; set; }

        public decimal? vBCFCPST { get; set; }

        public decimal? pFCPST { get; set; }

        public decimal? vFCPST { get; set; }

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
        public decimal? vBCSTRet { get; set; }

        public decimal? pST { get; set; }

        public decimal? vICMSSubstituto { get; set; }

        public decimal? vICMSSTRet { get; set; }

        public decimal? vBCFCPSTRet { get; set; }

        public decimal? pFCPSTRet { get; set; }

        public decimal? vFCPSTRet { get; set; }

        public decimal? pRedBCEfet { get; set; }

        public decimal? vBCEfet { get; set; }

        public decimal? pICMSEfet { get; set; }

        public decimal? vICMSEfet { get; set; }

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
        public ModalidadeBaseCalculo? modBC { get; set; }

        public decimal? vBC { get; set; }

        public decimal? pRedBC { get; set; }

        public decimal? pICMS { get; set; }

        public decimal? vICMS { get; set; }

        public ModalidadeBaseCalculoST? modBCST { get; set; }

        public decimal? pMVAST { get; set; }

        public decimal? pRedBCST { get; set; }

        public decimal? vBCST { get; set; }

        public decimal? pICMSST { get; set; }

        public decimal? vICMSST { get; set; }

        public decimal? vBCFCPST { get; set; }

        public decimal? pFCPST { get; set; }

        public decimal? vFCPST { get; set; }

        public decimal? pCredSN { get; set; }

        public decimal? vCredICMSSN { get; set; }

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

        public bool ShouldSerializepCredSN() { return pCredSN.HasValue; }

        public bool ShouldSerializevCredICMSSN() { return vCredICMSSN.HasValue; }

        public bool ShouldSerializemodBC() { return modBC.HasValue; }
    }

    /// <summary>
    /// ICMS devido à UF de destino nas operações interestaduais com consumidor final (grupo NA).
    /// </summary>
    public class ICMSUFDest
    {
        public decimal vBCUFDest { get; set; }

        public decimal vBCFCPUFDest { get; set; }

        public decimal pFCPUFDest { get; set; }

        public decimal pICMSUFDest { get; set; }

        public decimal pICMSInter { get; set; }

        public decimal pICMSInterPart { get; set; }

        public decimal vFCPUFDest { get; set; }

        public decimal vICMSUFDest { get; set; }

        public decimal vICMSUFRemet { get; set; }
    }
}
