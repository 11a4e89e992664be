/*
 * One card receipt to reconcile: posting and expected dates, NSU text, optional note number,
 * amount, the receipt's installment index, the series and the total installment count.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ConciliacaoCartaoDetalhamentoDTO
    {
        public long rcc_id { get; set; }
        public DateTime rcc_datalancamento { get; set; }
        public DateTime rcc_previsaorecebimento { get; set; }
        public string rcc_nsu { get; set; }
        public Nullable<long> ntf_numero { get; set; }
        public decimal rcc_valor { get; set; }
        /// <summary>
        /// rcc_parcelarecebimento and numeroParcelas are separate ints; nothing here checks that
        /// the index stays within 1..numeroParcelas.
        /// </summary>
        public int rcc_parcelarecebimento { get; set; }
        public string ser_serie { get; set; }
        public int numeroParcelas { get; set; }
    }
}
