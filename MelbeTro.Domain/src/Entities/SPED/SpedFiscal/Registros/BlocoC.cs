using MelbeTro.Domain.Enuns;
using System;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC
{
    // EFD ICMS/IPI, bloco C: documentos fiscais I (mercadorias, ICMS/IPI).
    // Fields are named after the layout's; a register that no builder fills has none.

    /// <summary>
    /// Registro C100: Nota fiscal (códigos 01, 1B, 04, 55 e 65).
    /// </summary>
    public class RegistroC100
    {
        public int IndOper { get; set; }

        public int IndEmit { get; set; }

        public string CodPart { get; set; }

        public string CodMod { get; set; }

        public int CodSit { get; set; }

        public string Ser { get; set; }

        public string NumDoc { get; set; }

        public string ChvNfe { get; set; }

        public DateTime DtDoc { get; set; }

        public DateTime? DtEs { get; set; }

        public decimal VlDoc { get; set; }

        public decimal VlDesc { get; set; }

        public decimal VlAbatNt { get; set; }

        public decimal VlMerc { get; set; }

        public int IndFrt { get; set; }

        public decimal VlFrt { get; set; }

        public decimal VlSeg { get; set; }

        public decimal VlOutDa { get; set; }

        public decimal VlBcIcms { get; set; }

        public decimal VlIcms { get; set; }

        public decimal VlBcIcmsSt { get; set; }

        public decimal VlIcmsSt { get; set; }

        public decimal VlIpi { get; set; }

        public decimal VlPis { get; set; }

        public decimal VlCofins { get; set; }

        public decimal VlPisSt { get; set; }

        public decimal VlCofinsSt { get; set; }
    }

    /// <summary>
    /// Registro C101: Informação complementar dos documentos fiscais de operações interestaduais destinadas a consumidor final (EC 87/15).
    /// </summary>
    public class RegistroC101
    {
        public decimal? VlFcpUfDest { get; set; }

        public decimal VlIcmsUfDest { get; set; }

        public decimal VlIcmsUfRem { get; set; }
    }

    /// <summary>
    /// Registro C110: Informação complementar da nota fiscal.
    /// </summary>
    public class RegistroC110
    {
        public string CodInf { get; set; }

        public string TxtCompl { get; set; }
    }

    /// <summary>
    /// Registro C113: Documento fiscal referenciado.
    /// </summary>
    public class RegistroC113
    {
        public int IndOper { get; set; }

        public int IndEmit { get; set; }

        public string CodPart { get; set; }

        public int CodMod { get; set; }

        public string Ser { get; set; }

        public string Sub { get; set; }

        public string NumDoc { get; set; }

        public DateTime DtDoc { get; set; }

        public string ChvDoce { get; set; }
    }

    /// <summary>
    /// Registro C115: Local da coleta e/ou entrega.
    /// </summary>
    public class RegistroC115
    {
    }

    /// <summary>
    /// Registro C116: Cupom fiscal eletrônico referenciado.
    /// </summary>
    public class RegistroC116
    {
    }

    /// <summary>
    /// Registro C120: Complemento de documento: operações de importação.
    /// </summary>
    public class RegistroC120
    {
    }

    /// <summary>
    /// Registro C140: Fatura.
    /// </summary>
    public class RegistroC140
    {
        public int IndEmit { get; set; }

        public int IndTit { get; set; }

        public string DescTit { get; set; }

        public string NumTit { get; set; }

        public int QtdParc { get; set; }

        public decimal VlTit { get; set; }
    }

    /// <summary>
    /// Registro C141: Vencimento da fatura.
    /// </summary>
    public class RegistroC141
    {
        public int NumParc { get; set; }

        public DateTime DtVcto { get; set; }

        public decimal VlParc { get; set; }
    }

    /// <summary>
    /// Registro C160: Volumes transportados.
    /// </summary>
    public class RegistroC160
    {
    }

    /// <summary>
    /// Registro C170: Itens do documento.
    /// </summary>
    public class RegistroC170
    {
        public int NumItem { get; set; }

        public string CodItem { get; set; }

        public string DescrCompl { get; set; }

        public decimal Qtd { get; set; }

        public string Unid { get; set; }

        public decimal VlItem { get; set; }

        public decimal VlDesc { get; set; }

        public IndMovFisicaItem IndMov { get; set; }

        public string CstIcms { get; set; }

        public int Cfop { get; set; }

        public string CodNat { get; set; }

        public decimal VlBcIcms { get; set; }

        public decimal AliqIcms { get; set; }

        public decimal VlIcms { get; set; }

        public decimal VlBcIcmsSt { get; set; }

        public decimal AliqSt { get; set; }

        public decimal VlIcmsSt { get; set; }

        public IndPeriodoApuracaoIpi IndApur { get; set; }

        public string CstIpi { get; set; }

        public string CodEnq { get; set; }

        public decimal VlBcIpi { get; set; }

        public decimal AliqIpi { get; set; }

        public decimal VlIpi { get; set; }

        public int CstPis { get; set; }

        public decimal VlBcPis { get; set; }

        public decimal AliqPis { get; set; }

        public decimal VlPis { get; set; }

        public int CstCofins { get; set; }

        public decimal VlBcCofins { get; set; }

        public decimal AliqCofins { get; set; }

        public decimal VlCofins { get; set; }
    }

    /// <summary>
    /// Registro C171: Armazenamento de combustíveis.
    /// </summary>
    public class RegistroC171
    {
    }

    /// <summary>
    /// Registro C172: Operações com ISSQN.
    /// </summary>
    public class RegistroC172
    {
    }

    /// <summary>
    /// Registro C173: Operações com medicamentos.
    /// </summary>
    public class RegistroC173
    {
    }

    /// <summary>
    /// Registro C174: Operações com armas de fogo.
    /// </summary>
    public class RegistroC174
    {
    }

    /// <summary>
    /// Registro C175: Operações com veículos novos.
    /// </summary>
    public class RegistroC175
    {
    }

    /// <summary>
    /// Registro C176: Ressarcimento de ICMS e FCP em operações com substituição tributária.
    /// </summary>
    public class RegistroC176
    {
    }

    /// <summary>
    /// Registro C179: Informações complementares ST.
    /// </summary>
    public class RegistroC179
    {
    }

    /// <summary>
    /// Registro C190: Registro analítico do documento.
    /// </summary>
    public class RegistroC190
    {
        public string CstIcms { get; set; }

        public int Cfop { get; set; }

        public decimal AliqIcms { get; set; }

        public decimal VlOpr { get; set; }

        public decimal VlBcIcms { get; set; }

        public decimal VlIcms { get; set; }

        public decimal VlBcIcmsSt { get; set; }

        public decimal VlIcmsSt { get; set; }

        public decimal VlRedBc { get; set; }

        public decimal VlIpi { get; set; }

        public string CodObs { get; set; }
    }

    /// <summary>
    /// Registro C195: Observações do lançamento fiscal.
    /// </summary>
    public class RegistroC195
    {
        public string CodObs { get; set; }

        public string TxtCompl { get; set; }
    }

    /// <summary>
    /// Registro C197: Outras obrigações tributárias, ajustes e informações de valores provenientes de documento fiscal.
    /// </summary>
    public class RegistroC197
    {
        public string CodAj { get; set; }

        public string DescrComplAj { get; set; }

        public string CodItem { get; set; }

        public decimal VlBcIcms { get; set; }

        public decimal VlIcms { get; set; }
    }
}
