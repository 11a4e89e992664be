/*
 * Records that a quotation (ooc_id, the OrcamentoOrdemCompra) was approved for a purchase order
 * (orc_id), together with the approval date. The constructor sets the quotation id, then the order
 * id, then the date, each through its setter. Both ids pass a Helpers.Guard.ParaIdValido check
 * before they are stored.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrdemOrcamentoCompraAprovado
    {
         [DataMember]
        public Int64 oca_id { get; set; }
         [DataMember]
        public Int64 ooc_id { get; private set; }
         [DataMember]
        public Int64 orc_id { get; private set; }
        [DataMember]
        public DateTime oca_dataaprovado { get; private set; }

        public virtual OrcamentoOrdemCompra OrcamentoOrdemCompra { get; set; }
        public virtual OrdemCompra OrdemCompra { get; set; }

        #region Construtores

        /// <summary>
        /// Protected. Building an instance through it skips both id guards and leaves
        /// oca_dataaprovado at DateTime.MinValue.
        /// </summary>
        protected OrdemOrcamentoCompraAprovado() { }
        public OrdemOrcamentoCompraAprovado(Int64 orcamentoOrdemCompraId, Int64 ordemCompraId, DateTime dataAprovacaoOrdemCompra)
        {
            this.SetOca_OrcamentoOrdemCompraId(orcamentoOrdemCompraId);
            this.SetOca_OrdemCompraId(ordemCompraId);
            this.SetOca_DataAprovacaoOrdemCompra(dataAprovacaoOrdemCompra);
        }

        #endregion

        #region Métodos

        public void SetOca_OrcamentoOrdemCompraId(Int64 orcamentoOrdemCompraId)
        {
            Helpers.Guard.ParaIdValido(orcamentoOrdemCompraId, "ID orcamento ordem de compra inválido !");
            this.ooc_id = orcamentoOrdemCompraId;
        }
        public void SetOca_OrdemCompraId(Int64 ordemCompraId)
        {
            Helpers.Guard.ParaIdValido(ordemCompraId, "ID da ordem de compra inválido !");
            this.orc_id = ordemCompraId;
        }
        /// <summary>
        /// The date is stored as given, and no check ties it to the order's own dates.
        /// </summary>
        public void SetOca_DataAprovacaoOrdemCompra(DateTime dataAprovacaoOrdemCompra)
        {
            this.oca_dataaprovado = dataAprovacaoOrdemCompra;
        }
        #endregion

    }
}
