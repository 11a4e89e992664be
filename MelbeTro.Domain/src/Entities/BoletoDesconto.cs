/*
 * Discount tier of a boleto, ordered by bds_ordem, with a limit date and both a percentage and a
 * value.
 */
using System;

namespace MelbeTro.Domain.Entities
{
    public class BoletoDesconto
    {
        public Int64 bds_id { get; set; }
        public Int64 bol_id { get; set; }
        public Int16 bds_ordem { get; set; }
        public DateTime bds_datalimite { get; set; }
        public decimal bds_percentual { get; set; }
        public decimal bds_valor { get; set; }

        public virtual Boleto boleto { get; set; }
    }
}
