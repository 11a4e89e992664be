/*
 * One prc_ row under cpr_id with an optional bol_id, three dates and a partial value.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ParcelasDTO
    {
        public long prc_id { get; set; }
        public long cpr_id { get; set; }
        public long? bol_id { get; set; }
        public int prc_numeroparcela { get; set; }
        public decimal prc_valor { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public DateTime? prc_dataprevisao { get; set; }
        public DateTime? prc_dataprorrogacao { get; set; }
        public string prc_codigobarras { get; set; }
        public int prc_status { get; set; }
        /// <summary>
        /// prc_estornado and prc_status are kept apart, and nothing here ties one to the other.
        /// </summary>
        public bool prc_estornado { get; set; }
        public string prc_numeroduplicata { get; set; }

        /// <summary>
        /// prc_valorquitadoparcial is nullable, so readers can tell null apart from 0.
        /// </summary>
        public decimal? prc_valorquitadoparcial { get; set; }
    }
}
