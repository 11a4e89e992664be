/*
 * Flat row with non-nullable prc_valor and valorQuitado next to nullable valorJuros, valorMulta
 * and valordescontos, so only those three amounts can be null; rcp_id is nullable too.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ParcelaQuitadaPdvDTO
    { 
        public long mcc_id { get; set; }
        public long prc_id { get; set; }
        public int prc_numeroparcela { get; set; }
        public int NrodeParcelas { get; set; }
        public DateTime DataInclusao { get; set; }
        /// <summary>
        /// Both dates are non-nullable and read DateTime.MinValue when unset.
        /// </summary>
        public DateTime DataQuitacao { get; set; }
        public string pes_nome { get; set; }
        public decimal prc_valor { get; set; }
        public decimal valorQuitado { get; set; }
        public string NumeroDocumento { get; set; }
        public long? rcp_id { get; set; }
        public decimal? valorJuros { get; set; }
        public decimal? valorMulta { get; set; }
        public decimal? valordescontos { get; set; }
    }


}
