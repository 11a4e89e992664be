/*
 * Holds an inventory header for a local: a number, a description, the creating user, an inclusion
 * date, optional conclusion and position dates, notes and an optional start-type code. All
 * properties can be set freely, and there is no constructor that checks values, so any check on
 * them must happen in the calling code.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    public class Inventario
    {
        [DataMember]
        public long inv_id { get; set; }
        [DataMember]
        public long loc_id { get; set; }
        [DataMember]
        public int inv_numero { get; set; }
        [DataMember]
        public string inv_descricao { get; set; }
        [DataMember]
        public long usu_id { get; set; }
        [DataMember]
        public DateTime inv_datainclusao { get; set; }
        [DataMember]
        public DateTime? inv_conclusao { get; set; }
        [DataMember]
        public DateTime? inv_dataposicao { get; set; }
        [DataMember]
        public string inv_observacoes { get; set; }
        [DataMember]
        public int? inv_tipoinicioinventario { get; set; }

        public virtual Local filial { get; set; }
        public virtual Usuario usuario { get; set; }

        public Inventario()
        {
        }
    }
}
