/*
 * Stores, per company id, an entity name, that entity's key as a string, an integration code, a
 * system name and an active flag. The constructor assigns each value through a private setter with
 * no checks. Once the instance is built, these values change only through serialization. cti_id is
 * the one property with a public setter and is left for outside assignment.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract(IsReference = true)]
    public class ControleIntegracao : EntidadeSincro
    {
        [DataMember]
        public long cti_id { get; set; }
        
        [DataMember]
        public long emp_id { get; private set; }
        
        [DataMember]
        public string cti_entidade { get; private set; }
        
        [DataMember]
        public string cti_pk_entidade { get; private set; }
        
        [DataMember]
        public string cti_codigointegracao { get; private set; }
        
        [DataMember]
        public string cti_sistema { get; private set; }
        
        [DataMember]
        public bool cti_ativo { get; private set; }

        protected ControleIntegracao() { }

        /// <summary>
        /// No Guard runs here: null or empty strings and a zero company id are all stored as given.
        /// </summary>
        public ControleIntegracao(long codigoEmpresa, string entidade, string pkEntidade,
                                  string codigoIntegracao, string sistema, bool ativo)
        {
            SetEmp_id(codigoEmpresa);
            SetCti_Entidade(entidade);
            SetCti_PkEntidade(pkEntidade);
            SetCti_CodigoIntegracao(codigoIntegracao);
            SetCti_Sistema(sistema);
            SetCti_ativo(ativo);
        }

        private void SetEmp_id(long codigoEmpresa) => emp_id = codigoEmpresa;
        private void SetCti_Entidade(string entidade) => cti_entidade = entidade;
        private void SetCti_PkEntidade(string pkEntidade) => cti_pk_entidade = pkEntidade;
        private void SetCti_CodigoIntegracao(string codigoIntegracao) => cti_codigointegracao = codigoIntegracao;
        private void SetCti_Sistema(string sistema) => cti_sistema = sistema;
        private void SetCti_ativo(bool ativo) => cti_ativo = ativo;
    }
}
