/*
 * Holds one party attached to a Cte. It keeps its own copies of identity, contact and address text
 * alongside ids for Pessoa and Cep, and nothing here keeps that text in step with the linked
 * records.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CteAutores
    {
        [DataMember]
        public long cta_id { get; set; }
        [DataMember]
        public long cte_id { get; set; }
        [DataMember]
        public long pes_id { get; set; }
        /// <summary>
        /// A plain int code; this class defines no allowed values.
        /// </summary>
        [DataMember]
        public int cta_tiporautor { get; set; }
        [DataMember]
        public string cta_cnpjcpf { get; set; }
        [DataMember]
        public string cta_inscricaoestadual { get; set; }
        [DataMember]
        public string cta_razaosocial { get; set; }
        [DataMember]
        public string cta_nomefantasia { get; set; }
        [DataMember]
        public string cta_telefone { get; set; }
        [DataMember]
        public string cta_Logradouro { get; set; }
        [DataMember]
        public string cta_numero { get; set; }
        [DataMember]
        public string cta_complemento { get; set; }
        [DataMember]
        public string cta_bairro { get; set; }
        /// <summary>
        /// An int, while the other ids here are long.
        /// </summary>
        [DataMember]
        public int cep_id { get; set; }
        [DataMember]
        public string cta_email { get; set; }

        //Virtual
        [IgnoreDataMember]
        public virtual Cte cte { get; set; }
        /// <summary>
        /// pessoa and cep are serialized with the party, but the cte back-reference above is
        /// ignored, so serializing a Cte does not loop back to it.
        /// </summary>
        [DataMember]
        public virtual Pessoa pessoa { get; set; }
        [DataMember]
        public virtual Cep cep { get; set; }

        // Construtores
        public CteAutores()
        {
        }
    }
}
