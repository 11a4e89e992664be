/*
 * Flat record for one entry of PlanoDTO.ItemPlano: two ids, a description and three bool flags
 * that default to false.
 */
namespace MelbeTro.Domain.DTO
{
    public class ItemPlanoDTO
    {
        public int pip_id { get; set; }
        public bool pip_ativo { get; set; }
        public bool pip_disponivel { get; set; }
        public int itp_id { get; set; }
        public string itp_descricao { get; set; }
        public bool itp_exibir { get; set; }
    }
}
