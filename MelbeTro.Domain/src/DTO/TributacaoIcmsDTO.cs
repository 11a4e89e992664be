/*
 * Flat row of icm_ and iod_ fields. iod_id and the three percentages are nullable, so a row with
 * no iod_ part leaves them null.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class TributacaoIcmsDTO
    {
        public long icm_id { get; set; }
        public string icm_descricao { get; set; }
        public long? iod_id { get; set; }
        /// <summary>
        /// cst_id and cso_id are strings, not numbers, so any leading zeros are kept.
        /// </summary>
        public string cst_id { get; set; }
        public string cso_id { get; set; }
        public string iod_uforigem { get; set; }
        public string iod_ufdestino { get; set; }
        public Decimal? iod_percicms { get; set; }
        public Decimal? iod_percicmsreducaobc { get; set; }
        public Decimal? iod_percdiferimentoicms { get; set; }
        public Int64? classeProduto { get; set; }
    }
}
