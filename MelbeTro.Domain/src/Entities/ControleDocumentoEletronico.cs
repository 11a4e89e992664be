/*
 * Stores a key string, a protocol string, a numeric status and a message text. They are filled
 * through a public constructor that delegates to one public setter per field, and the same setters
 * let later code overwrite each value.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ControleDocumentoEletronico
    {
        [DataMember]
        public long cde_id { get; set; }
        [DataMember]
        public string cde_chaveacesso { get; private set; }
        [DataMember]
        public string cde_protocolo { get; private set; }
        [DataMember]
        public long cde_cstat { get; private set; }
        [DataMember]
        public string cde_xmotivo { get; private set; }

        //Virtual
        public virtual ICollection<Recibo> Recibo { get; set; }

        /// <summary>
        /// The parameterless constructor is protected; it leaves every string null, the status at 0
        /// and the Recibo collection null.
        /// </summary>
        protected ControleDocumentoEletronico() { }

        /// <summary>
        /// Calls the setters in a fixed order. Each setter only assigns, so null or empty strings
        /// and any long status, including a negative one, are stored as given.
        /// </summary>
        public ControleDocumentoEletronico(string ChaveAcesso, string Protocolo, long CodigoStatus, string Motivo)
        {
            SetCde_ChaveAcesso(ChaveAcesso);
            SetCde_Protocolo(Protocolo);
            SetCde_cstat(CodigoStatus);
            SetCde_xmotivo(Motivo);
        }

        /// <summary>
        /// Plain assignment with no check; calling it again replaces the previous value. The other
        /// three setters work the same way.
        /// </summary>
        public void SetCde_ChaveAcesso(string ChaveAcesso)
        {
            this.cde_chaveacesso = ChaveAcesso;
        }
        public void SetCde_Protocolo(string Protocolo)
        {
            this.cde_protocolo = Protocolo;
        }
        public void SetCde_cstat(long CodigoStatus)
        {
            this.cde_cstat = CodigoStatus;
        }
        public void SetCde_xmotivo(string Motivo)
        {
            this.cde_xmotivo = Motivo;
        }
    }
}
