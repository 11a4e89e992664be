/*
 * One installment of an InfoPagtoMdfe payment, linked by ipa_id, with its number, due date, amount
 * and an integer advance-type code. Only prc_id is publicly settable.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class ParcelasPagtoMdfe
    {
		#region Propriedades
		[DataMember]
        public long prc_id { get; set; }
    
        [DataMember]
        public long ipa_id { get; private set; }
    
        /// <summary>
        /// The number is not validated here, so nothing in this class stops duplicates or gaps
        /// within one InfoPagtoMdfe.
        /// </summary>
        [DataMember]
        public int prc_numparcela { get; private set; }
    
        [DataMember]
        public System.DateTime prc_datavencimento { get; private set; }
    
        /// <summary>
        /// Decimal keeps currency exact, for example 100.10 stays 100.10 with no binary rounding.
        /// </summary>
        [DataMember]
        public decimal prc_valorparcela { get; private set; }
    
        [DataMember]
        public int prc_tpantecipacao { get; private set; }

		#endregion Propriedades

		#region Navigations

		public virtual InfoPagtoMdfe InfoPagtoMdfe { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected ParcelasPagtoMdfe() { }
        #endregion Construtor
}
}
