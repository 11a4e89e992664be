/*
 * Holds one ctc_id with its ctc_descricao, a nullable saldo and a string ban_id. An unset saldo is
 * null, not zero.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ContaCorrenteSaldosDTO
    {
        public Int64 ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public decimal? saldo { get; set; }
        public string ban_id { get; set; }
    }
}
