/*
 * One subgroup total. gru_id links it to a group, and nothing here checks that link.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaTotaisSubGrupoDTO
    {
        public long gru_id { get; set; }
        public long sgp_id { get; set; }
        public string sgp_nome { get; set; }
        public decimal sgp_valortotalsubgrupo { get; set; }
    }
}
