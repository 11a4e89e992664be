/*
 * Stores one Fornecedor's value for a CamposPersonalizados entry. The constructor checks the
 * supplier id first and then the custom-field id, both with Guard.ParaIdValido, and stores the
 * value as given. Unlike ClienteCampoPersonalizado, it does not derive from EntidadeSincro.
 */
#region Usings

using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

#endregion

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class FornecedorCampoPersonalizado
    {
        #region Public Properties
        [DataMember]
		public long fcp_id { get; set; }

        [DataMember]
        public long for_id { get; private set; }

		[DataMember]
		public long cap_id { get; private set; }

		[DataMember]
		public string fcp_valor { get; private set; }
        #endregion Public Properties

        #region Metodos Virtuais
        /// <summary>
        /// Neither navigation property carries DataMember, so only the three ids and the value
        /// travel in the data contract.
        /// </summary>
        public virtual Fornecedor Fornecedor { get; set; }
        public virtual CamposPersonalizados CamposPersonalizados { get; set; }

        #endregion Metodos Virtuais

        #region Constructors

        /// <summary>
        /// Protected, so outside code must use the checked constructor, while subclasses and
        /// reflection-based creation can still build an empty instance.
        /// </summary>
        protected FornecedorCampoPersonalizado() { }

        public FornecedorCampoPersonalizado(long idFornecedor, long idCampoPersonalizado, string valorCampoPersonalizado)
        {
            SetFor_id(idFornecedor);
			SetCap_id(idCampoPersonalizado);
			SetFcp_valor(valorCampoPersonalizado);
        }

        #endregion Constructors

        #region Set Propertys
        public void SetFor_id(long idFornecedor)
        {
            Guard.ParaIdValido(idFornecedor, "O código do fornecedor deve ser informado!");
            for_id = idFornecedor;
        }
		public void SetCap_id(long idCampoPersonalizado)
		{
			Guard.ParaIdValido(idCampoPersonalizado, "O campo adicional deve ser informado!");
			cap_id = idCampoPersonalizado; 
		}

		public void SetFcp_valor(string valorCampoPersonalizado)
		{
            fcp_valor = valorCampoPersonalizado;
		}
		#endregion
	}
}
