/*
 * Holds one value-breakdown row of an InfoPagtoMdfe, linked through ipa_id, with an integer type
 * code, an amount and a description. Only cmp_id is publicly settable, and the constructor is
 * protected, so outside code reads these values but cannot create or assign them directly.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class ComponentesPagtoMdfe
    {
		#region Propriedades
		[DataMember]
        public long cmp_id { get; set; }
    
        [DataMember]
        public long ipa_id { get; private set; }
    
        [DataMember]
        public int cmp_tpcomponente { get; private set; }
    
        [DataMember]
        public decimal cmp_valor { get; private set; }
    
        [DataMember]
        public string cmp_descricao { get; private set; }

		#endregion Propriedades

		#region Navigations

		/// <summary>
		/// Reverse side of InfoPagtoMdfe.ComponentesPagtoMdfe; it has no DataMember, so the data
		/// contract serializer leaves it out.
		/// </summary>
		public virtual InfoPagtoMdfe InfoPagtoMdfe { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected ComponentesPagtoMdfe() { }
        #endregion Construtor
}
}
