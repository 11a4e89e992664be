/*
 * Models an accounting entry owned by a company, optionally linked to a parent entry of the same
 * type through pcc_pai and PlanoContaContabilPai. The constructor runs every value through its Set
 * method. The company id goes to Guard.ParaIdValido, the two strings go to
 * Guard.ParaNullOuEmBranco, and the four int codes go to Guard.ParaValorNegativo. The parent id is
 * stored as given. Five collections link the entry to ContaGerencial, ContaCorrente, Fornecedor,
 * Cliente and OperacaoFiscal records.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;
namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PlanoContaContabil
    {
        [DataMember]
        public long pcc_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

        [DataMember]
        public long? pcc_pai { get; private set; }

        [DataMember]
        public int pcc_codigoreduzido { get; private set; }

        [DataMember]
        public string pcc_codigoestruturado { get; private set; }

        [DataMember]
        public int pcc_analiticosintetico { get; private set; }

        [DataMember]
        public string pcc_descricao { get; private set; }

        [DataMember]
        public int pcc_grau { get; private set; }

        [DataMember]
        public int pcc_natureza { get; private set; }

        //Relacionamentos
        public virtual Empresa Empresa { get; set; }

        public virtual PlanoContaContabil PlanoContaContabilPai { get; set; }

        /// <summary>
        /// These collections, like Empresa and PlanoContaContabilPai, have no DataMember attribute,
        /// so they stay outside the data contract.
        /// </summary>
        public virtual System.Collections.Generic.ICollection<ContaGerencial> ContaGerencial { get; set; }
        public virtual System.Collections.Generic.ICollection<ContaCorrente> ContaCorrente { get; set; }
        public virtual System.Collections.Generic.ICollection<Fornecedor> Fornecedor { get; set; }
        public virtual System.Collections.Generic.ICollection<Cliente> Cliente { get; set; }
        public virtual System.Collections.Generic.ICollection<OperacaoFiscal> OperacaoFiscal { get; set; }

        //Construtores
        protected PlanoContaContabil() { }

        /// <summary>
        /// analiticoSintetico arrives as the AnaliticoSintetico enum but is stored as its int
        /// value. The enum's numeric values are therefore what the field holds and serializes.
        /// </summary>
        public PlanoContaContabil(int idEmpresa,
                                  long? idPlanoContaContabil,
                                  int codigoReduzido,
                                  string codigoEstruturado,
                                  Domain.Enuns.AnaliticoSintetico analiticoSintetico,
                                  string descricao,
                                  int grau,
                                  int natureza)
        {
            this.SetEmp_id(idEmpresa);
            // SetPcc_pai applies no guard, so null and any parent id are stored exactly as passed.
            this.SetPcc_pai(idPlanoContaContabil);
            this.SetPcc_codigoreduzido(codigoReduzido);
            this.SetPcc_codigoestruturado(codigoEstruturado);
            this.SetPcc_analiticosintetico((int)analiticoSintetico);
            this.SetPcc_descricao(descricao);
            this.SetPcc_grau(grau);
            this.SetPcc_natureza(natureza);
        }

        //Métodos
        public void SetEmp_id(int idEmpresa)
        {
            // emp_id is assigned only after the guard returns, so a rejected id leaves the field
            // at its previous value.
            Guard.ParaIdValido(idEmpresa, "A empresa deve ser informada!");

            this.emp_id = idEmpresa;
        }

        public void SetPcc_pai(long? idPlanoContaContabil)
        {
            this.pcc_pai = idPlanoContaContabil;
        }

        public void SetPcc_codigoreduzido(int codigoReduzido)
        {
            // pcc_codigoreduzido, pcc_analiticosintetico, pcc_grau and pcc_natureza all go through
            // the same Guard.ParaValorNegativo call before they are stored. No upper bound is
            // checked, and no rule ties one field to another, such as grau to the parent's grau.
            Guard.ParaValorNegativo(codigoReduzido, "O código reduzido deve ser informado!");

            this.pcc_codigoreduzido = codigoReduzido;
        }

        public void SetPcc_codigoestruturado(string codigoEstruturado)
        {
            Guard.ParaNullOuEmBranco(codigoEstruturado, "O código estruturado deve ser informado!");

            this.pcc_codigoestruturado = codigoEstruturado;
        }

        public void SetPcc_analiticosintetico(int analiticoSintetico)
        {
            Guard.ParaValorNegativo(analiticoSintetico, "O campo analitico ou sintetico deve ser informado!");

            this.pcc_analiticosintetico = analiticoSintetico;
        }

        public void SetPcc_descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição deve ser informada!");

            this.pcc_descricao = descricao;
        }

        public void SetPcc_grau(int grau)
        {
            Guard.ParaValorNegativo(grau, "O grau deve ser informado!");

            this.pcc_grau = grau;
        }

        public void SetPcc_natureza(int natureza)
        {
            Guard.ParaValorNegativo(natureza, "A natureza deve ser informada!");

            this.pcc_natureza = natureza;
        }
    }
}
