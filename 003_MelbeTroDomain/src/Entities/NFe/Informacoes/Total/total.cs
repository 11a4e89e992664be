using MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Total
{
    /// <summary>
    /// Totais da NF-e (grupo W).
    /// </summary>
    public class total
    {
        public ICMSTot ICMSTot { get; set; }

        public ISSQNtot ISSQNtot { get; set; }

        public retTrib retTrib { get; set; }

        public ISTot ISTot { get; set; }

        public IBSCBSTot IBSCBSTot { get; set; }
    }

    /// <summary>
    /// Totais referentes ao ICMS (grupo W02).
    /// </summary>
    public class ICMSTot
    {
        public decimal vBC { get; set; }

        public decimal vICMS { get; set; }

        public decimal vICMSDeson { get; set; }

        public decimal? vFCPUFDest { get; set; }

        public decimal? vICMSUFDest { get; set; }

        public decimal? vICMSUFRemet { get; set; }

        public decimal vFCP { get; set; }

        public decimal vBCST { get; set; }

        public decimal vST { get; set; }

        public decimal vFCPST { get; set; }

        public decimal vFCPSTRet { get; set; }

        public decimal vProd { get; set; }

        public decimal vFrete { get; set; }

        public decimal vSeg { get; set; }

        public decimal vDesc { get; set; }

        public decimal vII { get; set; }

        public decimal vIPI { get; set; }

        public decimal vIPIDevol { get; set; }

        public decimal vPIS { get; set; }

        public decimal vCOFINS { get; set; }

        public decimal vOutro { get; set; }

        public decimal vNF { get; set; }

        public decimal vTotTrib { get; set; }

        public bool ShouldSerializevFCPUFDest() { return vFCPUFDest.HasValue; }

        public bool ShouldSerializevICMSUFDest() { return vICMSUFDest.HasValue; }

        public bool ShouldSerializevICMSUFRemet() { return vICMSUFRemet.HasValue; }
    }

    /// <summary>
    /// Totais referentes ao ISSQN (grupo W17).
    /// </summary>
    public class ISSQNtot
    {
        public decimal? vServ { get; set; }

        public decimal? vBC { get; set; }

        public decimal? vISS { get; set; }

        public decimal? vPIS { get; set; }

        public decimal? vCOFINS { get; set; }

        public decimal? vDeducao { get; set; }

        public decimal? vOutro { get; set; }

        public decimal? vDescIncond { get; set; }

        public decimal? vDescCond { get; set; }

        public decimal? vISSRet { get; set; }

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
        public decimal? vRetPIS { get; set; }

        public decimal? vRetCOFINS { get; set; }

        public decimal? vRetCSLL { get; set; }

        public decimal? vBCIRRF { get; set; }

        public decimal? vIRRF { get; set; }

        public decimal? vRetPrev { get; set; }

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
        public decimal vIS { get; set; }
    }
}
