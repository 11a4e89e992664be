/*
 * Pairs an int ctx_id with a decimal mvx_valormovimento amount and nothing else.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class SuprimentoSangriaPdvDTO
    {
        public int ctx_id { get; set; }
        public decimal mvx_valormovimento { get; set; }
    }
}
