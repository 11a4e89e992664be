/*
 * Describes one serial number of a product at a location, with a numeric status, extra
 * information, an active flag and its movement history. It has no public constructor, and every
 * field except prs_id has a private setter, so the class gives outside code no way to set those
 * values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoSerial: EntidadeSincro
    {
        [DataMember]
        public long prs_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long pro_id { get; private set; }
        [DataMember]
        public string prs_numeroserial { get; private set; }
        [DataMember]
        public int prs_status { get; private set; }
        [DataMember]
        public string prs_infoadicional { get; private set; }
        [DataMember]
        public bool prs_ativo { get; private set; }


        public virtual Produto Produto { get; set; }
        public virtual Local local { get; set; }

        public virtual ICollection<ProdutoSerialMovimento> ProdutoSerialMovimento { get; set; }


        protected ProdutoSerial() { }
    }
}
