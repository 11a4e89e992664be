/*
 * Describes a credit rule with a description, five optional yes/no flags and an optional validity
 * window, on top of whatever EntidadeSincro adds. Only cpr_id and cpr_descricao are publicly
 * settable. The flags and dates have private setters, and the constructor is protected.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class CreditoPresumido : EntidadeSincro
    {
		#region Propriedades
		[DataMember]
        public int cpr_id { get; set; }
    
        [DataMember]
        public string cpr_descricao { get; set; }
    
        /// <summary>
        /// Each of these flags is Nullable&lt;bool&gt;, so null is a third state beside true and
        /// false. Code that reads them must decide how to treat null.
        /// </summary>
        [DataMember]
        public Nullable<bool> cpr_aproprianf { get; private set; }
    
        [DataMember]
        public Nullable<bool> cpr_apropriaevento { get; private set; }
    
        [DataMember]
        public Nullable<bool> cpr_deduzcredpres { get; private set; }
    
        [DataMember]
        public Nullable<bool> cpr_gcbscredpres { get; private set; }
    
        [DataMember]
        public Nullable<bool> cpr_gibscredpres { get; private set; }
    
        /// <summary>
        /// Either end of the validity window may be null. Nothing in this class keeps the start
        /// before the end.
        /// </summary>
        [DataMember]
        public Nullable<System.DateTime> cpr_datainicialvigencia { get; private set; }
    
        [DataMember]
        public Nullable<System.DateTime> cpr_datafinalvigencia { get; private set; }

		#endregion Propriedades

		#region Navigations
		#endregion Navigations

		#region Construtor
		/// <summary>
		/// Construtor para uso do NHibernate.
		/// </summary>
		protected CreditoPresumido() { }
        #endregion Construtor
}
}
