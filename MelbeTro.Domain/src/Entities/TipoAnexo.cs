/*
 * Defines an attachment type for an Empresa. It holds a description, an active flag, an
 * integration code and limits such as maximum size in MB, maximum count, whether one is required
 * and whether several are allowed. It also holds an int entity code and the MimeType list. All
 * fields except tpa_id have private setters.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class TipoAnexo
    {
		#region Propriedades
		[DataMember]
        public long tpa_id { get; set; }
    
        [DataMember]
        public int emp_id { get; private set; }
    
        [DataMember]
        public string tpa_descricao { get; private set; }
    
        [DataMember]
        public bool tpa_ativa { get; private set; }
    
        [DataMember]
        public string codigo_integracao { get; private set; }
    
        /// <summary>
        /// Both limits are int?, so null means no value is set. Nothing in this class enforces them
        /// or checks tpa_quantidademaxima against tpa_permitemultiplos.
        /// </summary>
        [DataMember]
        public int? tpa_tamanhomaximomb { get; private set; }
    
        [DataMember]
        public bool tpa_obrigatorio { get; private set; }
    
        [DataMember]
        public int? tpa_quantidademaxima { get; private set; }
    
        [DataMember]
        public bool tpa_permitemultiplos { get; private set; }
    
        [DataMember]
        public int tpa_entidadeanexo { get; private set; }

		#endregion Propriedades

		#region Navigations

		/// <summary>
		/// A collection navigation with no foreign key field in this class.
		/// </summary>
		public virtual ICollection<MimeType> MimeTypes { get; set; }
		public virtual Empresa Empresa { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected TipoAnexo() { }
        #endregion Construtor
}
}
