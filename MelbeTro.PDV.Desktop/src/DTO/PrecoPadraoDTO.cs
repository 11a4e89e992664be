/*
 * Wraps a single decimal lpi_valorvenda value and carries no other data.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class PrecoPadraoDTO
    {
        public decimal lpi_valorvenda { get; set; }
        
    }
}
