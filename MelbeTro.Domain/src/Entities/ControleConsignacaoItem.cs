/*
 * One quantity line under a ControleConsignacao header, linked by cns_id, naming a Produto through
 * pro_id and a NotaFiscalItem through nfi_id. Every member, including the constructor, is public.
 * The three navigation properties are not DataMembers, so only the ids travel when the item is
 * serialized.
 */
using MelbeTro.Domain.Enuns;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class ControleConsignacaoItem
    {
		#region Propriedades
		[DataMember]
        public long cni_id { get; set; }
    
        [DataMember]
        public long cns_id { get; set; }

        [DataMember]
        public long pro_id { get; set; }
    
        [DataMember]
        public long nfi_id { get; set; }
    
        /// <summary>
        /// Decimal keeps fractional quantities exact, for example 2.5 units stays 2.5. Nothing here
        /// checks for zero or negative values.
        /// </summary>
        [DataMember]
        public decimal cni_quantidade { get; set; }

        /// <summary>
        /// Direction of the movement (out or return) for cni_quantidade.
        /// </summary>
        [DataMember]
        public MovimentoConsignacao cni_tipomovimento { get; set; }
        #endregion Propriedades

        #region Navigations
        public virtual Produto Produto { get; set; }
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }
        public virtual ControleConsignacao ControleConsignacao { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public ControleConsignacaoItem() { }
        #endregion Construtor
}
}
