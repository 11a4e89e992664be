/*
 * Holds one payment option for a plan: its plan id, number of months, description and value. The
 * constructor feeds each argument through its Set method. Each value goes through a different
 * Guard check before it is stored: the plan id through ParaIdValido, the months through
 * ParaValorPositivo, the description through ParaNullOuEmBranco and the value through
 * ParaValorValido.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PlanoFormaPgto
    {
        #region Atributos

        [DataMember]
        public int pfp_id { get; set; }

        [DataMember]
        public int pla_id { get; private set; }

        [DataMember]
        public int pfp_numeromeses { get; private set; }

        [DataMember]
        public string pfp_descricao { get; private set; }

        [DataMember]
        public decimal pfp_valor { get; private set; }

        #endregion

        #region Relacionamentos

        public virtual Plano Plano { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Skips every check. pla_id and pfp_numeromeses stay 0 and pfp_descricao stays null until
        /// the setters run.
        /// </summary>
        protected PlanoFormaPgto() { }

        public PlanoFormaPgto(int planoId,
                              int planoFormaPgtoNumeroMeses,
                              string planoFormaPgtoDescicao,
                              decimal planoFormaPgtoValor)
        {
            this.SetPfp_PlanoId(planoId);
            this.SetPfp_PlanoFormaPgtoNumeroMeses(planoFormaPgtoNumeroMeses);
            this.SetPfp_PlanoFormaPgtoDescicao(planoFormaPgtoDescicao);
            this.SetPfp_PlanoFormaPgtoValor(planoFormaPgtoValor);
        }
        #endregion

        #region Métodos

        public void SetPfp_PlanoId(int planoId)
        {
            Helpers.Guard.ParaIdValido(planoId, "ID do plano é inválido !");

            this.pla_id = planoId;
        }

        public void SetPfp_PlanoFormaPgtoNumeroMeses(int planoFormaPgtoNumeroMeses)
        {
            // The month count uses ParaValorPositivo, whereas Plano's price uses
            // ParaValorNegativo, so the two entities guard their numbers with different checks.
            Helpers.Guard.ParaValorPositivo(planoFormaPgtoNumeroMeses, "Número de meses da forma de pagamento do plano é inválido !");

            this.pfp_numeromeses = planoFormaPgtoNumeroMeses;
        }

        public void SetPfp_PlanoFormaPgtoDescicao(string planoFormaPgtoDescicao)
        {
            Helpers.Guard.ParaNullOuEmBranco(planoFormaPgtoDescicao, "Descrição da forma de pagamento do plano não foi informada !");

            this.pfp_descricao = planoFormaPgtoDescicao;
        }

        public void SetPfp_PlanoFormaPgtoValor(decimal planoFormaPgtoValor)
        {
            // The value goes through ParaValorValido, which is a separate guard from the one
            // Plano.SetPla_Valor uses for the plan price.
            Helpers.Guard.ParaValorValido(planoFormaPgtoValor, "Valor da forma de pagamento do plano é inválido !");

            this.pfp_valor = planoFormaPgtoValor;
        }

        #endregion
    }
}
