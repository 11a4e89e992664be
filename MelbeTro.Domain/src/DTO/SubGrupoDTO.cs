/*
 * Holds one sgp_ entry with gru_id and gru_nome flattened beside it, plus sgp_ativo.
 */
namespace MelbeTro.Domain.DTO
{
    public class SubGrupoDTO
    {
        public long sgp_id { get; set; }
        public string sgp_nome { get; set; }
        public long gru_id { get; set; }
        public string gru_nome { get; set; }
        public bool sgp_ativo { get; set; }
    }
}
