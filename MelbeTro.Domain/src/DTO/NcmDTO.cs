/*
 * A row of ncm_ fields with cip_entrada and cip_saida. ncm_percentual is nullable, and emp_id is
 * an int while ncm_id is a long.
 */
namespace MelbeTro.Domain.DTO
{
    public class NcmDTO
    {
        public long ncm_id { get; set; }
        public string cip_entrada { get; set; }
        public string cip_saida { get; set; }
        public int emp_id { get; set; }
        public string ncm_codigo { get; set; }
        public string ncm_extipi { get; set; }
        public string ncm_descricao { get; set; }
        public decimal? ncm_percentual { get; set; }
    }
}
