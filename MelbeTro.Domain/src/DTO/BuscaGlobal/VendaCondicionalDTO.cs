/*
 * Holds one vnc_ record as a flat, mutable record with no logic. Customer and seller names sit
 * beside their ids, along with delivery details and item and value totals.
 */
using System;

namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class VendaCondicionalDTO
    {
        public long vnc_id { get; set; }
        public long cli_id { get; set; }
        public string cli_nome { get; set; }
        public long ven_id { get; set; }
        public string ven_nome { get; set; }
        public string vnc_numero { get; set; }
        /// <summary>
        /// vnc_datalancamento is non-nullable and defaults to DateTime.MinValue, while
        /// vnc_prazoretorno and vnc_entregaagendada may stay null.
        /// </summary>
        public DateTime vnc_datalancamento { get; set; }
        public DateTime? vnc_prazoretorno { get; set; }
        public bool vnc_levarparacliente { get; set; }
        public DateTime? vnc_entregaagendada { get; set; }        
        public string vnc_enderecoentrega { get; set; }        
        public string vnc_telefonecliente { get; set; }       
        /// <summary>
        /// vnc_situacao is a plain int, so any integer is accepted.
        /// </summary>
        public int vnc_situacao { get; set; }
        public int vnc_totalitens { get; set; }
        public decimal vnc_valortotal { get; set; }
    }
}
