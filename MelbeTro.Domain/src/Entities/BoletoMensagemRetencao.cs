/*
 * Holds a retention message tied to a boleto. The constructor runs each setter, and each setter
 * passes its value through a Guard check before storing it. A constructed instance therefore has
 * both ids and the message checked, while the protected parameterless constructor skips those
 * checks.
 */
#region Usings

using System.Runtime.Serialization;
using MelbeTro.Helpers;

#endregion

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class BoletoMensagemRetencao : EntidadeSincro
    {
        #region Public Properties

        /// <summary>
        /// Has a public setter, so assigning bor_id directly skips the guard that SetBor_Id
        /// applies.
        /// </summary>
        [DataMember]
        public int bor_id { get; set; }

        [DataMember]
        public long bol_id { get; private set; }

        [DataMember]
        public string bor_mensagem { get; private set; }

        /// <summary>
        /// Carries no DataMember, so data-contract serialization leaves the related Boleto out.
        /// </summary>
        public virtual Boleto Boleto { get; set; }

        #endregion Public Properties

        #region Constructors

        protected BoletoMensagemRetencao() { }

        public BoletoMensagemRetencao(int idBoletoRetencao, long IdBoleto, string mensagem)
        {
            SetBor_Id(idBoletoRetencao);
            SetBol_Id(IdBoleto);
            SetBor_Mensagem(mensagem);
        }

        #endregion Constructors

        #region Set Property

        public void SetBor_Id(int idBoletoRetencao)
        {
            Guard.ParaIdValido(idBoletoRetencao, "O código do boleto retenção não foi informado!"); ;
            bor_id = idBoletoRetencao;
        }

        public void SetBol_Id(long idBoleto)
        {
            Guard.ParaIdValido(idBoleto, "O código do boleto não foi informado!"); ;
            bol_id = idBoleto;
        }

        public void SetBor_Mensagem(string mensagem)
        {
            Guard.ParaNullOuEmBranco(mensagem, "A mensagem referente a retenção no boleto não foi informada!");
            bor_mensagem = mensagem;
        }
        #endregion
    }
}
