/*
 * Stores one Funcionario's value for a CamposPersonalizados entry, using the same fcp_ column
 * prefix as FornecedorCampoPersonalizado. The constructor checks the employee id and then the
 * custom-field id with Guard.ParaIdValido, and it stores the value unchecked.
 */
#region Usings

using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

#endregion

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class FuncionarioCampoPersonalizado
    {
        #region Public Properties
        /// <summary>
        /// Public setter, unlike the other columns, so the key can be assigned outside the Set
        /// methods.
        /// </summary>
        [DataMember]
		public long fcp_id { get; set; }

        [DataMember]
        public long fun_id { get; private set; }

		[DataMember]
		public long cap_id { get; private set; }

		/// <summary>
		/// Null, empty and whitespace values are all kept, since SetFcp_valor runs no guard.
		/// </summary>
		[DataMember]
		public string fcp_valor { get; private set; }
        #endregion Public Properties

        #region Metodos Virtuais
        /// <summary>
        /// Not marked DataMember, so data-contract serialization skips the related Funcionario and
        /// CamposPersonalizados.
        /// </summary>
        public virtual Funcionario Funcionario { get; set; }
        public virtual CamposPersonalizados CamposPersonalizados { get; set; }

        #endregion Metodos Virtuais

        #region Constructors

        protected FuncionarioCampoPersonalizado() { }

        public FuncionarioCampoPersonalizado(long idFuncionario, long idCampoPersonalizado, string valorCampoPersonalizado)
        {
            SetFun_id(idFuncionario);
			SetCap_id(idCampoPersonalizado);
			SetFcp_valor(valorCampoPersonalizado);
        }

        #endregion Constructors

        #region Set Propertys
        public void SetFun_id(long idFuncionario)
        {
            Guard.ParaIdValido(idFuncionario, "O código do funcionário deve ser informado!");
            fun_id = idFuncionario;
        }
		public void SetCap_id(long idCampoPersonalizado)
		{
			Guard.ParaIdValido(idCampoPersonalizado, "O campo adicional deve ser informado!");
			cap_id = idCampoPersonalizado; 
		}

		public void SetFcp_valor(string valorPersonalizado)
		{
            fcp_valor = valorPersonalizado;
		}
		#endregion
	}
}
