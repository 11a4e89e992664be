/*
 * Links a Transportador to a CamposPersonalizados entry by id and stores its value as a string. It
 * mirrors TransportadorCampoAdicional, with cap_id in place of cac_id.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TransportadorCampoPersonalizado
    {
        [DataMember]
        public long tcp_id { get; set; }
        [DataMember]
        public long trn_id { get; private set; }
        [DataMember]
        public long cap_id { get; private set; }
        [DataMember]
        public string tcp_valor { get; private set; }

        public virtual Transportador Transportador { get; set; }
        public virtual CamposPersonalizados CamposPersonalizados { get; set; }

        protected TransportadorCampoPersonalizado() { }

        /// <summary>
        /// The order matches the parameters: transporter id, then field id, then value.
        /// </summary>
        public TransportadorCampoPersonalizado(long idTransportador, long idCampoPersonalizado, string valorCampoPersonalizado)
        {
            SetTrn_id(idTransportador);
            SetCap_id(idCampoPersonalizado);
            SetTcp_valor(valorCampoPersonalizado);
        }


        /// <summary>
        /// Each id is validated with Guard.ParaIdValido before it is assigned, and the value setter
        /// below runs no check.
        /// </summary>
        public void SetTrn_id(long idTransportador)
        {
            Guard.ParaIdValido(idTransportador, "O código do transportador deve ser informado!");
            trn_id = idTransportador;
        }
        public void SetCap_id(long idCampoPersonalizado)
        {
            Guard.ParaIdValido(idCampoPersonalizado, "O campo adicional deve ser informado!");
            cap_id = idCampoPersonalizado;
        }
        /// <summary>
        /// The value can be null or empty, and no length limit is applied here.
        /// </summary>
        public void SetTcp_valor(string valorCampoPersonalizado)
        {
            tcp_valor = valorCampoPersonalizado;
        }

    }
}
