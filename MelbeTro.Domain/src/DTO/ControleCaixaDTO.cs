/*
 * One cash-register session: its optional id, terminal and user, opening time and amount, and
 * nullable closing time, closing amount, note and difference.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ControleCaixaDTO
    {
        /// <summary>
        /// Nullable id, so a session can exist in memory before it has one.
        /// </summary>
        public Nullable<long> ctx_id { get; set; }
        public long pdv_id { get; set; }
        public long usu_id { get; set; }
        public DateTime ctx_datahoraabertura { get; set; }
        public decimal ctx_valorabertura { get; set; }
        /// <summary>
        /// Closing fields are nullable while the opening fields are not, so an open session carries
        /// a real opening time and amount but null closing values.
        /// </summary>
        public Nullable<DateTime> ctx_datahorafechamento { get; set; }
        public Nullable<decimal> ctx_valorfechamento { get; set; }
        public string ctx_observacao { get; set; }
        public Nullable<decimal> ctx_quebracaixa { get; set; }
    }
}
