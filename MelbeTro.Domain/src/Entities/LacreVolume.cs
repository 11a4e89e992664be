/*
 * Holds a seal number linked to a transported volume. The constructor sends both values through
 * the setters, so the volume id and seal text are checked before they are stored. Only the three
 * scalar fields are DataMembers, so the NfTransporteVolume navigation is left out of
 * serialization.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class LacreVolume
    {
        
        [DataMember]
        public long lac_id { get; set; }

        [DataMember]
        public int nvl_id { get; private set; }

        [DataMember]
        public string lac_numero { get; private set; } 

        public virtual NfTransporteVolume NfTransporteVolume { get; set; }

        #region Construtores

        /// <summary>
        /// Protected, so outside code must use the public constructor, which runs both setter
        /// checks.
        /// </summary>
        protected LacreVolume() { }

        public LacreVolume(int transporteVolumeId, string numeroLacre)
        {
            SetNvl_Id(transporteVolumeId);
            SetLac_Numero(numeroLacre);
        }

        #endregion

        #region Setters       
        
        public void SetNvl_Id(int transporteVolumeId)
        {
            Guard.ParaIdValido("Id do volume transportado", transporteVolumeId);
            nvl_id = transporteVolumeId;
        }

        public void SetLac_Numero(string numeroLacre)
        {
            // The blank check runs before the length check, so the length check only sees
            // non-blank text. The length limit is 60 characters.
            Guard.ParaNullOuEmBrancoMensagemPadrao(numeroLacre, "número do lacre");
            Guard.ValidarTamanhoString("número do lacre", numeroLacre, 60);
            lac_numero = numeroLacre;
        }

        #endregion       
    }
}
