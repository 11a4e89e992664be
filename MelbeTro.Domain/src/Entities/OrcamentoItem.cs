/*
 * Represents one product line on a quote: the quote and product, an optional grade, quantity, unit
 * price, discount and a note. The constructor calls the Set methods in order. The quote and
 * product ids go through the id guard, and quantity and unit price go through
 * Guard.ParaValorValido. The grade, note and discount are stored as given.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrcamentoItem : EntidadeSincro
    {
        [DataMember]
        public long oit_id { get; set; }

        [DataMember]
        public long orc_id { get; private set; }

        [DataMember]
        public long pro_id { get; private set; }

        /// <summary>
        /// Optional; null is stored directly, and nothing checks that the grade belongs to pro_id.
        /// </summary>
        [DataMember]
        public long? prg_id { get; private set; }

        [DataMember]
        public decimal oit_qtde { get; private set; }

        [DataMember]
        public decimal oit_valorunitario { get; private set; }

        [DataMember]
        public decimal oit_desconto { get; private set; }

        [DataMember]
        public string oit_observacao { get; private set; }

        public virtual Orcamento Orcamento { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual ProdutoGrade ProdutoGrade { get; set; }

        /// <summary>
        /// Calls no Set method, so ids, quantity and unit price keep defaults without any guard.
        /// </summary>
        protected OrcamentoItem() { }

        public OrcamentoItem(long orcamentoId, long produtoId, long? produtoGradeId, decimal orcamentoQuantidadeItem,
            decimal orcamentoValorUnitarioItem, string orcamentoObservacaoItem, decimal orcamentoDescontoItem)
        {
            SetOit_OrcamentoId(orcamentoId);
            SetOit_ProdutoId(produtoId);
            SetOit_produtoGradeId(produtoGradeId);
            SetOit_OrcamentoQuantidadeItem(orcamentoQuantidadeItem);
            SetOit_OrcamentoValorUnitarioItem(orcamentoValorUnitarioItem);
            SetOit_OrcamentoObservacaoItem(orcamentoObservacaoItem);
            SetOit_OrcamentoDescontoItem(orcamentoDescontoItem);
        }

        public void SetOit_OrcamentoId(long orcamentoId)
        {
            Guard.ParaIdValido(orcamentoId, "ID do orçamento inválido !");
            orc_id = orcamentoId;
        }

        public void SetOit_ProdutoId(long produtoId)
        {
            Guard.ParaIdValido(produtoId, "ID do produto inválido !");
            pro_id = produtoId;
        }

        public void SetOit_produtoGradeId(long? produtoGradeId)
        {
            prg_id = produtoGradeId;
        }

        public void SetOit_OrcamentoQuantidadeItem(decimal orcamentoQuantidadeItem)
        {
            // Quantity is checked by the same value guard as the unit price, so both are bound by
            // whatever Guard.ParaValorValido enforces.
            Guard.ParaValorValido(orcamentoQuantidadeItem, "Quantidade do item inválido !");
            oit_qtde = orcamentoQuantidadeItem;
        }

        public void SetOit_OrcamentoValorUnitarioItem(decimal orcamentoValorUnitarioItem)
        {
            Guard.ParaValorValido(orcamentoValorUnitarioItem, "Valor unitário inválido !");
            oit_valorunitario = orcamentoValorUnitarioItem;
        }

        public void SetOit_OrcamentoObservacaoItem(string orcamentoObservacaoItem)
        {
            // The note has no guard and may be null or empty.
            oit_observacao = orcamentoObservacaoItem;
        }

        public void SetOit_OrcamentoDescontoItem(decimal orcamentoDescontoItem)
        {
            // The discount has no guard, so any decimal is kept. Nothing here compares it with
            // quantity times unit price.
            oit_desconto = orcamentoDescontoItem;
        }
    }
}
