/*
 * Holds totals for a loc_id and an optional ven_id: totalVenda, totalDevolucao and
 * valorVendaLiquida, all nullable and none derived from the others in this class.
 */
namespace MelbeTro.Domain.DTO.Vendas
{
    public class RetornaVendasVendedorDTO
    {
        public  long loc_id { get; set; }
        public  long? ven_id { get; set; }
        public  string pes_nome { get; set; }
        public  decimal? totalVenda { get; set; }
        public  decimal? totalDevolucao { get; set; }
        public  decimal? valorVendaLiquida { get; set; }
    }
}
