/*
 * Models a product grade: a product id, a required EAN, an optional label code, optional sale
 * value and markup, an active flag, and navigation to the product, modality grades, pre-sale
 * items, stock balances and stock positions. Both public constructors send every value through the
 * Set methods, so the guards on product id and EAN run at creation as well as on later changes.
 * ProdutoImagemTeste is a separate Mongo document keyed by company, product and an optional grade
 * id.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoGrade : EntidadeSincro
    {
        [DataMember]
        public long prg_id { get; set; }
        [DataMember]
        public long pro_id { get; private set; }
        [DataMember]
        public string prg_ean { get; private set; }
        [DataMember]
        public string prg_codigoetiqueta { get; set; }
        [DataMember]
        public decimal? prg_valorvenda { get; private set; }
        [DataMember]
        public decimal? prg_markup { get; set; }
        [DataMember]
        public bool prg_ativa { get; set; }

        public virtual Produto Produto { get; set; }
        /// <summary>
        /// Of the navigation members, only this collection carries DataMember, so a data contract
        /// serializer includes it and leaves out Produto and the other collections.
        /// </summary>
        [DataMember]
        public virtual ICollection<ModalidadeGrade> ModalidadesGrades { get; set; }
        public virtual ICollection<PreVendaItem> PreVendaItem { get; set; }
        public virtual ICollection<EstoqueSaldo> EstoqueSaldo { get; set; }
        public virtual ICollection<ProdutoEstoquePosicao> ProdutosEstoquesPosicao { get; set; }

        /// <summary>
        /// Skips every setter, so an instance built this way has no guarded product id or EAN.
        /// </summary>
        protected ProdutoGrade() { }
               
        public ProdutoGrade(long idProduto, string ean, decimal? valorVenda, bool gradeAtiva = true, decimal? markup = null)
        {
            SetPro_ID(idProduto);
            SetPrg_Ean(ean);
            SetPrg_ValorVenda(valorVenda);
            SetPrg_Markup(markup);
            prg_ativa = gradeAtiva;
        }

        /// <summary>
        /// Differs from the other constructor only in also setting the label code; the other one
        /// leaves prg_codigoetiqueta null.
        /// </summary>
        public ProdutoGrade(long idProduto, string ean,string codigoEtiqueta, decimal? valorVenda, bool gradeAtiva = true, decimal? markup = null)
        {
            SetPro_ID(idProduto);
            SetPrg_Ean(ean);
            SetPrg_CodigoEtiqueta(codigoEtiqueta);
            SetPrg_ValorVenda(valorVenda);
            SetPrg_Markup(markup);
            prg_ativa = gradeAtiva;
        }

        public void SetPrg_Markup(decimal? markup) => prg_markup = markup;
        public void SetPro_ID(long idProduto)
        {
            Guard.ParaIdValido(idProduto, "O ID do produto da grade está inválido!");
            pro_id = idProduto;
        }
        public void SetPrg_Ean(string ean)
        {
            Guard.ParaNullOuEmBranco(ean, "O ean do produto da grade está inválido!");
            prg_ean = ean;
        }
        public void SetPrg_CodigoEtiqueta(string codigoEtiqueta) => prg_codigoetiqueta = codigoEtiqueta;
        public void SetPrg_ValorVenda(decimal? valorVenda) => prg_valorvenda = valorVenda;
    }

    public class ProdutoImagemTeste : MongoEntityBase
    {
        public int emp_id { get; set; }
        public long pro_id { get; set; }
        public Nullable<long> prg_id { get; set; }
        public int sequencia { get; set; }
        public bool principal { get; set; }
        public string conteudoImagem { get; set; }
    }
}
