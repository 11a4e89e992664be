/*
 * One paid installment in a commission report, with due and payment dates, the amount paid, and
 * the rate and commission as stored values.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ComissaoParcelasDTO
    {
        public long ntf_id { get; set; }
        public int prc_numeroparcela { get; set; }
        public DateTime prc_datavencimento { get; set; }
        /// <summary>
        /// Non-nullable, so an unpaid installment cannot hold null here; an unset value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime prc_datapagamento { get; set; }
        public decimal valorpago { get; set; }
        public decimal percentualComissao { get; set; }
        public decimal valorComissao { get; set; }
    }
}
