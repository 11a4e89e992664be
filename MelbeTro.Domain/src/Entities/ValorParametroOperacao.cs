/*
 * Holds one value and description for a parameter of an operation, linked by the string pop_id.
 * The public constructor routes each field through its setter. Each setter passes its value to
 * Guard.ParaNullOuEmBranco before storing it, so pop_id, vpa_descricao and vpa_valor are checked
 * whenever they are set through this class. vpa_id has a public setter and no check.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ValorParametroOperacao
    {
        [DataMember]
        public int vpa_id { get; set; }

        [DataMember]
        public string pop_id { get; private set; }

        [DataMember]
        public string vpa_descricao { get; private set; }

        [DataMember]
        public string vpa_valor { get; private set; }

        /// <summary>
        /// Not marked DataMember, so the data contract serializer leaves this navigation out.
        /// </summary>
        public virtual ParametroOperacao ParametroOperacao { get; set; }

        /// <summary>
        /// Protected, so outside code must use the constructor that runs the checks.
        /// </summary>
        protected ValorParametroOperacao()
        { }

        public ValorParametroOperacao(string parametroOperacaoId, string descricaoParametroOperacao, string valorParametroOperacao)
        {
            SetVpa_ParametroOperacaoId(parametroOperacaoId);
            SetVpa_DescricaoParametroOperacao(descricaoParametroOperacao);
            SetVpa_ValorParametroOperacao(valorParametroOperacao);
        }

        public void SetVpa_ParametroOperacaoId(string parametroOperacaoId)
        {
            Guard.ParaNullOuEmBranco(parametroOperacaoId, "ID do parametro operação não foi informado !");
            pop_id = parametroOperacaoId;
        }

        public void SetVpa_DescricaoParametroOperacao(string descricaoParametroOperacao)
        {
            Guard.ParaNullOuEmBranco(descricaoParametroOperacao, "Descrição do parametro operação não foi informado !");
            vpa_descricao = descricaoParametroOperacao;
        }

        public void SetVpa_ValorParametroOperacao(string valorParametroOperacao)
        {
            Guard.ParaNullOuEmBranco(valorParametroOperacao, "Valor do parametro operação não foi informado !");
            vpa_valor = valorParametroOperacao;
        }
    }
}
