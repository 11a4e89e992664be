/*
 * Wraps one nullable int, maximo, which is null when unset.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class MaxDTO
    {
        public int? maximo { get; set; }
    }
}
