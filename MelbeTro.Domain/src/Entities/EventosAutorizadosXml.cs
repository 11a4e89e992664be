/*
 * Minimal record pairing a public evt_id with a CPF or CNPJ string that can only be assigned
 * inside the class.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class EventosAutorizadosXml
    {
		#region Propriedades
		[DataMember]
        public long evt_id { get; set; }
    
        [DataMember]
        public string eat_cpfcnpj { get; private set; }

		#endregion Propriedades

		#region Navigations

		#endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected EventosAutorizadosXml() { }
        #endregion Construtor
}
}
