using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	/// <summary>
	/// Event recorded on a bank slip, such as a change reported by the bank or made by a user.
	/// </summary>
	[DataContract]
    public class BoletoOcorrencia
    {
		#region Propriedades
		[DataMember]
        public long boc_id { get; set; }
    
        /// <summary>
        /// Setters are private and the class has no methods, so only the mapper fills these values.
        /// </summary>
        [DataMember]
        public long bol_id { get; private set; }

		/// <summary>
		/// Data em que a ocorrência do boleto aconteceu.
		/// </summary>
		[DataMember]
        public DateTime boc_dataocorrencia { get; private set; }

		/// <summary>
		/// Data em que esta ocorrência foi inserida no sistema.
		/// </summary>
		[DataMember]
        public DateTime boc_datainclusao { get; private set; }
    
        /// <summary>
        /// Event kind as a raw int; its meaning lives with the code that writes it.
        /// </summary>
        [DataMember]
        public int boc_tipoocorrencia { get; private set; }
    
        /// <summary>
        /// Null when the event was not made by a user, for example one imported from a bank return
        /// file.
        /// </summary>
        [DataMember]
        public long? usu_id { get; private set; }
    
        [DataMember]
        public string boc_observacao { get; private set; }

		#endregion Propriedades

		#region Navigations

		public virtual Boleto Boleto { get; set; }
        public virtual Usuario Usuario { get; set; }
    
        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected BoletoOcorrencia() { }
        #endregion Construtor
}
}
