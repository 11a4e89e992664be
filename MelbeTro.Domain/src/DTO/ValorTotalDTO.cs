/*
 * Wraps one nullable decimal total; null means no value was set.
 */
namespace MelbeTro.Domain.DTO
{
    public class ValorTotalDTO
    {
        public decimal? ValorTotal { get; set; }
    }
}
