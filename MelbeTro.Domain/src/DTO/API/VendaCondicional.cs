/*
 * Holds a conditional sale's header as flat settable properties, with its lines in the itens list
 * of VendaCondicionalItem.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class VendaCondicional
    {
        public long vnc_id { get; set; }
        public string vnc_numero { get; set; }
        public string pes_nome { get; set; }
        public System.DateTime? vnc_prazoretorno { get; set; }
        public System.DateTime? vnc_datalancamento { get; set; }
        public bool vnc_levarparacliente { get; set; }
        public string vnc_enderecoentrega { get; set; }
        public System.DateTime? vnc_entregaagendada { get; set; }
        /// <summary>
        /// The situation is a bare nullable int, and no enum limits which values it can hold.
        /// </summary>
        public int? vnc_situacao { get; set; }
        public string vnc_imagemassinaturacliente { get; set; }
        public long ven_id { get; set; }
        public long cli_id { get; set; }
        public string vnc_telefonecliente { get; set; }
        public string vnc_observacao { get; set; }
        /// <summary>
        /// This list is not initialised here, so it stays null until a caller assigns one.
        /// </summary>
        public List<VendaCondicionalItem> itens { get; set; }
    }
}
