/*
 * Flat product row: id, code, active flag, NCM code, and an icm_id with its description. cet_id is
 * kept as a string while the other ids are long.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO
{
    public class ProdutoManutencaoDTO
    {
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public bool pro_ativo { get; set; }
        public string cet_id { get; set; }
        public long icm_id { get; set; }
        public string ncm_codigo { get; set; }
        public string icm_descricao { get; set; }
        public string pro_descricao { get; set; }
    }
}
