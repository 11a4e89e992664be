/*
 * Models one entry of a price list: a product's sale price, optionally for a product grade, with
 * commission settings and the previous sale price. The constructor calls each setter in turn. This
 * means the list id, product id and both price checks run during construction, and a failing check
 * stops construction before later fields are set. Grade id and commission percentage are stored
 * unchecked. The three navigation properties have no DataMember, so they stay out of the
 * serialized contract.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ListaPrecoItem : EntidadeSincro
    {
        #region Atributos

        [DataMember]
        public long lpi_id { get; set; }

        [DataMember]
        public long ltp_id { get; private set; }

        [DataMember]
        public long pro_id { get; private set; }

        [DataMember]
        public Nullable<long> prg_id { get; private set; }

        [DataMember]
        public decimal lpi_valorvenda { get; private set; }

        [DataMember]
        public Nullable<decimal> lpi_perccomissao { get; private set; }

        [DataMember]
        public bool lpi_naocalculacomissao { get; private set; }

        [DataMember]
        public Nullable<decimal> lpi_valorvendaanterior { get; private set; }

        #endregion

        #region Propriedades Virtuais

        public virtual ListaPreco ListaPreco { get; set; }

        public virtual Produto Produtos { get; set; }

        public virtual ProdutoGrade ProdutosGrade { get; set; }
      
        #endregion

        #region Construtores

        /// <summary>
        /// Protected, so code outside the type hierarchy has to go through the checking
        /// constructor.
        /// </summary>
        protected ListaPrecoItem() { }

        public ListaPrecoItem(long listaPrecoCodigo, long produtoCodigo, Nullable<long> produtoGradeCodigo, decimal valorVenda, Nullable<decimal> percentualComissao, bool naoCalculaComissao, Nullable<decimal> precoVendaAnterior)
        {            
            SetLpt_listaPreco(listaPrecoCodigo);
            SetPro_produtoCodigo(produtoCodigo);
            SetPrg_produtoGradeCodigo(produtoGradeCodigo);
            SetLpi_valorVenda(valorVenda);
            SetLpi_percentualComissao(percentualComissao);
            SetLpi_naoCalculaComissao(naoCalculaComissao);
            SetLpi_valorVendaAnterior(precoVendaAnterior);
        }

        #endregion

        #region Setters
        public void SetLpt_listaPreco(long listaPrecoCodigo)
        {
            Guard.ParaIdValido(listaPrecoCodigo, "O código do lista de preço é inválido!");
            // ltp_id is set only once Guard.ParaIdValido returns. If the guard throws, the field
            // keeps its prior value.
            ltp_id = listaPrecoCodigo;
        }

        public void SetPro_produtoCodigo(long produtoCodigo)
        {
            Guard.ParaIdValido(produtoCodigo, "O código do produto é inválido!");
            pro_id = produtoCodigo;
        }

        public void SetLpi_valorVenda(decimal valorVenda)
        {
            // The guard runs before the assignment, so an amount it rejects leaves lpi_valorvenda
            // unchanged.
            Guard.ParaValorNegativo(valorVenda, "O valor da venda");
            lpi_valorvenda = valorVenda;
        }
   
        public void SetLpi_percentualComissao(Nullable<decimal> percentualComissao)
        {
            // No range check: the percentage may be null, negative or greater than 100.
            lpi_perccomissao = percentualComissao;
        }

        public void SetLpi_naoCalculaComissao(bool naoCalculaComissao)
        {
            lpi_naocalculacomissao = naoCalculaComissao;
        }

        public void SetPrg_produtoGradeCodigo(Nullable<long> produtoGradeCodigo)
        {
            // A null grade id passes straight through with no guard.
            prg_id= produtoGradeCodigo;
        }

        public void SetLpi_valorVendaAnterior(Nullable<decimal> precoVendaAnterior) 
        {
            // Unlike the current price, this value is nullable, and null is handed to the guard as
            // is.
            Guard.ParaValorNegativo(precoVendaAnterior,"O valor da venda anterior");
            lpi_valorvendaanterior = precoVendaAnterior;
        }
        #endregion
    }
}
