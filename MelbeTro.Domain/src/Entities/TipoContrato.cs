/*
 * Contract type owned by an Empresa through emp_id, with a description and an active flag. Only
 * tpc_id is publicly settable, and the constructor is protected, so code outside the class
 * hierarchy cannot create an instance with new.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class TipoContrato
    {
		#region Propriedades
		[DataMember]
        public long tpc_id { get; set; }
    
        [DataMember]
        public int emp_id { get; private set; }
    
        [DataMember]
        public string tpc_descricao { get; private set; }
    
        [DataMember]
        public bool tpc_ativa { get; private set; }

		#endregion Propriedades

		#region Navigations

		public virtual Empresa Empresa { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected TipoContrato() { }
        #endregion Construtor
}
}
