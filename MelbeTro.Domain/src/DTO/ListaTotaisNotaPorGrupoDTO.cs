/*
 * Totals for one gru_ group, holding a list of subgroup totals.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ListaTotaisNotaPorGrupoDTO
    {
        public long gru_id { get; set; }
        public decimal gru_valortotalgrupo { get; set; }
        public string gru_nome { get; set; }
        public List<ListaTotaisSubGrupoDTO> listaTotSubGrupo { get; set; }
        
        /// <summary>
        /// Creating the list here means listaTotSubGrupo is not null after construction, so callers
        /// can Add to it at once. gru_valortotalgrupo is not recomputed from that list.
        /// </summary>
        public ListaTotaisNotaPorGrupoDTO()
        {
            listaTotSubGrupo = new List<ListaTotaisSubGrupoDTO>();
        }
    }
}
