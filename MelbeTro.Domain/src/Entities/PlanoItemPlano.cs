/*
 * Links a plan to an item by their ids and carries active and available flags. The constructor
 * runs both ids through Guard.ParaIdValido via SetPla_ID and SetItp_ID, then stores the two flags
 * without checks.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PlanoItemPlano
    {
        #region Atributos

        [DataMember]
        public int pip_id { get; set; }

        [DataMember]
        public int pla_id { get; private set; }

        [DataMember]
        public int itp_id { get; private set; }

        [DataMember]
        public bool pip_ativo { get; private set; }

        [DataMember]
        public bool pip_disponivel { get; private set; }

        /// <summary>
        /// pip_gatewayid has no DataMember attribute and a public setter. It is therefore outside
        /// the data contract, and the constructor never sets it.
        /// </summary>
        public string pip_gatewayid { get; set; }

        #endregion

        #region Relacionamentos

        public virtual Plano Plano { get; set; }
        public virtual ItemPlano ItemPlano { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Creates the link with zero ids and false flags, without running the id checks.
        /// </summary>
        protected PlanoItemPlano() { }

        public PlanoItemPlano(int idPlano,
                              int itemPlano,
                              bool ativo,
                              bool disponivel)
        {
            this.SetPla_ID(idPlano);
            this.SetItp_ID(itemPlano);
            this.SetPip_Ativo(ativo);
            this.SetPip_Disponivel(disponivel);
        }

        #endregion

        #region Métodos

        public void SetPla_ID(int idPlano)
        {
            // If the guard throws, pla_id stays unchanged and the constructor stops before itp_id
            // is validated.
            Helpers.Guard.ParaIdValido(idPlano, "O ID do plano está inválido!");

            this.pla_id = idPlano;
        }

        public void SetItp_ID(int itemPlano)
        {
            Helpers.Guard.ParaIdValido(itemPlano, "O ID do item do plano está inválido!");

            this.itp_id = itemPlano;
        }

        public void SetPip_Ativo(bool ativo)
        {
            this.pip_ativo = ativo;
        }

        public void SetPip_Disponivel(bool disponivel)
        {
            this.pip_disponivel = disponivel;
        }
        #endregion
    }
}
