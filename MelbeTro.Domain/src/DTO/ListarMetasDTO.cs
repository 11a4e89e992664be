/*
 * Holds one seller goal with its value, period, observation and seller identity, the total sold
 * and percentage reached, plus a selecionado flag and an int valor.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListarMetasDTO
    {
        public long? mtv_id { get; set; }
        public long? ven_id { get; set; }
        public decimal? mtv_valor { get; set; }
        public string mtv_observacao { get; set; }
        public DateTime? mtv_datainicial { get; set; }
        public DateTime? mtv_datafinal { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public bool mtv_metapordata { get; set; }
        public decimal? mtv_totalvendido { get; set; }
        public decimal? mtv_percentualatingido { get; set; }
        public bool selecionado { get; set; }
        public int valor { get; set; }
    }
}
