/*
 * Keeps one record per company id with a required name and an active flag; the constructor sets
 * only these three. The remaining columns (codigo_integracao, gru_codigodepartamento, gru_codigo,
 * gru_descontomaximo) have public setters and no checks, and the constructor does not touch them,
 * so they start null. Subgrupos and Produtos have no DataMember attribute, so data contract
 * serialization leaves them out.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Grupo : EntidadeSincro
    {
        [DataMember]
        public long gru_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string gru_nome { get; private set; }
        [DataMember]
        public bool gru_ativo { get; private set; }
        [DataMember]
        public string codigo_integracao { get; set; }
        [DataMember]
        public int? gru_codigodepartamento { get; set; }
        [DataMember]
        public long? gru_codigo { get; set; }
        [DataMember]
        public decimal? gru_descontomaximo { get; set; }

        //EF
        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<Subgrupo> Subgrupos { get; set; }
        public virtual ICollection<Produto> Produtos { get; set; }

        protected Grupo() { }

        public Grupo(int idEmpresa, string nomeGrupo, bool grupoAtivo)
        {
            SetEmp_id(idEmpresa);
            SetGru_nome(nomeGrupo);
            SetGru_ativo(grupoAtivo);
        }

        public void SetEmp_id(int idEmpresa)
        {
            // The guard runs before the assignment; a rejected id keeps the previous emp_id and
            // stops the constructor before the name is checked.
            Guard.ParaIdValido(idEmpresa, "O código da empresa deve ser informado!");
            
            this.emp_id = idEmpresa;
        }

        public void SetGru_nome(string nomeGrupo)
        {
            // No length limit is applied here, unlike the name check in GrupoEmpresarial.
            Guard.ParaNullOuEmBranco(nomeGrupo, "O nome do grupo deve ser informado!");

            this.gru_nome = nomeGrupo;
        }

        public void SetGru_ativo(bool grupoAtivo)
        {
            this.gru_ativo = grupoAtivo;
        }
    }
}
