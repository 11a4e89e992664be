/*
 * Describes an email provider: its name, server address and port, an SSL flag and a help link,
 * optionally tied to a location, plus the email accounts that use it. The constructor stores the
 * location id and help link directly and sends name, address and port through guarded Set methods.
 * Those three are checked at creation, while a null location or help link is accepted.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProvedorEmail
    {
        [DataMember]
        public long pem_id { get; set; }
        /// <summary>
        /// This property has no DataMember attribute, so a data contract serializer omits the
        /// location id while serializing the other scalar fields.
        /// </summary>
        public Nullable<long> loc_id { get; private set; }
        [DataMember]
        public string pem_nomeprovedor { get; private set; }
        [DataMember]
        public string pem_enderecoservidor { get; private set; }
        [DataMember]
        public int pem_portaservidor { get; private set; }
        [DataMember]
        public bool pem_utilizassl { get; private set; }
        [DataMember]
        public string pem_linkajuda { get; private set; }
       
        public virtual Local Local { get; set; }
        public virtual ICollection<ContasEmailLocal> ContasEmail { get; set; }

        protected ProvedorEmail() { }

        public ProvedorEmail(Nullable<long> localId, string nomeProvedor, string enderecoServidor, int portaServidor, bool utilizaSSL, string linkAjuda)
        {            
            loc_id = localId;
            SetPem_NomeProvedor(nomeProvedor);
            SetPem_EnderecoServidor(enderecoServidor);
            SetPem_PortaServidor(portaServidor);
            SetPem_UtilizaSSL(utilizaSSL);
            pem_linkajuda = linkAjuda;
        }

        public void SetPem_NomeProvedor(string nomeProvedor)
        {
            Guard.ParaNullOuEmBranco(nomeProvedor, "O nome do provedor de emails deve ser informado.");
            pem_nomeprovedor = nomeProvedor;
        }

        public void SetPem_EnderecoServidor(string enderecoServidor)
        {
            Guard.ParaNullOuEmBranco(enderecoServidor, "O endereço do servidor de emails deve ser informado.");
            pem_enderecoservidor = enderecoServidor;
        }

        public void SetPem_PortaServidor(int porta)
        {
            // The port is checked with Guard.ParaValorPositivo rather than the id guard used
            // elsewhere, and no upper bound such as 65535 is applied here.
            Guard.ParaValorPositivo(porta, "A porta de conexão com o servidor de email deve ser informada.");
            pem_portaservidor = porta;

        }
        public void SetPem_UtilizaSSL(bool utilizaSSL) => pem_utilizassl = utilizaSSL;        
    }
}
