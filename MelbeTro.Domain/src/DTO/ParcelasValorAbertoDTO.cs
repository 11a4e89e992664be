/*
 * Row with a required prc_valor and a nullable prc_valorquitadoparcial. 100m - (decimal?)null is
 * null, so the latter needs a default before subtracting.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ParcelasValorAbertoDTO
    {
        public long prc_id { get; set; }

        public decimal prc_valor { get; set; }

        public DateTime prc_datavencimento { get; set; }
        public decimal? prc_valorquitadoparcial { get; set; }
        public int prc_status { get; set; }
    }
}
