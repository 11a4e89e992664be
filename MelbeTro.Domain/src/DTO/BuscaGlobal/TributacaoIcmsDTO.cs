/*
 * Holds four fields: a long key, an int emp_id, a description and a bool defaulting to false.
 */
namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class TributacaoIcmsDTO
    {
        public long icm_id { get; set; }
        public int emp_id { get; set; }
        public string icm_descricao { get; set; }
        public bool icm_ativo { get; set; }
    }
}
