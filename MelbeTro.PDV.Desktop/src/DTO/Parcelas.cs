/*
 * One installment with entry flag, number, due and forecast dates, value, percentage and days;
 * every field is nullable.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class Parcelas
    {
        public bool? prc_entrada { get; set; }
        public int? prc_numeroparcela { get; set; }
        public DateTime? prc_datavencimento { get; set; }
        public DateTime? prc_dataprevisao { get; set; }
        public decimal? prc_valor { get; set; }
        public decimal? pcl_percparcela { get; set; }
        public int? pcl_numerodias { get; set; }
        /// <summary>
        /// A string, not a number.
        /// </summary>
        public string pcl_toleranciaparcela { get; set; }
    }
}
