/*
 * One payment method used on a note: method id and description, an optional payment-term id and
 * description, and the amount.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalFormaPagamentoDTO
    {
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        /// <summary>
        /// Nullable, so a payment may have no term; cpg_descricao is then null or empty.
        /// </summary>
        public Nullable<long> cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal nfp_valor { get; set; }
    }
}
