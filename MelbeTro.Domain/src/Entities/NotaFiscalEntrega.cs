/*
 * Holds the delivery party's identity, contact details, address and postal code key as a data
 * contract. It has only a protected constructor and private setters, so its values come from
 * serialization or other reflection-based materialization rather than from this class's own
 * members.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NotaFiscalEntrega
    {
        [DataMember]
        public long ntf_id { get; set; }

        [DataMember]
        public string nfd_cnpjcpf { get; private set; }

        [DataMember]
        public string nfd_nome { get; private set; }

        [DataMember]
        public string nfd_fone { get; private set; }

        [DataMember]
        public Email nfd_email { get; private set; }

        [DataMember]
        public InscricaoEstadual nfd_inscestadual { get; private set; }

        [DataMember]
        public string nfd_logradouro { get; private set; }

        [DataMember]
        public string nfd_numero { get; private set; }

        [DataMember]
        public string nfd_complemento { get; private set; }

        [DataMember]
        public string nfd_bairro { get; private set; }

        /// <summary>
        /// Key that pairs with the Cep navigation property; nothing here keeps the two in step.
        /// </summary>
        [DataMember]
        public int cep_id { get; private set; }


        public virtual NotaFiscal NotaFiscal { get; set; }

        public virtual Cep Cep { get; set; }

        protected NotaFiscalEntrega()
        {

        }
    }
}
