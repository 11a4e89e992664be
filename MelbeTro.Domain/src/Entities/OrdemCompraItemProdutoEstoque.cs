/*
 * Links a purchase-order item to an optional stock entry and an optional invoice item. None of its
 * setters runs a guard, so the constructor accepts any ocp_id, including 0, and null for either of
 * the other two ids.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrdemCompraItemProdutoEstoque
    {
        [DataMember]
        public Int64 oce_id { get; set; }
        [DataMember]
        public Int64 ocp_id { get; private set; }
        [DataMember]
        public Int64? pre_id { get; private set; }

        /// <summary>
        /// This property is not marked [DataMember], so DataContractSerializer omits the
        /// invoice-item id while still writing ocp_id and pre_id.
        /// </summary>
        public Int64? nfi_id { get; private set; }

        public virtual OrdemCompraItem OrdemCompraItem { get; set; }
        public virtual ProdutoEstoque ProdutoEstoque { get; set; }
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        #region Construtores
        /// <summary>
        /// Protected, so it is reachable only from derived types or by reflection.
        /// </summary>
        protected OrdemCompraItemProdutoEstoque() { }
        public OrdemCompraItemProdutoEstoque(Int64 idOrdemCompraItem, Int64? produtoEstoqueId = null, Int64? notaFiscalItemId = null)
        {
            this.SetOcp_id(idOrdemCompraItem);
            this.SetPre_id(produtoEstoqueId);
            this.SetNfi_id(notaFiscalItemId);
        }
        #endregion

        #region Metodos

        public void SetOcp_id(Int64 idOrdemCompraItem)
        {
            this.ocp_id = idOrdemCompraItem;
        }
        public void SetNfi_id(Int64? notaFiscalItemId)
        {
            this.nfi_id = notaFiscalItemId;
        }
        public void SetPre_id(Int64? produtoEstoqueId)
        {
            this.pre_id = produtoEstoqueId;
        }

        #endregion

    }
}
