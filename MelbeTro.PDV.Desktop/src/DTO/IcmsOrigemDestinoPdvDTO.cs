/*
 * Plain data holder with a long id, two decimal percentages and two codes kept as strings.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class IcmsOrigemDestinoPdvDTO
    {
        public long icm_id { get; set; }
        public decimal iod_percicms { get; set; }
        public decimal iod_percicmsreducaobc { get; set; }
        /// <summary>
        /// Because both codes are strings, any leading zeros are preserved as given.
        /// </summary>
        public string cst_id { get; set; }
        public string cso_id { get; set; }
    }
}
