/*
 * Holds per-Local settings for a Produto: two text codes, psr_ctribmun and psr_cintcontrib, and an
 * optional psr_percentualissqn. Only psr_id has a public setter and the constructor is protected,
 * so outside code can neither create one with new nor change its values.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class ProdutoServico
    {

        [System.Runtime.Serialization.DataMember]
        public long psr_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long pro_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public long loc_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string psr_ctribmun { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string psr_cintcontrib { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? psr_percentualissqn { get; private set; }

        public virtual Produto Produto { get; set; }
        public virtual Local Local { get; set; }
        protected ProdutoServico() { }

    }
}
