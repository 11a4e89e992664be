/*
 * Pairs a prg_id with an mgp_id; both are non-nullable and read 0 when unset.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class produto_modalidadegradeDTO
    {
        public Int64 prg_id { get; set; }
        public Int64 mgp_id { get; set; }
    }
}
