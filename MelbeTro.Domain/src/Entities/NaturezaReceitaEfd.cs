/*
 * Describes one EFD revenue nature entry: a CST code, a nature code, a table identifier and a
 * description. The public constructor sends each value through its setter. All four are checked
 * for null or blank, and the CST and code are also length-checked. Entity Framework builds
 * instances through the protected constructor, and TributacoesPisCofins links the entries that use
 * this nature.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NaturezaReceitaEfd : EntidadeSincro
    {
        [DataMember]
        public int nat_id { get; set; }
        [DataMember]
        public string nat_cst { get; private set; }
        [DataMember]
        public string nat_codigo { get; private set; }
        [DataMember]
        public string nat_tabela { get; private set; }
        [DataMember]
        public string nat_descricao { get; private set; }

        #region Relacionamentos

        public virtual ICollection<TributacaoPisCofins> TributacoesPisCofins { get; set; }

        #endregion

        #region "Const"

        /// <summary>
        /// The setters pass the literal lengths 2 and 3 to ValidarTamanhoString instead of these
        /// constants, so changing a constant does not change validation.
        /// </summary>
        public const int CSTMaxLength = 2;
        public const int NATMaxLength = 3;

        #endregion

        /// <summary>
        /// Construtor protegido para o Entity Framework
        /// </summary>
        protected NaturezaReceitaEfd()
        {
        }

        public NaturezaReceitaEfd(
            string naturezaCst,
            string naturezaCodigo,
            string naturezaTabela,
            string naturezaDescricao)
        {
            this.SetNat_NaturezaCst(naturezaCst);
            this.SetNat_NaturezaCodigo(naturezaCodigo);
            this.SetNat_NaturezaTabela(naturezaTabela);
            this.SetNat_NaturezaDescricao(naturezaDescricao);
        }


        #region *** Sets ***
        public void SetNat_NaturezaCst(string naturezaCst)
        {
            // The length check runs before the null-or-blank check, so a null CST reaches
            // ValidarTamanhoString first.
            Guard.ValidarTamanhoString(naturezaCst, 2, 2, "O CST deve conter 2 digitos !");
            Guard.ParaNullOuEmBranco(naturezaCst, "CST do código da receita da natureza não foi informado !");
            this.nat_cst = naturezaCst;
        }

        public void SetNat_NaturezaCodigo(string naturezaCodigo)
        {
            // Uses the same order as the CST setter, but with both length bounds set to 3.
            Guard.ValidarTamanhoString(naturezaCodigo, 3, 3, "O CST deve conter 3 digitos !");
            Guard.ParaNullOuEmBranco(naturezaCodigo, "Código da natureza da receita não foi informado !");
            this.nat_codigo = naturezaCodigo;
        }

        public void SetNat_NaturezaTabela(string naturezaTabela)
        {
            // Table and description get only the null-or-blank check, with no length limit.
            Guard.ParaNullOuEmBranco(naturezaTabela, "Tabela da natureza da receita não foi informado !");
            this.nat_tabela = naturezaTabela;
        }

        public void SetNat_NaturezaDescricao(string naturezaDescricao)
        {
            Guard.ParaNullOuEmBranco(naturezaDescricao, "Descrição da natureza da receita não foi informado !");
            this.nat_descricao = naturezaDescricao;
        }

        #endregion

    }
}
