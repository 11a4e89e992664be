/*
 * One element of PedidoPdvDTO.itens: product id and description, a quantity, unit, total and
 * discount amounts, nullable pdi_valoripi and pdi_valoricms values, and an optional prg_id.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class PedidoItemPdvDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public decimal quantidade { get; set; }
        public decimal valorUnitario { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from quantidade times valorUnitario.
        /// </summary>
        public decimal valorTotalItem { get; set; }
        public decimal valorDescontoItem { get; set; }
        public decimal? pdi_valoripi { get; set; }
        public decimal? pdi_valoricms { get; set; }
        public long? prg_id { get; set; }
        public string mgp_descricao { get; set; }
    }
}
