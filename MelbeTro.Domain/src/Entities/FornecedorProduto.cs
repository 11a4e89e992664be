/*
 * Associates a supplier with a product, optionally narrowed to one product grade, and stores the
 * supplier's own code and description for that product. All setters are public and unguarded, so
 * zero ids and null or empty strings pass straight through. After construction, the fields change
 * only through these methods.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract(IsReference =true)]
    public class FornecedorProduto
    {
        [DataMember]
        public long fpr_id { get; set; }
        [DataMember]
        public long for_id { get; private set; }
        [DataMember]
        public long pro_id { get; private set; }
        [DataMember]
        public string fpr_codigo { get; private set; }
        [DataMember]
        public string fpr_descricao { get; private set; }
        /// <summary>
        /// Null when no ProdutoGrade is linked.
        /// </summary>
        [DataMember]
        public long? prg_id { get; private set; }
        
        public virtual Produto Produto { get; set; }
        public virtual Fornecedor Fornecedor { get; set; }
        public virtual ProdutoGrade ProdutoGrade { get; set; }

        protected FornecedorProduto() { }

        /// <summary>
        /// Sets the fields in parameter order; fpr_id is not touched and stays 0 until it is
        /// assigned.
        /// </summary>
        public FornecedorProduto(long codigoFornecedor, long codigoProduto, string codigoFornecedorProduto, string descricao, long? produtoGradeId)
        {
            SetFor_Id(codigoFornecedor);
            SetPro_Id(codigoProduto);
            SetFpr_Codigo(codigoFornecedorProduto);
            SetFpr_Descricao(descricao);
            SetPrg_id(produtoGradeId);
        }

        public void SetFor_Id(long codigoFornecedor) => this.for_id = codigoFornecedor;
        public void SetPro_Id(long codigoProduto) => this.pro_id = codigoProduto;
        public void SetFpr_Codigo(string codigoFornecedorProduto) => this.fpr_codigo = codigoFornecedorProduto;
        public void SetFpr_Descricao(string descricao) => this.fpr_descricao = descricao;
        public void SetPrg_id(long? produtoGradeId) => this.prg_id = produtoGradeId;
    }
}
