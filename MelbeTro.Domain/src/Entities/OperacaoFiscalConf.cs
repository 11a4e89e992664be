/*
 * Stores one configuration entry for a fiscal operation as a string key, pop_id, and a string
 * value, tied to ope_id. The constructor sends all three values through their Set methods. Guard
 * checks the operation id as an id, and checks the key and value for null or blank before storing
 * them. The value is kept as text whatever it represents.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OperacaoFiscalConf
    {
        [DataMember]
        public long ofc_id { get; set; }

        [DataMember]
        public long ope_id { get; private set; }

        /// <summary>
        /// The key is a string rather than a numeric id, so the null-or-blank guard is the only
        /// check applied to it.
        /// </summary>
        [DataMember]
        public string pop_id { get; private set; }

        [DataMember]
        public string pop_valor { get; private set; }

        public virtual OperacaoFiscal OperacaoFiscal { get; set; }
        public virtual ParametroOperacao ParametroOperacao { get; set; }

        /// <summary>
        /// Runs no Set method, so instances created this way skip the id and null-or-blank checks.
        /// </summary>
        protected OperacaoFiscalConf() { }

        public OperacaoFiscalConf(long operacaoFiscalId, string operacaoFiscalConfiguracaoId, string operacaoFiscalConfiguracaoValor)
        {

            SetOfc_operacaoFiscalId(operacaoFiscalId);
            SetOfc_operacaoFiscalConfiguracaoId(operacaoFiscalConfiguracaoId);
            SetOfc_operacaoFiscalConfiguracaoValor(operacaoFiscalConfiguracaoValor);
        }

        public void SetOfc_operacaoFiscalId(long operacaoFiscalId)
        {
            Guard.ParaIdValido(operacaoFiscalId, "ID da operação fiscal inválido !");
            ope_id = operacaoFiscalId;

        }

        public void SetOfc_operacaoFiscalConfiguracaoId(string operacaoFiscalConfiguracaoId)
        {
            Guard.ParaNullOuEmBranco(operacaoFiscalConfiguracaoId, "ID da operação fiscal configuração não foi informada !");
            pop_id = operacaoFiscalConfiguracaoId;
        }

        public void SetOfc_operacaoFiscalConfiguracaoValor(string operacaoFiscalConfiguracaoValor)
        {
            Guard.ParaNullOuEmBranco(operacaoFiscalConfiguracaoValor, "O valor da operação configuração não foi informada !");
            pop_valor = operacaoFiscalConfiguracaoValor;
        }
    }
}
