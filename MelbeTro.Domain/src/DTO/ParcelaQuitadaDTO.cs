/*
 * A row for one prc_ with its mcc_id. It mixes snake_case and PascalCase names, and the juros,
 * multa and descontos values are nullable.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ParcelaQuitadaDTO
    {
        public long mcc_id { get; set; }
        public long prc_id { get; set; }
        public int prc_numeroparcela { get; set; }
        public int NrodeParcelas { get; set; }
        public DateTime DataInclusao { get; set; }
        public DateTime DataQuitacao { get; set; }
        public string pes_nome { get; set; }
        public decimal prc_valor { get; set; }
        /// <summary>
        /// valorQuitado is not computed here from prc_valor, valorJuros, valorMulta and
        /// valordescontos. Each holds what was assigned.
        /// </summary>
        public decimal valorQuitado { get; set; }
        public string NumeroDocumento { get; set; }
        public long? rcp_id { get; set; }
        public decimal? valorJuros { get; set; }
        public decimal? valorMulta { get; set; }
        public decimal? valordescontos { get; set; }
    }
}
