/*
 * Join record pairing a product id with a TabelaCbenef id and a pcb_uflocal string; its only
 * constructor is protected and pcb_uflocal has a private setter, so outside code can neither build
 * one nor change that value.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoTabelaCbenef
    {
        [DataMember]
        public long pcb_id { get; set; }
        [DataMember]
        public long pro_id { get; set; }
        [DataMember]
        public long cbf_id { get; set; }
        [DataMember]
        public string  pcb_uflocal{ get; private set; }
        public virtual TabelaCbenef TabelaCbenef { get; set; }
        public virtual Produto Produto { get; set; }
        protected ProdutoTabelaCbenef() { }
    }
}
