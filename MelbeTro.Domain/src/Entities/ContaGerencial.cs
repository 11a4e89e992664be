/*
 * Models a managerial account owned by a company. The account belongs to a category, may link to a
 * Dre record, and carries a full and a short description, free-text notes and an active flag.
 * Every scalar with a private setter is written only through its Set method. The public
 * constructor calls each of those once, so the checks inside the setters apply to new instances as
 * well as to later edits. The protected parameterless constructor runs no setter and leaves all
 * fields at their defaults. The navigation properties hold the related company, category and Dre,
 * and the collections of records tied to this account.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ContaGerencial : EntidadeSincro
    {
        /// <summary>
        /// Identifier with a public setter. Neither constructor assigns it, so a new instance keeps
        /// 0 until something outside this class sets it.
        /// </summary>
        [DataMember]
        public long ctg_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }        
        [DataMember]
        public long ctc_id { get; private set; }
        [DataMember]
        public long? dre_id { get; private set; }
        [DataMember]
        public string ctg_descricao { get; private set; }
        [DataMember]
        public string ctg_descricaoResumida { get; private set; }
        [DataMember]
        public string ctg_observacoes { get; private set; }
        [DataMember]
        public bool ctg_ativo { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual CategoriaContaGerencial CategoriaContaGerencial { get; set; }
        public virtual Dre Dre { get; set; }        
        public virtual ICollection<PlanoContaContabil> PlanoContaContabil { get; set; }
        public virtual ICollection<MovimentoContaCorrente> MovimentosContaCorrentes { get; set; }
        public virtual ICollection<ContaPagarReceber> ContaPagarReceber { get; set; }
        public virtual ICollection<ContaGerencialConfiguracao> ContaGerencialConfiguracao { get; set; }


        protected ContaGerencial() { }

        /// <summary>
        /// Only the company id and the two descriptions go through a guard. The category id, Dre
        /// id, notes and active flag are stored as given, so a 0 category or a null Dre passes
        /// through.
        /// </summary>
        public ContaGerencial(int idEmpresa, long idCategoriaContaGerencial, long? idDre, string descricao, string descricaoResumida, string observacoes, bool contaGerencialAtiva)
        {
            this.SetEmp_id(idEmpresa);
            this.SetCtc_id(idCategoriaContaGerencial);
            this.SetDre_id(idDre);
            this.SetCtg_descricao(descricao);
            this.SetCtg_descricaoResumida(descricaoResumida);
            this.SetCtg_observacoes(observacoes);
            this.SetCtg_ativo(contaGerencialAtiva);
        }

        public void SetEmp_id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "O código da empresa deve ser informado!");
            this.emp_id = idEmpresa;
        }

        public void SetCtc_id(long idCategoriaContaGerencial)
        {
            this.ctc_id = idCategoriaContaGerencial;
        }

        public void SetDre_id(long? idDre)
        {
            this.dre_id = idDre;
        }

        public void SetCtg_descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição deve ser informada!");
            this.ctg_descricao = descricao;
        }

        public void SetCtg_descricaoResumida(string descricaoResumida)
        {
            Guard.ParaNullOuEmBranco(descricaoResumida, "A descrição resumida deve ser informada!");
            this.ctg_descricaoResumida = descricaoResumida;
        }

        public void SetCtg_observacoes(string observacoes)
        {
            this.ctg_observacoes = observacoes;
        }

        public void SetCtg_ativo(bool contaGerencialAtiva)
        {
            this.ctg_ativo = contaGerencialAtiva;
        }
    }
}
