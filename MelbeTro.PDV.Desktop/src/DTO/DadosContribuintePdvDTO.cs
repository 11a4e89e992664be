/*
 * Plain data holder with ids and settings. emp_id is an int, while loc_id is a long.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class DadosContribuintePdvDTO
    {
        public int emp_id { get; set; }
        public int emp_regimetributario { get; set; }
        public long loc_id { get; set; }
        public int loc_tipocontribuinte { get; set; }
        /// <summary>
        /// The only nullable member, so null is distinct from 0 here.
        /// </summary>
        public decimal? loc_percaliquotaissqn { get; set; }
        public string loc_uf { get; set; }
        public string loc_cep { get; set; }
    }
}
