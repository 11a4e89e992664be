/*
 * Links a nullable rcc_id to a nullable prc_id.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class RecebeCartao
    {
        public long? rcc_id { get; set; }
        public long? prc_id { get; set; }
    }
}
