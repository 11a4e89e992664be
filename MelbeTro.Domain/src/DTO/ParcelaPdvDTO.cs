/*
 * One prc_ row joined with its cpr_ header and an optional pes_ name. ntf_id and pes_id are
 * nullable.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ParcelaPdvDTO
    {
        public long cpr_id { get; set; }
        public long? ntf_id { get; set; }
        public string cpr_numerodocumento { get; set; }
        public int cpr_numeroparcelas { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public long prc_id { get; set; }
        public int prc_numeroparcela { get; set; }
        public decimal prc_valor { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public string prc_codigobarras { get; set; }
        /// <summary>
        /// prc_status is a bare int with no check here, and it reads 0 when unset.
        /// </summary>
        public int prc_status { get; set; }
    }
}
