/*
 * Links one prc_id to bol_id, rem_id, ban_id and isp_id. Every numeric id is non-nullable and
 * defaults to 0.
 */
namespace MelbeTro.Domain.DTO
{
    public class ParcelaBoletoDTO
    {
        public long prc_id { get; set; }
        public long bol_id { get; set; }
        public long rem_id { get; set; }
        public string ban_id { get; set; }
        public long isp_id { get; set; }
    }
}
