/*
 * Ties pdi_id to prg_id with quantity, acrescimo and desconto as non-nullable decimals that read 0
 * when unset.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class PedidoItemGradePdvDTO
    {
        public long pig_id { get; set; }
        public long pdi_id { get; set; }
        public long prg_id { get; set; }
        public decimal pig_quantidade { get; set; }
        public decimal pig_acrescimo { get; set; }
        public decimal pig_desconto { get; set; }
    }
}
