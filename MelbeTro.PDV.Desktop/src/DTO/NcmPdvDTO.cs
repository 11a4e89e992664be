/*
 * Plain data holder with a long id, a decimal percentage and a code kept as a string.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class NcmPdvDTO
    {
        public long ncm_id { get; set; }
        public decimal ncm_percentual { get; set; }
        public string ncm_codigo { get; set; }
    }
}
