/*
 * Reference row for a fuel product code, holding its code, description, biofuel percentage, fuel
 * origin and taxed unit, with links to products and to dated percentage rows. It has only a
 * protected constructor and private setters, so code outside the class can neither create one nor
 * change its values.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TabelaAnp : EntidadeSincro
    {
        [DataMember]
        public int anp_id { get; set; }
        [DataMember]
        public long anp_codigo { get; private set; }
        [DataMember]
        public string anp_descricao { get; private set; }
        [DataMember]
        public decimal? anp_percbiocomb { get; private set; }
        [DataMember]
        public string anp_origemcomb { get; private set; }
        [DataMember]
        public string anp_unitributada { get; private set; }
        public virtual ICollection<Produto> Produtos { get; set; }
        public virtual ICollection<TabelaAnpPercentual> TabelaAnpPercentual { get; set; }

        protected TabelaAnp(){}
    }
}
