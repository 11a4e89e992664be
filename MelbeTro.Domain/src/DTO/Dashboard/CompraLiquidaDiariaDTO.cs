/*
 * Pairs a date with a decimal total; unset values read DateTime.MinValue and 0.
 */
using System;

namespace MelbeTro.Domain.DTO.Dashboard
{
    public class CompraLiquidaDiariaDTO
    {
        public DateTime data { get; set; }
        public decimal total { get; set; }
    }
}
