/*
 * Links an individual to an occupation code through two ids and marks whether it is the main one.
 * The constructor runs the three setters in order, and both ids go through Guard.ParaIdValido
 * before assignment.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;


namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaOcupacao : EntidadeSincro
    {
        /// <summary>
        /// Public key, not assigned by the constructor.
        /// </summary>
        [DataMember]
        public long poc_id { get; set; }
        /// <summary>
        /// Id of the linked individual, serialized so the person link reaches the other
        /// side.
        /// </summary>
        [DataMember]
        public long pef_id { get; private set; }
        [DataMember]
        public int cbo_id { get; private set; }
        [DataMember]
        public bool poc_principal { get; private set; }

        public virtual PessoaFisica PessoaFisica { get; set; }
        public virtual Cbo Cbo { get; set; }

        /// <summary>
        /// Bypasses the id guards; protected so outside code must supply both ids.
        /// </summary>
        protected PessoaOcupacao()
        {

        }

        public PessoaOcupacao(long pessoaFisicaId, int cboId, bool ocupacaoPrincipal)
        {
            SetPoc_PessoaFisicaId(pessoaFisicaId);
            SetPoc_CboId(cboId);
            SetPoc_OcupacaoPrincipal(ocupacaoPrincipal);
        }

        public void SetPoc_PessoaFisicaId(long pessoaFisicaId)
        {
            Guard.ParaIdValido(pessoaFisicaId, "ID da pessoa fisica é inválido !");
            pef_id = pessoaFisicaId;
        }

        public void SetPoc_CboId(int cboId)
        {
            Guard.ParaIdValido(cboId, "ID do Cbo é inválido !");
            cbo_id = cboId;
        }

        /// <summary>
        /// Nothing here stops several occupations of one person from all being flagged as main.
        /// </summary>
        public void SetPoc_OcupacaoPrincipal(bool ocupacaoPrincipal)
        {
            poc_principal = ocupacaoPrincipal;
        }
    }
}
