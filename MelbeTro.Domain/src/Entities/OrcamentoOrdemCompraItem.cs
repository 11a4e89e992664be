/*
 * Records a quoted total for one purchase-order item within a quotation. ooc_id points at the
 * OrcamentoOrdemCompra and ocp_id at the OrdemCompraItem, matching the two navigation properties.
 * The public constructor routes each value through its setter, so each passes a Helpers.Guard
 * check before it is stored.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrcamentoOrdemCompraItem
    {
        [DataMember]
        public Int64 oci_id { get; set; }
        [DataMember]
        public Int64 ooc_id { get; private set; }
        [DataMember]
        public Int64 ocp_id { get; private set; }
        [DataMember]
        public Decimal oci_valortotal { get; private set; }

        public virtual OrcamentoOrdemCompra OrcamentoOrdemCompra { get; set; }
        public virtual OrdemCompraItem OrdemCompraItem { get; set; }

        #region Construtores

        /// <summary>
        /// Protected, so only derived types or reflection can build an instance this way, and doing
        /// so skips every guard in the setters.
        /// </summary>
        protected OrcamentoOrdemCompraItem() { }
        public OrcamentoOrdemCompraItem(Int64 orcamentoOrdemCompraId, Int64 orcamentoOrdemCompraProdutoId, Decimal orcamentoOrdemCompraValorTotal)
        {
            this.SetOci_OrcamentoOrdemCompraId(orcamentoOrdemCompraId);
            this.SetOci_OrcamentoOrdemCompraProdutoId(orcamentoOrdemCompraProdutoId);
            this.SetOci_OrcamentoOrdemCompraValorTotal(orcamentoOrdemCompraValorTotal);
        }

        #endregion

        #region Métodos

        public void SetOci_OrcamentoOrdemCompraId(Int64 orcamentoOrdemCompraId)
        {
            Helpers.Guard.ParaIdValido(orcamentoOrdemCompraId, "ID para ordem de compra inválido !");
            this.ooc_id = orcamentoOrdemCompraId;
        }

        public void SetOci_OrcamentoOrdemCompraProdutoId(Int64 orcamentoOrdemCompraProdutoId)
        {
            Helpers.Guard.ParaIdValido(orcamentoOrdemCompraProdutoId, "ID para produto em ordem de compra inválido !");
            this.ocp_id = orcamentoOrdemCompraProdutoId;
        }

        /// <summary>
        /// Uses ParaValorValido rather than ParaIdValido, so the total is judged by the value rule.
        /// If the guard throws, the previous total is kept because the assignment is never reached.
        /// </summary>
        public void SetOci_OrcamentoOrdemCompraValorTotal(Decimal orcamentoOrdemCompraValorTotal)
        {
            Helpers.Guard.ParaValorValido(orcamentoOrdemCompraValorTotal, "Valor total da ordem de compra inválido !");
            this.oci_valortotal = orcamentoOrdemCompraValorTotal;
        }
        
        #endregion
    }
}
