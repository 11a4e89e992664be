/*
 * Early-payment discount rule for a client: a percentage tied to a number of days before the due
 * date, ordered by cda_ordem, with an optional sync timestamp.
 */
using System;

namespace MelbeTro.Domain.Entities
{
    public class ClienteDescontoAntecipacao
    {
        public long cda_id { get; set; }
        public long cli_id { get; set; }
        public int cda_ordem { get; set; }
        public int cda_diasantesvencimento { get; set; }
        public decimal cda_percentual { get; set; }
        public DateTime? data_sincro { get; set; }

        //Navigations
        public virtual Cliente cliente { get; set; }
    }
}
