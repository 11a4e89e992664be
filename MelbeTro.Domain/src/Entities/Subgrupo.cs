/*
 * Represents a subgroup belonging to a product group, with a name, an active flag, an optional
 * integration code, an optional numeric code and an optional maximum discount. The constructor
 * checks the group id and the name through Guard. codigo_integracao, sgp_codigo and
 * sgp_descontomaximo have public setters and are left for callers to fill.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Subgrupo : EntidadeSincro
    {
        [DataMember]
        public long sgp_id { get; set; }
        [DataMember]
        public long gru_id { get; private set; }
        [DataMember]
        public string sgp_nome { get; private set; }
        [DataMember]
        public bool sgp_ativo { get; private set; }
        [DataMember]
        public string codigo_integracao { get; set; }
        [DataMember]
        public long? sgp_codigo { get; set; }
        /// <summary>
        /// Has no DataMember, so data-contract serialization leaves it out even though the
        /// neighbouring fields are sent.
        /// </summary>
        public decimal? sgp_descontomaximo { get; set; }
        public virtual Grupo Grupo { get; set; }
        public virtual ICollection<Produto> Produtos { get; set; }

        protected Subgrupo() { }

        public Subgrupo(long idGrupo, string nomeGrupo, bool ativoInativo)
        {
            SetGru_Id(idGrupo);
            SetSgp_Nome(nomeGrupo);
            SetSgp_Ativo(ativoInativo);
        }

        public void SetGru_Id(long idGrupo)
        {
            Guard.ParaIdValido(idGrupo, "O código do grupo não foi informado!");
            gru_id = idGrupo;
        }
        public void SetSgp_Nome(string nomeGrupo)
        {
            Guard.ParaNullOuEmBranco(nomeGrupo, "A descrição do grupo não foi informada!");
            sgp_nome = nomeGrupo;
        }
        public void SetSgp_Ativo(bool ativoInativo)
        {
            sgp_ativo = ativoInativo;
        }
    }
}
