/*
 * Maps an answer to credit-limit question qlc_id, carrying a percentage and an int rlc_somasubtrai
 * flag.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("RespostaLimiteCredito")]
    public class RespostaLimiteCredito
    {
        [PrimaryKey]
        public long rlc_id { get; set; }
        public long? qlc_id { get; set; }
        public decimal rlc_percentual { get; set; }
        public int rlc_somasubtrai { get; set; }
    }
}
