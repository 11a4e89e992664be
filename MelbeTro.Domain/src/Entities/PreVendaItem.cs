/*
 * One line of a PreVenda, linked by pre_id. It holds a sequence number, the product in pro_id, an
 * optional grade in prg_id, EAN text, quantity, unit price and optional discount and surcharge
 * amounts, on top of EntidadeSincro.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class PreVendaItem : EntidadeSincro
    {
		#region Propriedades
		[DataMember]
        public long pri_id { get; set; }
    
        [DataMember]
        public long pre_id { get; set; }
    
        [DataMember]
        public int pri_sequencia { get; set; }
    
        [DataMember]
        public long pro_id { get; set; }
    
        [DataMember]
        public Nullable<long> prg_id { get; set; }
    
        [DataMember]
        public string pri_ean { get; set; }
    
        /// <summary>
        /// No line total is stored. A caller must compute it from pri_qtde and pri_valorunitario,
        /// for example 3 × 2.50 = 7.50, and then apply the optional amounts, handling null
        /// explicitly.
        /// </summary>
        [DataMember]
        public decimal pri_qtde { get; set; }
    
        [DataMember]
        public decimal pri_valorunitario { get; set; }
    
        /// <summary>
        /// The discount has a public setter, while pri_valoracrescimo below has a private one, so
        /// outside code can change only the discount.
        /// </summary>
        [DataMember]
        public Nullable<decimal> pri_valordesconto { get; set; }
    
        [DataMember]
        public Nullable<decimal> pri_valoracrescimo { get; private set; }

		#endregion Propriedades

		#region Navigations

		public virtual PreVenda PreVenda { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual ProdutoGrade ProdutoGrade { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public PreVendaItem() { }
        #endregion Construtor
}
}
