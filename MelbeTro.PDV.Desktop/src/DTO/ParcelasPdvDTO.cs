/*
 * Minimal row of prc_numeroparcela, prc_datavencimento and prc_valor with no behavior.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ParcelasPdvDTO
    {
        public int prc_numeroparcela { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public decimal prc_valor { get; set; }
    }
}
