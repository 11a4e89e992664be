/*
 * A row of prc_ and pcl_ numbers with two value-and-date pairs. All of them are non-nullable, so
 * unset dates read DateTime.MinValue.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ParcelaNotaDTO
    {
        public int prc_numeroparcela { get; set; }
        public decimal prc_valor { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public int pcl_numeroparcela { get; set; }
        public DateTime dataPagamento { get; set; }
        public decimal valorParcela { get; set; }
    }
}
