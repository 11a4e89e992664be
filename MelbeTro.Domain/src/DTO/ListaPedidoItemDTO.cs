/*
 * Flat list-row record for one pdi_ line, linked to a ped_ and a pro_, with optional prg_ values
 * that are present when prg_id is set.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaPedidoItemDTO
    {
        public long pdi_id { get; set; }
        public long ped_id { get; set; }
        public long pro_id { get; set; }
        public decimal pdi_quantidade { get; set; }
        /// <summary>
        /// Unlike PedidoItemDTO, the pdi_ amounts are nullable here, while lpi_valorvenda and
        /// pdi_valorfrete default to 0.
        /// </summary>
        public decimal? pdi_valorunitario { get; set; }
        public decimal? pdi_valoracrescimo { get; set; }
        public decimal? pdi_valordesconto { get; set; }
        public decimal? pdi_valortotal { get; set; }
        public string pro_descricao { get; set; }
        public long pro_codigo { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public decimal pdi_valorfrete { get; set; }
        public string pro_ean { get; set; }
        public long? prg_id { get; set; }
        public string prg_ean { get; set; }
        public string descricaograde { get; set; }
    }
}
