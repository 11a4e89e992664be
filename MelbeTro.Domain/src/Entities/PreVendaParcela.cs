/*
 * One installment of a PreVendaFormaPgto, linked by prf_id, holding its number, amount and due
 * date. The key and parent id are public. The number, amount and date have private setters even
 * though the constructor is public, so a new instance cannot set them directly.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class PreVendaParcela : EntidadeSincro
    {
		#region Propriedades
		[DataMember]
        public long prc_id { get; set; }
    
        [DataMember]
        public long prf_id { get; set; }
    
        [DataMember]
        public int prc_numeroparcela { get; private set; }
    
        [DataMember]
        public decimal prc_valor { get; private set; }
    
        [DataMember]
        public DateTime prc_datavencimento { get; private set; }

		#endregion Propriedades

		#region Navigations

		public virtual PreVendaFormaPgto PreVendaFormaPgto { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public PreVendaParcela() { }
        #endregion Construtor
}
}
