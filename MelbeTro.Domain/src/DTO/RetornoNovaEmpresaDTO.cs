/*
 * Holds a chave string together with the emp_id, loc_id and pla_id values.
 */
namespace MelbeTro.Domain.DTO
{
    public class RetornoNovaEmpresaDTO
    {
        public string chave { get; set; }
        public int emp_id { get; set; }
        public long loc_id { get; set; }
        public int pla_id { get; set; }
    }
}
