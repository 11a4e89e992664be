/*
 * Models a price-order type with only a required description, and it is referenced by OrdemPreco
 * records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoOrdemPreco
    {
        [DataMember]
        public int tpr_id { get; set; }
        [DataMember]
        public string tpr_descricao { get; private set; }
        
        public virtual ICollection<OrdemPreco> OrdemPrecos { get; set; }
        
        protected TipoOrdemPreco() { }
        /// <summary>
        /// The id is not set here; it stays at zero until it is assigned through its public setter.
        /// </summary>
        public TipoOrdemPreco(string descricao)
        {
            SetTpr_Descricao(descricao);
        }
        
        public void SetTpr_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do tipo de ordem de preço não foi informada!");
            tpr_descricao = descricao;
        }
    }
}
