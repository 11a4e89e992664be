/*
 * Flat property bag that pairs a ctg_ record with its ctc_ and dre_ fields, plus a list of
 * ContaGerencialConfiguracaoDTO entries that the constructor starts empty so callers can add to it
 * at once.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ContaGerencialDTO
    {
        public long ctg_id { get; set; }
        public int emp_id { get; set; }
        public long ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public string ctg_descricaoResumida { get; set; }
        /// <summary>
        /// Nullable, unlike ctc_id, so a record can carry no dre_ link; the dre_ strings beside it
        /// stay null unless assigned.
        /// </summary>
        public long? dre_id { get; set; }
        public string dre_descricao { get; set; }
        public string dre_codigoestruturado { get; set; }
        public string ctg_descricao { get; set; }
        public string ctg_observacoes { get; set; }
        public bool ctg_ativo { get; set; }
        public List<ContaGerencialConfiguracaoDTO> conta { get; set; }

        public ContaGerencialDTO()
        {
            conta = new List<ContaGerencialConfiguracaoDTO>();
        }
    }
}
