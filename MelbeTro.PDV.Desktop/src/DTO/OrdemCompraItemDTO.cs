
/*
 * Item row of ocp_ values joined with pro_, prg_, mgp_ and ump_ fields. Nearly every value-type
 * field is nullable, so an absent column reads null instead of a default.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class OrdemCompraItemDTO
    {
        public long? ocp_id { get; set; }
        public long? orc_id { get; set; }
        public decimal? ocp_quantidade { get; set; }
        public long? prg_id { get; set; }
        public decimal? ocp_valorun { get; set; }
        public decimal? ocp_desconto { get; set; }
        public decimal? ocp_frete { get; set; }
        /// <summary>
        /// ocp_valortotal is stored as given; nothing here derives it from quantity, unit value,
        /// discount or freight.
        /// </summary>
        public decimal? ocp_valortotal { get; set; }
        public long? pro_id { get; set; }
        public long? pro_codigo { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public string pro_referencia { get; set; }
        public string pro_ean { get; set; }
        public string pro_descricao { get; set; }
        public string prg_ean { get; set; }
        public string prg_codigoetiqueta { get; set; }
        public string mgp_descricao { get; set; }
        public int? ump_casasdecimais { get; set; }
        /// <summary>
        /// ocp_quantidaderecebida is the only non-nullable value-type field in this class and reads
        /// 0 when unset, unlike ocp_quantidade.
        /// </summary>
        public decimal ocp_quantidaderecebida { get; set; }
        public decimal? lpi_valorvenda { get; set; }
    }
}
