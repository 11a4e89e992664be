/*
 * Holds three decimal quantity values for one loc_id and pro_id pair; none are nullable, so unset
 * ones read 0.
 */
namespace MelbeTro.Domain.DTO
{
    public class QuantidadeEstoqueDTO
    {
        public long loc_id { get; set; }
        public long pro_id { get; set; }
        public decimal pro_quantidadereal { get; set; }
        public decimal pro_quantidadePedido { get; set; }
        public decimal pro_quantidadeCondicional { get; set; }
    }
}
