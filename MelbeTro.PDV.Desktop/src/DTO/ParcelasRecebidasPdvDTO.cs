/*
 * Flat row whose decimal amounts are all non-nullable, so unset values read 0; nothing here checks
 * that totalMovimento agrees with the other amounts.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ParcelasRecebidasPdvDTO
    {
        public string pes_nome { get; set; }
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public string cpr_numerodocumento { get; set; }
        /// <summary>
        /// prc_numeroparcela is a string here, unlike the int field of the same name in the other
        /// DTOs.
        /// </summary>
        public string prc_numeroparcela { get; set; }
        public decimal valorMovimento { get; set; }
        public decimal valorDesconto { get; set; }
        public decimal valorJuros { get; set; }
        public decimal valorMulta { get; set; }
        public decimal totalMovimento { get; set; }
        public DateTime dataMovimento { get; set; }
    }
}
