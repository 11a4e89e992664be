/*
 * One och_ entry for chq_id, with optional cmc_, usu_, ctc_, ban_ and ctg_ id-and-description
 * pairs flattened beside it.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class OcorrenciaChequeDTO
    {
        public long och_id { get; set; }
        public long chq_id { get; set; }
        public int? cmc_id { get; set; }
        public long? usu_id { get; set; }
        public DateTime och_data { get; set; }
        /// <summary>
        /// och_status is a non-nullable int and reads 0 when unset. Nothing here checks its range.
        /// </summary>
        public int och_status { get; set; }
        public string och_observacao { get; set; }
        /// <summary>
        /// och_formapagamentorenegociacao is a nullable int. Null means none was set, and its
        /// values are not constrained here.
        /// </summary>
        public int? och_formapagamentorenegociacao { get; set; }
        public string cmc_descricao { get; set; }
        public string usu_nome { get; set; }
        public long? ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public string ban_id { get; set; }
        public string ban_descricao { get; set; }
        public long? ctg_id { get; set; }
        public string ctg_descricao { get; set; }
    }
}
