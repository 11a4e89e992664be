/*
 * Describes a kind of current account, with a required description and an integer account type. It
 * links to the ContaCorrente records through a navigation collection that is not serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoContaCorrente : EntidadeSincro
    {
        [DataMember]
        public int tcc_id { get; set; }
        [DataMember]
        public string tcc_descricao { get; private set; }
        [DataMember]
        public int tcc_tipoconta { get; private set; }

        public virtual ICollection<ContaCorrente> ContaCorrente { get; set; }

        protected TipoContaCorrente() { }

        /// <summary>
        /// The description is checked first, then the type, each by its own setter.
        /// </summary>
        public TipoContaCorrente(string descricao, int tipoConta)
        {
            SetTcc_descricao(descricao);
            SetTcc_TipoConta(tipoConta);
        }

        public void SetTcc_descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição deve ser informada!");
            tcc_descricao = descricao;
        }
        public void SetTcc_TipoConta(int tipoConta)
        {
            // tipoConta is validated with Guard.ParaIdValido, the same guard used for record ids,
            // not with a range check.
            Guard.ParaIdValido(tipoConta, "O tipo de conta não foi informado!");
            tcc_tipoconta = tipoConta;
        }
    }
}
