/*
 * Groups optional vig_id, icm_id, ncm_id and cen_id values with a list of ProdutoAlterarDTO
 * entries, each pairing a required pro_id with its own non-nullable icm_id.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class ProdutoManutencaoDTO
    {
        public int? vig_id { get; set;}

        public long? icm_id { get; set; }

        public long? ncm_id { get; set; }

        public int? cen_id { get; set; }

        public List<ProdutoAlterarDTO> produtos { get; set; }

    }

    public class ProdutoAlterarDTO
    {
        public long pro_id { get; set; }

        public long icm_id { get; set; }
    }
}
