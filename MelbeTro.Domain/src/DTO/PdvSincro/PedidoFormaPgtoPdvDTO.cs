/*
 * One payment line of an order made of ids and an amount, all non-nullable and defaulting to 0.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class PedidoFormaPgtoPdvDTO
    {
        public long pfp_id { get; set; }
        public long ped_id { get; set; }
        public long fpg_id { get; set; }
        public long cpg_id { get; set; }
        public decimal pfp_valor { get; set; }
    }
}
