/*
 * Keeps a checking account's bank-integration data: client id, secret, token, app key, API access
 * code, integration kind, PIX key and webhook activation time. Every setter but int_id's is
 * private and the only constructor is protected, so these values are read here but set elsewhere.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class IntegracaoBanco
    {
        [DataMember]
        public long int_id { get; set; }

        [DataMember]
        public long ctc_id { get; private set; }

        [DataMember]
        public string int_clienteid { get; private set; }

        [DataMember]
        public string int_clientesecret { get; private set; }

        [DataMember]
        public string int_clientetoken { get; private set; }

        [DataMember]
        public DateTime int_datainclusao { get; private set; }

        [DataMember]
        public string int_appkey { get; private set; }

        [DataMember]
        public string int_codigoacessoapi { get; private set; }

        [DataMember]
        public IntegracaoBancoTipo int_tipointegracao { get; private set; }

        /// <summary>
        /// The certificate bytes and the certificate password carry no DataMember, so data contract
        /// serialization leaves both of them out.
        /// </summary>
        public byte[] int_certificadoa1 { get; private set; }

        public string int_senhacertificado { get; private set; }

        [DataMember]
        public string int_chavepixemissor { get; private set; }

        [DataMember]
        public DateTime? int_webhookativo { get; private set; }

        public virtual ContaCorrente ContaCorrente { get; set; }

        protected IntegracaoBanco() { }
    }
}
