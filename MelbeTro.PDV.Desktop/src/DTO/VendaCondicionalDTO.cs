/*
 * Plain data holder for one record together with its list of VendaCondicionalItensDTO.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class VendaCondicionalDTO
    {
        public string vnc_observacao { get; set; }
        public string vnc_numero { get; set; }
        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when unset, while vnc_entregaagendada is
        /// nullable.
        /// </summary>
        public DateTime vnc_prazoretorno { get; set; }
        public DateTime? vnc_entregaagendada { get; set; }
        public bool vnc_levarparacliente { get; set; }
        public string clitelefone { get; set; }
        /// <summary>
        /// Kept as a string, separate from the DateTime in vnc_entregaagendada.
        /// </summary>
        public string horarioEntrega { get; set; }
        public long vnc_id { get; set; }
        /// <summary>
        /// Declared as ICollection and not initialized, so it is null until assigned.
        /// </summary>
        public ICollection<VendaCondicionalItensDTO> VendaCondicionalItens { get; set; }
    }
}
