/*
 * Ties a product to a unit-of-measure id, with a quantity and a quantity in the standard unit. The
 * public constructor routes all four values through Set methods that call a guard before storing,
 * so the checks run at creation as well as on later changes. The protected parameterless
 * constructor skips them.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoUnidade : EntidadeSincro
    {
        [DataMember]
        public long pru_id { get; set; }
        [DataMember]
        public long pro_id { get; private set; }
        /// <summary>
        /// The unit-of-measure key is a string, so it is checked with Guard.ParaNullOuEmBranco
        /// rather than the id guard used for pro_id.
        /// </summary>
        [DataMember]
        public string ump_id { get; private set; }
        [DataMember]
        public decimal pru_quantidade { get; private set; }
        [DataMember]
        public decimal pru_qtdeunidadepadrao { get; private set; }

        public virtual Produto Produto { get; set; }
        public virtual UnidadeMedida UnidadeMedida { get; set; }

        protected ProdutoUnidade() { }

        public ProdutoUnidade(long produtoId, string unidadeMedidaId, decimal produtoUnidadeQuantidade, decimal produtoUnidadeQuantidadePadrao)
        {
            SetPru_ProdutoId(produtoId);
            SetPru_UnidadeMedidaId(unidadeMedidaId);
            SetPru_ProdutoUnidadeQuantidade(produtoUnidadeQuantidade);
            SetPru_ProdutoUnidadeQuantidadePadrao(produtoUnidadeQuantidadePadrao);
        }

        public void SetPru_ProdutoId(long produtoId)
        {
            Guard.ParaIdValido(produtoId, "ID do produto é inválido !");
            pro_id = produtoId;
        }
        public void SetPru_UnidadeMedidaId(string unidadeMedidaId)
        {
            Guard.ParaNullOuEmBranco(unidadeMedidaId, "Unidade de medida não informado !");
            ump_id = unidadeMedidaId;
        }

        /// <summary>
        /// Each value is written only after its guard call returns, so if the guard throws, the
        /// previous value stays in place.
        /// </summary>
        public void SetPru_ProdutoUnidadeQuantidade(decimal produtoUnidadeQuantidade)
        {
            Guard.ParaValorValido(produtoUnidadeQuantidade, "Unidade de medida da quantidade não foi informada !");
            pru_quantidade = produtoUnidadeQuantidade;
        }

        public void SetPru_ProdutoUnidadeQuantidadePadrao(decimal produtoUnidadeQuantidadePadrao)
        {
            Guard.ParaValorValido(produtoUnidadeQuantidadePadrao, "Unidade padrão da quantidade não foi informado !");
            pru_qtdeunidadepadrao = produtoUnidadeQuantidadePadrao;
        }
    }
}
