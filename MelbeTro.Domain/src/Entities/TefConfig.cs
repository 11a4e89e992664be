/*
 * Holds TEF settings for one Pdv at one Local: a server address, store and terminal identifiers, a
 * pin-pad message and a flag for returning a QR-code string. Construction sets the two ids first,
 * then the four strings, then the flag, each through its public setter. The setters can also be
 * called later to change a single value. Only the two id setters validate anything. The Pdv and
 * Local navigation properties have no DataMember attribute, so DataContract serialization carries
 * only the ids.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TefConfig : EntidadeSincro
    {
        [DataMember]
        public long tef_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long pdv_id { get; private set; }
        [DataMember]
        public string tef_enderecoservidor { get; private set; }
        [DataMember]
        public string tef_idloja { get; private set; }
        [DataMember]
        public string tef_idterminal { get; private set; }
        [DataMember]
        public string tef_mensagempinpad { get; private set; }
        /// <summary>
        /// This property has a DataMember attribute, so the DataContract serializer includes it
        /// along with the other settings.
        /// </summary>
        [DataMember]
        public bool tef_devolvestringqrcode { get; private set; }

        public virtual Pdv Pdv { get; set; }
        public virtual Local Local { get; set; }

        protected TefConfig() { }

        /// <summary>
        /// stringQrCode is optional and defaults to false, so a caller that omits it gets
        /// tef_devolvestringqrcode = false.
        /// </summary>
        public TefConfig(long codigoPdv, long codigoLocal, string enderecoservidor,
            string idloja, string idterminal, string mensagempinpad, bool stringQrCode = false)
        {
            SetPdv_Id(codigoPdv);
            SetLoc_Id(codigoLocal);
            SetTef_EnderecoServidor(enderecoservidor);
            SetTef_IdLoja(idloja);
            SetTef_IdTerminal(idterminal);
            SetTef_MensagemPinPad(mensagempinpad);
            SetTef_DevolveQrCode(stringQrCode);
        }

        public void SetPdv_Id(long codigoPdv)
        {
            // Both id setters pass through Guard.ParaIdValido, each with its own message.
            Guard.ParaIdValido(codigoPdv, "O código do PDV não foi informado!");
            pdv_id = codigoPdv;
        }
        public void SetLoc_Id(long codigoLocal)
        {
            Guard.ParaIdValido(codigoLocal, "O código do Local não foi informado!");
            loc_id = codigoLocal;
        }
        /// <summary>
        /// The four string setters run no checks, so null or empty values are stored as given.
        /// </summary>
        public void SetTef_EnderecoServidor(string enderecoservidor)
        {
            tef_enderecoservidor = enderecoservidor;
        }
        public void SetTef_IdLoja(string idloja)
        {
            tef_idloja = idloja;
        }
        public void SetTef_IdTerminal(string idterminal)
        {
            tef_idterminal = idterminal;
        }
        public void SetTef_MensagemPinPad(string mensagempinpad)
        {
            tef_mensagempinpad = mensagempinpad;
        }
        public void SetTef_DevolveQrCode(bool stringQrCode)
        {
            tef_devolvestringqrcode = stringQrCode;
        }
    }
}
