/*
 * Groups the payment details of a ModalRodoviarioMdfe, linked by rod_id: payer name and document,
 * an integer payment indicator, bank and agency codes, ipa_cnpjipef and a PIX key. It also owns
 * two child lists, ComponentesPagtoMdfe and ParcelasPagtoMdfe, and both child types point back
 * here through ipa_id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class InfoPagtoMdfe
    {
		#region Propriedades
		[DataMember]
        public long ipa_id { get; set; }
    
        [DataMember]
        public long rod_id { get; private set; }
    
        [DataMember]
        public string ipa_nomepagador { get; private set; }
    
        [DataMember]
        public string ipa_cpfcnpj { get; private set; }
    
        [DataMember]
        public int ipa_indpagamento { get; private set; }
    
        [DataMember]
        public string ipa_codigobanco { get; private set; }
    
        [DataMember]
        public string ipa_codigoagencia { get; private set; }
    
        [DataMember]
        public string ipa_cnpjipef { get; private set; }

        [DataMember]
        public string ipa_chavepix { get; private set; }
        #endregion Propriedades

        #region Navigations

        public virtual ModalRodoviarioMdfe ModalRodoviarioMdfe { get; set; }

		/// <summary>
		/// Neither collection is a DataMember, so serialization carries only the scalar fields.
		/// Both collections start null unless something assigns them.
		/// </summary>
		public virtual ICollection<ComponentesPagtoMdfe> ComponentesPagtoMdfe { get; set; }
        public virtual ICollection<ParcelasPagtoMdfe> ParcelasPagtoMdfe { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected InfoPagtoMdfe() { }
        #endregion Construtor
}
}
