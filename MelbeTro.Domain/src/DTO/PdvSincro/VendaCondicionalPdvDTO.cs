/*
 * Condicional sale header with its items. Each item carries its own vnc_id, and nothing here keeps
 * that id equal to this header's vnc_id.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class VendaCondicionalPdvDTO
    {
        
        /// <summary>
        /// Creates an empty Collection so a new instance can take items without a null check. The
        /// public setter can still replace it with null.
        /// </summary>
        public VendaCondicionalPdvDTO()
        {
            VendaCondicionalItens = new System.Collections.ObjectModel.Collection<VendaCondicionalItemPdvDTO>();
        }

        public long vnc_id { get; set; }
        public long loc_id { get; set; }
        public long ven_id { get; set; }
        public long cli_id { get; set; }
        public long vnc_numero { get; set; }
        public DateTime vnc_datalancamento { get; set; }
        public DateTime vnc_prazoretorno { get; set; }
        public bool vnc_levarparacliente { get; set; }
        public Nullable<DateTime> vnc_entregaagendada { get; set; }
        public string vnc_enderecoentrega { get; set; }
        public string vnc_telefonecliente { get; set; }
        public string vnc_observacao { get; set; }
        public int vnc_situacao { get; set; }

        public virtual ICollection<VendaCondicionalItemPdvDTO> VendaCondicionalItens { get; set; }
    }
}
