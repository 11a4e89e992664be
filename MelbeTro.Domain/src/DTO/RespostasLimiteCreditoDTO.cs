/*
 * Holds one rlc_ answer with an optional qlc_id link, its order, text, an rlc_somasubtrai int and
 * an rlc_percentual decimal.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class RespostasLimiteCreditoDTO
    {
        public Int64 rlc_id { get; set; }
        public Int64? qlc_id { get; set; } 
        public Int32 rlc_ordem { get; set; }
        public string rlc_resposta { get; set; }
        /// <summary>
        /// Plain int and decimal with no range check in this class.
        /// </summary>
        public Int32 rlc_somasubtrai { get; set; }
        public decimal rlc_percentual { get; set; }
    }
}
