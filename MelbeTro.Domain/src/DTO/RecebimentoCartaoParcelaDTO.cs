/*
 * Links an rcc_id to a prc_id with an rcp_valor; all members are non-nullable, so unset ids read
 * 0.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class RecebimentoCartaoParcelaDTO
    {
        public Int64 rcp_id { get; set; }
        public Int64 rcc_id { get; set; }
        public Int64 prc_id { get; set; }
        public decimal rcp_valor { get; set; }
    }
}
