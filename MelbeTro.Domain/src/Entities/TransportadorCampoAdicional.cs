/*
 * Links a Transportador to a CampoAdicional by id and stores that field's value as a string. Both
 * ids are validated, and the value is stored as given, so null or empty is allowed.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TransportadorCampoAdicional
    {
        [DataMember]
        public long tca_id { get; set; }
        [DataMember]
        public long trn_id { get; private set; }
        [DataMember]
        public long cac_id { get; private set; }
        [DataMember]
        public string tca_valor { get; private set; }

        public virtual Transportador Transportador { get; set; }
        public virtual CampoAdicional CampoAdicional { get; set; }

        protected TransportadorCampoAdicional() { }

        /// <summary>
        /// The transporter id is set first, then the field id, then the value.
        /// </summary>
        public TransportadorCampoAdicional(long idTransportador, long idCampoAdicional, string valorCampoAdicional)
        {
            SetTrn_id(idTransportador);
            SetCac_id(idCampoAdicional);
            SetTca_valor(valorCampoAdicional);
        }


        /// <summary>
        /// The id setters are public, so an existing link can be pointed at another transporter or
        /// field later, and the same guards run again.
        /// </summary>
        public void SetTrn_id(long idTransportador)
        {
            Guard.ParaIdValido(idTransportador, "O código do transportador deve ser informado!");
            trn_id = idTransportador;
        }
        public void SetCac_id(long idCampoAdicional)
        {
            Guard.ParaIdValido(idCampoAdicional, "O campo adicional deve ser informado!");
            cac_id = idCampoAdicional;
        }
        /// <summary>
        /// The value is kept as free text, with no length or format check.
        /// </summary>
        public void SetTca_valor(string valorCampoAdicional)
        {
            tca_valor = valorCampoAdicional;
        }
    }
}
