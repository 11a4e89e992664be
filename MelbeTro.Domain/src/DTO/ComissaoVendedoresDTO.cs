/*
 * One seller's commission row: base, value and rate, optional paid and received amounts, and an
 * int payment-timing code.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ComissaoVendedoresDTO
    {
        public long ven_id { get; set; }
        public string pes_nome { get; set; }
        public decimal com_basecalculo { get; set; }
        public decimal com_valor { get; set; }
        public decimal com_percentual { get; set; }
        /// <summary>
        /// vlr_pago and com_valor_recebida are nullable, so a missing amount stays distinct from 0;
        /// summing them with + gives null if either is null.
        /// </summary>
        public Nullable<decimal> vlr_pago { get; set; }
        public Nullable<decimal> com_valor_recebida { get; set; }
        public int fpg_tipoavistaaprazo { get; set; }
    }
}
