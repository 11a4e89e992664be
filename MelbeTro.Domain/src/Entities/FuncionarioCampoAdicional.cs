/*
 * Pairs a Funcionario id with a CampoAdicional id and one text value, in the same shape as
 * FornecedorCampoAdicional. In the constructor, both ids pass through Guard.ParaIdValido before
 * the value is stored, and the value itself is not checked. The class does not derive from
 * EntidadeSincro, and fca_id has a public setter that the constructor leaves at 0.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class FuncionarioCampoAdicional
    {
        [DataMember]
        public long fca_id { get; set; }
        [DataMember]
        public long fun_id { get; private set; }
        [DataMember]
        public long cac_id { get; private set; }
        [DataMember]
        public string fca_valor { get; private set; }

        //EF
        public virtual Funcionario Funcionario { get; set; }

        public virtual CampoAdicional CampoAdicional { get; set; }

        protected FuncionarioCampoAdicional() { }

        /// <summary>
        /// Order matters on failure: a rejected funcionário id stops construction before the campo
        /// adicional id is checked.
        /// </summary>
        public FuncionarioCampoAdicional( long idFuncionario, long idCampoAdicional, string valorCampoAdicional)
        {
            SetFun_id(idFuncionario);
            SetCac_id(idCampoAdicional);
            SetFca_valor(valorCampoAdicional);
        }

        public void SetFun_id(long idFuncionario)
        {
            Guard.ParaIdValido(idFuncionario, "O código do funcionário deve ser informado!");

            fun_id = idFuncionario;
        }

        public void SetCac_id(long idCampoAdicional)
        {
            Guard.ParaIdValido(idCampoAdicional, "O campo adicional deve ser informado!");

            cac_id = idCampoAdicional;
        }

        public void SetFca_valor(string valorCampoAdicional)
        {
            fca_valor = valorCampoAdicional;
        }
    }
}
