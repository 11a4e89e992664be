/*
 * Links one person to another person recorded as a contact, holding both ids and a navigation to
 * the owning Pessoa. The private setters store the ids without checks, so zero ids, or two equal
 * ids, are accepted as given.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract(IsReference = true)]
    public class ContatoPessoa
    {
        [DataMember]
        public long cpc_id { get; set; }

        [DataMember]
        public long pes_id { get; private set; }

        [DataMember]
        public long pes_id_contato { get; private set; }

        public virtual Pessoa Pessoa { get; set; }

        protected ContatoPessoa() { }

        public ContatoPessoa(long codigoPessoa, long codigoPessoaContato)
        {
            SetPes_Id(codigoPessoa);
            SetPes_IdContato(codigoPessoaContato);
        }

        private void SetPes_Id(long codigoPessoa) => this.pes_id = codigoPessoa;
        private void SetPes_IdContato(long codigoPessoaContato) => this.pes_id_contato = codigoPessoaContato;
    }
}
