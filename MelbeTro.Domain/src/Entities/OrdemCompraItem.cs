/*
 * Holds one line of a purchase order: product, optional grade, quantity, unit price, and optional
 * per-unit freight and discount. The constructor stores each input through its setter and then
 * derives ocp_valortotal once from them. The later setters for price, freight and discount do not
 * recompute the total, so SetOcp_valortotal is the only way to change it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrdemCompraItem : EntidadeSincro
    {
        [DataMember]
        public Int64 ocp_id { get; set; }
        [DataMember]
        public Int64 orc_id { get; private set; }
        [DataMember]
        public Int64 pro_id { get; private set; }
        [DataMember]
        public Int64? prg_id { get; private set; }
        [DataMember]
        public Decimal ocp_quantidade { get; private set; }
        [DataMember]
        public Decimal? ocp_valorun { get; private set; }

        /// <summary>
        /// These three properties lack [DataMember], so DataContractSerializer leaves them out,
        /// even though the total is computed here.
        /// </summary>
        public Decimal? ocp_desconto { get; private set; }
        public Decimal? ocp_frete { get; private set; }
        public Decimal? ocp_valortotal { get; private set; }

        public virtual OrdemCompra OrdemCompra { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual ProdutoGrade ProdutoGrade { get; set; }
        public virtual ICollection<OrcamentoOrdemCompraItem> OrcamentosOrdensComprasItens { get; set; }


        #region Construtores

        protected OrdemCompraItem() { }
        public OrdemCompraItem(Int64 idOrdemCompra, Int64 idProduto, Int64? produtoGradeId, Decimal quantidadeItemOrdemCompra, Decimal?valorUn , Decimal? desconto = null, Decimal? frete =null)
        {
            this.SetOrc_id(idOrdemCompra);
            this.SetPro_id(idProduto);
            this.SetOrc_produtoGradeId(produtoGradeId);
            this.SetOcp_quantidade(quantidadeItemOrdemCompra);
            this.SetOcp_valorun(valorUn);
            this.SetOcp_desconto(desconto);
            this.SetOcp_frete(frete);
            // Freight and discount are applied per unit before multiplying by quantity, and a
            // missing one counts as 0. For example, valorun 10, frete 2, desconto 1 and quantidade
            // 3 give (10 + 2 - 1) * 3 = 33. With no unit price the total stays null.
            if (ocp_valorun != null)
                    this.ocp_valortotal = ((ocp_valorun) + (ocp_frete ?? 0) - (ocp_desconto ?? 0)) * (ocp_quantidade);
                                                      
            
        }

        #endregion

        #region Metodo

        /// <summary>
        /// Overwrites the total without checking it against price, freight, discount or quantity.
        /// </summary>
        public void SetOcp_valortotal(Decimal? valorTotal) { this.ocp_valortotal = valorTotal; }
        public void SetOcp_frete(Decimal? frete) { this.ocp_frete = frete; }
        public void SetOcp_desconto(Decimal? desconto) { this.ocp_desconto = desconto; }
        public void SetOcp_valorun(Decimal? valorUn) { this.ocp_valorun = valorUn; }

        public void SetOrc_id(Int64 idOrdemCompra)
        {
            Helpers.Guard.ParaIdValido(idOrdemCompra, "O código da ordem de compra é inválido!");
            this.orc_id = idOrdemCompra;
        }
        public void SetPro_id(Int64 idProduto)
        {
            Helpers.Guard.ParaIdValido(idProduto, "O código do produto é inválido!");
            this.pro_id = idProduto;
        }
        /// <summary>
        /// Null is accepted, so an item can have no product grade id.
        /// </summary>
        public void SetOrc_produtoGradeId(Int64? produtoGradeId)
        {
            this.prg_id = produtoGradeId;
        }
        public void SetOcp_quantidade(Decimal quantidadeItemOrdemCompra)
        {
            Helpers.Guard.ParaValorValido(quantidadeItemOrdemCompra, "A quantidade do item é inválido!");
            this.ocp_quantidade = quantidadeItemOrdemCompra;
        }

        #endregion

    }
}
