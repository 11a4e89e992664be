/*
 * Card-acquirer entity. The public constructor passes name, CNPJ and active flag through their
 * setters, so the name must pass Guard.ParaNullOuEmBranco before an instance exists; the CNPJ and
 * the flag are stored as given. Its collections link the acquirer to RecebimentoCartao and
 * IntegraPagto records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;


namespace MelbeTro.Domain.Entities
{
    public class AdquirenteCartao : EntidadeSincro
    {

        #region [Propriedades]

        [DataMember]
        public long adq_id { get; set; }
        [DataMember]
        public string adq_nome { get; set; }
        [DataMember]
        public string adq_cnpj { get; set; }
        [DataMember]
        public bool adq_ativo { get; set; }

        public virtual ICollection<RecebimentoCartao> RecebimentoCartao { get; set; }
        public virtual ICollection<IntegraPagto> IntegraPagto { get; set; }

        #endregion

        #region [Construtores]

        protected AdquirenteCartao()
        {

        }

        /// <summary>
        /// ativo defaults to true, so a new acquirer starts active unless the caller passes false.
        /// </summary>
        public AdquirenteCartao(string nome, string cnpj, bool ativo = true)
        {
            SetAdq_Nome(nome);
            SetAdq_Cnpj(cnpj);
            SetAdq_Ativo(ativo);
        }

        #endregion


        #region [Metodos]
        public void SetAdq_Nome(string nome)
        {
            Guard.ParaNullOuEmBranco(nome, "O nome do adquirente esta em branco ou null");
            adq_nome = nome;
        }

        public void SetAdq_Cnpj(string cnpj)
        {
            // No check here, so a null or empty CNPJ is accepted while the name is not.
            adq_cnpj = cnpj;
        }

        public void SetAdq_Ativo(bool ativo)
        {
            adq_ativo = ativo;
        }

        #endregion
    }
}
