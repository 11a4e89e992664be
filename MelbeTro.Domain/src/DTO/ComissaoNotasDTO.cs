/*
 * One note line in a commission report: note id, number, series, optional installment number,
 * issue date, total, rate and commission amount, and an optional cash movement value.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ComissaoNotasDTO
    {
        public long ntf_id { get; set; }
        public long ntf_numero { get; set; }
        public string ser_serie { get; set; }
        public Nullable<int> prc_numeroparcela { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public decimal valorTotalNota { get; set; }
        /// <summary>
        /// percentualComissao and valorComissao are both stored; nothing here computes one from
        /// valorTotalNota and the other.
        /// </summary>
        public decimal percentualComissao { get; set; }
        public decimal valorComissao { get; set; }
        /// <summary>
        /// Nullable, so a note without a matching movement can be told apart from one whose
        /// movement is 0.
        /// </summary>
        public Nullable<decimal> mcc_valor { get; set; }
    }
}
