/*
 * Pairs a nullable date with an int count.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class VendaCondicionalEvolucaoDTO
    {
        public Nullable<DateTime> vnc_datalancamento { get; set; }
        public int totalVendasCondicional { get; set; }
    }
}
