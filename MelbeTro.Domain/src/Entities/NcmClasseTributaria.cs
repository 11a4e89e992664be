/*
 * Associates an ncm_codigo with a cst_codigo and a cct_codigo, all stored as strings, on top of
 * EntidadeSincro. No key property is declared in this class, and all three codes have private
 * setters.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class NcmClasseTributaria : EntidadeSincro
    {
		#region Propriedades
		[DataMember]
        public string ncm_codigo { get; private set; }
    
        [DataMember]
        public string cst_codigo { get; private set; }
    
        [DataMember]
        public string cct_codigo { get; private set; }

		#endregion Propriedades

		#region Navigations

		#endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected NcmClasseTributaria() { }
        #endregion Construtor
}
}
