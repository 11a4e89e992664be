/*
 * Links a customer id to an extra-field id and holds that field's value as text, with navigation
 * properties to both records. The constructor routes each argument through its setter, which
 * guards both ids and accepts any string, null included, as the value.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;
    

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ClienteCampoAdicional
    {
        /// <summary>
        /// cca_id has a public setter and no constructor parameter, so it stays 0 on a new instance
        /// until it is assigned.
        /// </summary>
        [DataMember]
        public Int64 cca_id { get; set; }
        [DataMember]
        public Int64 cli_id { get; private set; }
        [DataMember]
        public Int64 cac_id { get; private set; }
        [DataMember]
        public String cca_valor { get; private set; }
        public virtual Cliente Cliente { get; set; }
        public virtual CampoAdicional CampoAdicional { get; set; }

        protected ClienteCampoAdicional() { }
        
        public ClienteCampoAdicional(
            Int64 idCliente,
            Int64 idCampoAdicional,
            String valorCampoAdicional
        )
        {
            this.SetCli_id(idCliente);
            this.SetCac_id(idCampoAdicional);
            this.SetCca_valor(valorCampoAdicional);
        }
        public void SetCli_id(Int64 idCliente){
            Guard.ParaIdValido(idCliente, "O código do cliente deve ser informado!");
            this.cli_id = idCliente;
        }
        public void SetCac_id(Int64 idCampoAdicional) {
            Guard.ParaIdValido(idCampoAdicional, "O campo adicional deve ser informado!");
             this.cac_id = idCampoAdicional;
        }
        public void SetCca_valor(String valorCampoAdicional) {
            this.cca_valor = valorCampoAdicional;
        }
    }
}
