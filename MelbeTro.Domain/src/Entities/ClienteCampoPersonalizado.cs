/*
 * Stores one Cliente's value for a CamposPersonalizados entry, tying the client id and the
 * custom-field id to a free text value. The constructor passes both ids through
 * Guard.ParaIdValido, while the value is kept exactly as passed, null or empty included.
 */
#region Usings

using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

#endregion

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Derives from EntidadeSincro, which the Fornecedor and Funcionario counterparts do not.
    /// </summary>
    [DataContract]
    public class ClienteCampoPersonalizado : EntidadeSincro
    {
        #region Public Properties
        /// <summary>
        /// Public setter, so ccp_id can be assigned without any guard.
        /// </summary>
        [DataMember]
		public long ccp_id { get; set; }

        [DataMember]
        public long cli_id { get; private set; }

		[DataMember]
		public long cap_id { get; private set; }

		[DataMember]
		public string ccp_valor { get; private set; }
        #endregion Public Properties

        #region Metodos Virtuais
        public virtual Cliente Cliente { get; set; }
        public virtual CamposPersonalizados CamposPersonalizados { get; set; }

        #endregion Metodos Virtuais

        #region Constructors

        protected ClienteCampoPersonalizado() { }

        public ClienteCampoPersonalizado(long idCliente, long idCampoPesonalizado, string valorCampoPesonalizado)
        {
            SetCli_id(idCliente);
			SetCap_id(idCampoPesonalizado);
			SetCcp_valor(valorCampoPesonalizado);
        }

        #endregion Constructors

        #region Set Propertys
        public void SetCli_id(long idCliente)
        {
            Guard.ParaIdValido(idCliente, "O código do cliente deve ser informado!");
            cli_id = idCliente;
        }
		public void SetCap_id(long idCampoPesonalizado)
		{
			Guard.ParaIdValido(idCampoPesonalizado, "O campo adicional deve ser informado!");
			cap_id = idCampoPesonalizado; 
		}

		/// <summary>
		/// Runs no check, so clearing a value with null is accepted.
		/// </summary>
		public void SetCcp_valor(string valorCampoPesonalizado)
		{
            ccp_valor = valorCampoPesonalizado;
		}
		#endregion
	}
}
