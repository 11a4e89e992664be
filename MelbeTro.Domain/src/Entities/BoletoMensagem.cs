/*
 * Holds one ordered text message attached to a boleto, derives from EntidadeSincro and is
 * serialized through DataContract. Unlike the other Boleto entities, its constructor also receives
 * the message's own id, and the id, boleto id and order are all checked with ParaIdValido before
 * the text passes a null-or-blank guard. Each setter checks before assigning, so a failing check
 * leaves the earlier value.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Boleto Mensagem entity
    /// </summary>
    [DataContract]
    public class BoletoMensagem : EntidadeSincro
    {
        [DataMember]
        public int bom_id { get; set; }
        [DataMember]
        public long bol_id { get; private set; }
        /// <summary>
        /// bom_ordem goes through the same id guard as the real keys, so it must pass the same
        /// check as an id, not merely be any int.
        /// </summary>
        [DataMember]
        public int bom_ordem { get; private set; }
        [DataMember]
        public string bom_mensagem { get; private set; }

        #region Relações 

        public virtual Boleto Boleto { get; set; }
        
        #endregion

        /// <summary>
        /// Construtor to EF
        /// </summary>
        protected BoletoMensagem() { }

        public BoletoMensagem(int idBoletoMensagem, long idBoleto, int ordem, string mensagem)
        {
            // The own-id check runs first, so an invalid idBoletoMensagem is reported before
            // problems with the boleto id, order or text.
            SetBom_Id(idBoletoMensagem);
            SetBol_Id(idBoleto);
            SetBom_Ordem(ordem);
            SetBom_Mensagem(mensagem);
        }

        public void SetBom_Id(int idBoletoMensagem)
        {
            Guard.ParaIdValido(idBoletoMensagem, 
                "O código da mensagem do boleto não foi informado");
            bom_id = idBoletoMensagem;
        }

        public void SetBol_Id(long idBoleto)
        {
            Guard.ParaIdValido(idBoleto, "O código do boleto não foi informado!");
            bol_id = idBoleto;
        }

        public void SetBom_Ordem(int ordem)
        {
            Guard.ParaIdValido(ordem, 
                "O código da ordem da mensagem do boleto não foi informado!");
            bom_ordem = ordem;
        }

        public void SetBom_Mensagem(string mensagem)
        {
            // Only null or blank text is rejected; length and content are not limited here.
            Guard.ParaNullOuEmBranco(mensagem, "A mensagem do boleto não foi informada");
            bom_mensagem = mensagem;
        }

    }
}
