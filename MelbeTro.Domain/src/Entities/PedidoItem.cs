/*
 * Holds one line of an order as a data-contract entity: the product and optional grade, quantity
 * and prices, costs, purchase-order references, ICMS, ICMS-ST and IPI tax figures, NCM, freight,
 * insurance and other expenses. Most values go through their own Set method, and the public
 * constructor is one ordered pass over those setters. Only the order id, product id, quantity and
 * unit price pass through Guard checks; the other setters store what they are given. Navigation
 * properties link the line to its order, product, grade, invoice items and serial movements.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized, so the navigation
    /// properties and collections below stay out of the contract.
    /// </summary>
    [DataContract]
    public class PedidoItem : EntidadeSincro
    {
        /// <summary>
        /// Unlike the other data members, the id has a public setter and can be assigned after
        /// construction without a Set method.
        /// </summary>
        [DataMember]
        public long pdi_id { get; set; }
        [DataMember]
        public long ped_id { get; private set; }
        [DataMember]
        public long pro_id { get; private set; }
        [DataMember]
        public long? prg_id { get; private set; }
        [DataMember]
        public decimal pdi_quantidade { get; private set; }
        [DataMember]
        public decimal pdi_valorunitario { get; private set; }
        [DataMember]
        public decimal pdi_valoracrescimo { get; private set; }
        [DataMember]
        public decimal pdi_valordesconto { get; private set; }
        [DataMember]
        public decimal pdi_valortotal { get; private set; }
        [DataMember]
        public decimal pdi_custoatual { get; private set; }
        [DataMember]
        public decimal pdi_customedio { get; private set; }
        [DataMember]
        public string pdi_nroordemcompra { get; private set; }
        [DataMember]
        public int? pdi_nroitemordemcompra { get; private set; }
        /// <summary>
        /// The tax fields are nullable, but the public constructor and the tax setters take plain
        /// decimals. After that constructor all nine hold a value, and null can only come through
        /// the protected constructor or serialization.
        /// </summary>
        [DataMember]
        public decimal? pdi_basecalculoicms { get; private set; }
        [DataMember]
        public decimal? pdi_percentualicms { get; private set; }
        [DataMember]
        public decimal? pdi_valoricms { get; private set; }
        [DataMember]
        public decimal? pdi_basecalculoicmsst { get; private set; }
        [DataMember]
        public decimal? pdi_percentualicmsst { get; private set; }
        [DataMember]
        public decimal? pdi_valoricmsst { get; private set; }
        [DataMember]
        public decimal? pdi_basecalculoipi { get; private set; }
        [DataMember]
        public decimal? pdi_percentualipi { get; private set; }
        [DataMember]
        public decimal? pdi_valoripi { get; private set; }
        [DataMember]
        public NCM pdi_ncm { get; private set; }
        [DataMember]
        public decimal pdi_valorfrete { get; private set; }
        [DataMember]
        public decimal pdi_valorseguro { get; private set; }
        [DataMember]
        public decimal pdi_valoroutrasdespesas { get; private set; }
        [DataMember]
        public string pdi_observacao { get; private set; }
        [DataMember]
        public int pdi_numeroitem { get; private set; }
        [DataMember]
        public decimal? pdi_qtdedevolvido { get; private set; }
        [DataMember]
        public decimal? pdi_qtdeentregue { get; private set; }
        /// <summary>
        /// No constructor sets these; only the key ids ped_id, pro_id and prg_id are filled in.
        /// </summary>
        public virtual Pedido Pedido { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual ProdutoGrade ProdutoGrade { get; set; }

        public virtual ICollection<NotaFiscalItem> NotaFiscalItem { get; set; }
        public virtual ICollection<ProdutoSerialMovimento> ProdutoSerialMovimento { get; set; }

        /// <summary>
        /// Leaves every field at its default and runs none of the Guard checks.
        /// </summary>
        protected PedidoItem() { }

        /// <summary>
        /// Setters run in field order, so the guarded order id, product id, quantity and unit price
        /// are handled before any other field. If a Guard call throws, construction stops and no
        /// later field is set. qtdeEntregue defaults to null when the caller omits it.
        /// </summary>
        public PedidoItem(long idPedido, long idProduto, long? produtoGradeId, decimal quantidadeItem, decimal valorUnitarioItem, decimal valorAcrescimoItem, decimal valorDescontoItem,
            decimal valorTotalItem, decimal custoAtualItem, decimal custoMedioItem, string numeroOrdemCompra, int numeroItemOrdemCompra, decimal baseCalculoIcms, decimal percentualIcms,
            decimal valorIcms, decimal baseCalculoIcmsSt, decimal percentualIcmsSt, decimal valorIcmsSt, decimal baseCalculoIpi, decimal percentualIpi, decimal valorIpi, NCM ncmItem,
            string ncmExtItem, decimal valorFrete, decimal valorSeguro, decimal valorOutrasDespesas, string observacaoItem, decimal? qtdeEntregue = null)
        {
            SetPed_id(idPedido);
            SetPro_id(idProduto);
            SetPdi_produtoGradeId(produtoGradeId);
            SetPdi_quantidade(quantidadeItem);
            SetPdi_valorUnitario(valorUnitarioItem);
            SetPdi_valorAcrescimo(valorAcrescimoItem);
            SetPdi_valorDesconto(valorDescontoItem);
            // The total is assigned directly and is not derived here. For quantity 2, unit price
            // 10.00 and discount 1.00, whatever valorTotalItem is passed, for example 19.00, is
            // stored unchanged.
            pdi_valortotal = valorTotalItem;
            SetPdi_custoAtual(custoAtualItem);
            SetPdi_custoMedio(custoMedioItem);
            SetPdi_nroOrdemCompra(numeroOrdemCompra);
            // The int argument goes into a nullable field, so items built with this constructor
            // always have an order-item number, even 0.
            SetPdi_nroItemOrdemCompra(numeroItemOrdemCompra);
            SetPdi_baseCalculoIcms(baseCalculoIcms);
            SetPdi_percentualIcms(percentualIcms);
            SetPdi_valorIcms(valorIcms);
            SetPdi_baseCalculoIcmsSt(baseCalculoIcmsSt);
            SetPdi_percentualIcmsSt(percentualIcmsSt);
            SetPdi_valorIcmsSt(valorIcmsSt);
            SetPdi_baseCalculoIpi(baseCalculoIpi);
            SetPdi_percentualIpi(percentualIpi);
            SetPdi_valorIpi(valorIpi);
            SetPdi_ncm(ncmItem);
            SetPdi_valorFrete(valorFrete);
            SetPdi_valorSeguro(valorSeguro);
            SetPdi_valorOutrasDespesas(valorOutrasDespesas);
            SetPdi_observacao(observacaoItem);
            SetPdi_qtdeEntregue(qtdeEntregue);
        }

        /// <summary>
        /// Guard runs before the assignment, so if it rejects the id by throwing, ped_id keeps its
        /// previous value.
        /// </summary>
        public void SetPed_id(long idPedido)
        {
            Guard.ParaIdValido(idPedido, "O código do pedido é inválido!");
            ped_id = idPedido;
        }

        /// <summary>
        /// Same guard-then-assign order as SetPed_id, applied to the product id.
        /// </summary>
        public void SetPro_id(long idProduto)
        {
            Guard.ParaIdValido(idProduto, "O código do produto é inválido!");
            pro_id = idProduto;
        }

        /// <summary>
        /// Accepts null, which leaves the item without a product grade; a non-null id is not
        /// checked.
        /// </summary>
        public void SetPdi_produtoGradeId(long? produtoGradeId)
        {
            prg_id = produtoGradeId;
        }

        /// <summary>
        /// Quantity and unit price are the only amounts checked with ParaValorValido. Acréscimo,
        /// desconto, costs, freight, insurance and other expenses accept any decimal, including
        /// negatives.
        /// </summary>
        public void SetPdi_quantidade(decimal quantidadeItem)
        {
            Guard.ParaValorValido(quantidadeItem, "A quantidade do item é inválida!");
            pdi_quantidade = quantidadeItem;
        }

        public void SetPdi_valorUnitario(decimal valorUnitarioItem)
        {
            Guard.ParaValorValido(valorUnitarioItem, "O valor unitário do item é inválido!");
            pdi_valorunitario = valorUnitarioItem;
        }

        public void SetPdi_valorAcrescimo(decimal valorAcrescimoItem)
        {
            pdi_valoracrescimo = valorAcrescimoItem;
        }

        public void SetPdi_valorDesconto(decimal valorDescontoItem)
        {
            pdi_valordesconto = valorDescontoItem;
        }

        public void SetPdi_custoAtual(decimal custoAtualItem)
        {
            pdi_custoatual = custoAtualItem;
        }

        public void SetPdi_custoMedio(decimal custoMedioItem)
        {
            pdi_customedio = custoMedioItem;
        }

        public void SetPdi_nroOrdemCompra(string numeroOrdemCompra)
        {
            pdi_nroordemcompra = numeroOrdemCompra;
        }

        public void SetPdi_nroItemOrdemCompra(int numeroItemOrdemCompra)
        {
            pdi_nroitemordemcompra = numeroItemOrdemCompra;
        }

        /// <summary>
        /// Each tax setter stores its figure without relating base, rate and value. Base 100.00 at
        /// 18 with a value of 20.00 is kept as given.
        /// </summary>
        public void SetPdi_baseCalculoIcms(decimal baseCalculoIcms)
        {
            pdi_basecalculoicms = baseCalculoIcms;
        }

        public void SetPdi_percentualIcms(decimal percentualIcms)
        {
            pdi_percentualicms = percentualIcms;
        }

        public void SetPdi_valorIcms(decimal valorIcms)
        {
            pdi_valoricms = valorIcms;
        }

        public void SetPdi_baseCalculoIcmsSt(decimal baseCalculoIcmsSt)
        {
            pdi_basecalculoicmsst = baseCalculoIcmsSt;
        }

        public void SetPdi_percentualIcmsSt(decimal percentualIcmsSt)
        {
            pdi_percentualicmsst = percentualIcmsSt;
        }
        public void SetPdi_valorIcmsSt(decimal valorIcmsSt)
        {
            pdi_valoricmsst = valorIcmsSt;
        }

        public void SetPdi_baseCalculoIpi(decimal baseCalculoIpi)
        {
            pdi_basecalculoipi = baseCalculoIpi;
        }

        public void SetPdi_percentualIpi(decimal percentualIpi)
        {
            pdi_percentualipi = percentualIpi;
        }

        public void SetPdi_valorIpi(decimal valorIpi)
        {
            pdi_valoripi = valorIpi;
        }

        /// <summary>
        /// The NCM value object is stored as passed, with no check.
        /// </summary>
        public void SetPdi_ncm(NCM ncmItem)
        {

            pdi_ncm = ncmItem;
        }

        public void SetPdi_valorFrete(decimal valorFrete)
        {
            pdi_valorfrete = valorFrete;
        }

        public void SetPdi_valorSeguro(decimal valorSeguro)
        {
            pdi_valorseguro = valorSeguro;
        }

        public void SetPdi_valorOutrasDespesas(decimal valorOutrasDespesas)
        {
            pdi_valoroutrasdespesas = valorOutrasDespesas;
        }

        public void SetPdi_observacao(string observacaoItem)
        {
            pdi_observacao = observacaoItem;
        }

        /// <summary>
        /// Nullable, so passing null clears the delivered quantity.
        /// </summary>
        public void SetPdi_qtdeEntregue(decimal? qtdeEntregue)
        {
            pdi_qtdeentregue = qtdeEntregue;
        }
    }
}
