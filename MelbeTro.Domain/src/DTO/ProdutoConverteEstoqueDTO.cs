/*
 * Links product pro_id to base product pro_idbase through pce_fatorconversao. The factor isn't
 * validated, so 0 is accepted.
 */
namespace MelbeTro.Domain.DTO
{
    public class ProdutoConverteEstoqueDTO
    {
        public long pce_id { get; set; }
        public long pro_id { get; set; }
        public long pro_idbase { get; set; }
        public decimal pce_fatorconversao { get; set; }
    }
}
