/*
 * One payment entry that links a ped_id to an fpg_id and an optional cpg_id, with pfp_valor as its
 * non-nullable amount.
 */
namespace MelbeTro.Domain.DTO
{
    public class PedidoFormaPgtoDTO
    {
        public long pfp_id { get; set; }
        public long ped_id { get; set; }
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal pfp_valor { get; set; }
        public int? fpg_tipopagamento { get; set; }
    }
}
