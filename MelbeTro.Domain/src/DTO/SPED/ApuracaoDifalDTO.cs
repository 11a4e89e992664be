/*
 * Pairs a dif_uf string with its decimal dif_valordifal, which defaults to 0.
 */
namespace MelbeTro.Domain.DTO.SPED
{
   public class ApuracaoDifalDTO
    {
        public string dif_uf { get; set; }
        public decimal dif_valordifal { get; set; }
    }
}
