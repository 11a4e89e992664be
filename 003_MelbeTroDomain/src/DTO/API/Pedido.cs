using System;
namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Every amount is non-nullable and reads 0 when unset. Bases, percentages and tax values are
    /// carried as supplied, and none is computed from another here.
    /// </summary>
    public class ItemPedido
    {
        public Int64 pro_id { get; set; }
        public Int64? prg_id { get; set; }
        public Decimal pdi_valortotal { get; set; }
        public Decimal pdi_valordesconto { get; set; }
        public Decimal pdi_valoracrescimo { get; set; }
        public Decimal pdi_valorunitario { get; set; }
        public Decimal pdi_quantidade { get; set; }
        public Decimal pdi_basecalculoicms { get; set; }
        public Decimal pdi_percentualicms { get; set; }
        public Decimal pdi_valoricms { get; set; }
        public Decimal pdi_basecalculoicmsst { get; set; }
        public Decimal pdi_percentualicmsst { get; set; }
        public Decimal pdi_valoricmsst { get; set; }
        public Decimal pdi_basecalculoipi { get; set; }
        public Decimal pdi_percentualipi { get; set; }
        public Decimal pdi_valoripi { get; set; }
    }

    /// <summary>
    /// cpg_id may be null. fpg_id and the value are required.
    /// </summary>
    public class FaturaPedido
    {
        public Int64 fpg_id { get; set; }
        public Int64? cpg_id { get; set; }
        public Decimal pfp_valor { get; set; }
    }
}
