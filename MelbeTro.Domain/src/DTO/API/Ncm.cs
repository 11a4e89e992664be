/*
 * NCM data with its IPI tax situation for entry and for exit, plus its list of MVA
 * origin-destination rows.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class Ncm
    {
        public long ncm_id { get; set; }
        public string ncm_codigo { get; set; }
        public string ncm_extipi { get; set; }
        public string ncm_descricao { get; set; }
        public decimal? ncm_percentual { get; set; }
        public CstIpiNcmDTO cip_entrada { get; set; }
        public CstIpiNcmDTO cip_saida { get; set; }
        public List<MvaOrigemDestino> listaMvaOrigemDestino { get; set; }
    }

    public class CstIpiNcmDTO
    {
        /// <summary>
        /// A string id, unlike the numeric ids elsewhere in this file.
        /// </summary>
        public string cip_id { get; set; }
        public string cip_descricao { get; set; }
    }
}
