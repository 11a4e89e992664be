/*
 * Represents one line item of a fiscal note: product, stock, tax and benefit references, NCM and
 * CFOP classifications, quantity and unit value, optional freight, insurance, discount and other
 * amounts, IBPT estimates, amounts outside the note, and packaging data. The constructor calls one
 * setter per value in a fixed order, so construction and later edits share the same rules. Only
 * the note id, item number, NCM code and quantity pass through Guard checks. Two text fields go
 * through TextoHelper, and the rest are stored unchanged, nulls included. The collections link the
 * item to import, export, lot, serial, order and referenced-document records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NotaFiscalItem : EntidadeSincro
    {

        /// <summary>
        /// Construtor protected para entidade. Este construtor é necessário para o entity framework. 
        /// </summary>
        protected NotaFiscalItem()
        {
        }

        /// <summary>
        /// Every argument before idBeneficioFiscal is positional and required; the two trailing tax
        /// references default to null. The packaging quantity and unit value are non-nullable here,
        /// so an item built through this constructor always has them, even though the backing
        /// properties are nullable.
        /// </summary>
        public NotaFiscalItem(long numeroNota, long? idProduto, long? produtoGradeId, long? tributacaoIcmsId, long? tributacaoPisCofinsId, long? produtoEstoqueId, string cest, int numeroItem, string ean, NCM ncm,
            string extIpi, CFOP cfop, string unidadeMedida, decimal quantidade, decimal? valorUnitario, decimal? valorFrete, decimal? valorSeguro, decimal? valorDesconto, decimal? valorOutros, bool compoeValor,
            string numeroPedidoCompra, int? itemPedidoCompra, string fci, string informacaoAdicional, decimal? valoribptfederal, decimal? valoribptestadual, decimal? valoribptmunicipal, string chaveIbpt,
            decimal? freteForaNota, decimal? icmsSTForaNota, decimal? outrasDespesasForaNota, decimal qtdeEmbalagem, decimal vlrUnitEmbalagem, string undMedEmbalagem,
            long? idBeneficioFiscal = null, long? idTributacaoIbsCbs = null)
        {
            // Validation follows setter order: the note id is guarded first, then the item number,
            // the NCM and the quantity further down.
            SetNtf_ID(numeroNota);
            SetPro_ID(idProduto);
            SetNfi_produtoGradeId(produtoGradeId);
            SetIcm_Id(tributacaoIcmsId);
            SetPis_Id(tributacaoPisCofinsId);
            SetPre_Id(produtoEstoqueId);
            SetCet_Codigo(cest);
            SetNfi_NumeroItem(numeroItem);
            SetNfi_Ean(ean);
            SetNfi_Ncm(ncm);
            SetNfi_ExtIpi(extIpi);
            SetNfi_Cfop(cfop);
            SetNfi_UnidadeMedida(unidadeMedida);
            SetNfi_Quantidade(quantidade);
            SetNfi_ValorUnitario(valorUnitario);
            SetNfi_ValorFrete(valorFrete);
            SetNfi_ValorSeguro(valorSeguro);
            SetNfi_ValorDesconto(valorDesconto);
            SetNfi_ValorOutros(valorOutros);
            SetNfi_CompoeValor(compoeValor);
            SetNfi_NumeroPedidoCompra(numeroPedidoCompra);
            SetNfi_ItemPedidoCompra(itemPedidoCompra);
            SetNfi_Fci(fci);
            SetNfi_InformacaoAdicional(informacaoAdicional);
            SetNfi_ValorIbptFederal(valoribptfederal);
            SetNfi_ValorIbptEstadual(valoribptestadual);
            SetNfi_ValorIbptMunicipal(valoribptmunicipal);
            SetNfi_CodigoTabelaIbpt(chaveIbpt);
            SetNfi_FreteForaNota(freteForaNota);
            SetNfi_IcmsSTForaNota(icmsSTForaNota);
            SetNfi_OutrasDespesasForaNota(outrasDespesasForaNota);
            SetNfi_QtdeEmbalagem(qtdeEmbalagem);
            SetNfi_VlrUnitEmbalagem(vlrUnitEmbalagem);
            SetNfi_UndMedEmbalagem(undMedEmbalagem);
            SetCbf_Id(idBeneficioFiscal);
            SetTrb_Id(idTributacaoIbsCbs);
        }

        /// <summary>
        /// The constructor does not touch the primary key, so it stays 0 until it is assigned
        /// externally.
        /// </summary>
        [DataMember]
        public long nfi_id { get; set; }

        [DataMember]
        public long ntf_id { get; private set; }
        
        [DataMember]
        public long? pro_id { get; private set; }

        /// <summary>
        /// Campo referente ao grade
        /// </summary>
        [DataMember] 
        public long? prg_id { get; private set; }

        [DataMember]
        public long? icm_id { get; private set; }
        
        [DataMember]
        public long? pis_id { get; private set; }
        
        [DataMember]
        public long? pre_id { get; private set; }
        
        /// <summary>
        /// SetCet_Codigo fills this with the cest string passed to the constructor.
        /// </summary>
        [DataMember]
        public string cet_id { get; private set; }
        
        [DataMember]
        public int nfi_numeroitem { get; private set; }
        
        [DataMember]
        public string nfi_ean { get; private set; }
        
        /// <summary>
        /// NCM and CFOP are value objects from MelbeTro.Domain.ValueObjects and are stored whole,
        /// not as plain code strings.
        /// </summary>
        [DataMember]
        public NCM nfi_ncm { get; private set; }
        
        [DataMember]
        public string nfi_extipi { get; private set; }
        
        [DataMember]
        public CFOP nfi_cfop { get; private set; }
        
        [DataMember]
        public string nfi_unidademedida { get; private set; }
        
        [DataMember]
        public decimal nfi_qtde { get; private set; }
        
        [DataMember]
        public decimal? nfi_valorunitario { get; private set; }
        
        [DataMember]
        public decimal? nfi_valorfrete { get; private set; }
        
        [DataMember]
        public decimal? nfi_valorseguro { get; private set; }
        
        [DataMember]
        public decimal? nfi_valordesconto { get; private set; }
        
        [DataMember]
        public decimal? nfi_valoroutros { get; private set; }
        
        [DataMember]
        public bool nfi_compoevalornota { get; private set; }
        
        [DataMember]
        public string nfi_numeropedidocompra { get; private set; }
        
        [DataMember]
        public int? nfi_itempedidocompra { get; private set; }
        
        [DataMember]
        public string nfi_fci { get; private set; }
        
        [DataMember]
        public string nfi_informacaoadicional { get; private set; }
        
        [DataMember]
        public decimal? nfi_valoribptfederal { get; private set; }
        
        [DataMember]
        public decimal? nfi_valoribptestadual { get; private set; }
        
        [DataMember]
        public decimal? nfi_valoribptmunicipal { get; private set; }
        
        [DataMember]
        public string nfi_chaveibpt { get; private set; }
        
        [DataMember]
        public decimal? nfi_freteforanota { get; private set; }
        
        [DataMember]
        public decimal? nfi_icmsstforanota { get; private set; }
        
        [DataMember]
        public decimal? nfi_outrasdespesasforanota { get; private set; }
        
        /// <summary>
        /// The property is nullable, but its setter takes a non-nullable decimal, so values set
        /// through this class always exist; null can still appear in instances created through the
        /// protected constructor.
        /// </summary>
        [DataMember]
        public decimal? nfi_qtdeembalagem { get; private set; }
        
        [DataMember]
        public decimal? nfi_vlrunitembalagem { get; private set; }
        
        [DataMember]
        public string nfi_undmedembalagem { get; private set; }
        
        [DataMember]
        public long? cbf_id { get; private set; }
        
        [DataMember]
        public long? trb_id { get; private set; }

        /// <summary>
        /// No setter or constructor argument fills this property, so constructed items leave it
        /// null.
        /// </summary>
        [DataMember]
        public string nfi_cclassnfcom { get; private set; }

        /// <summary>
        /// Navigation properties are virtual so Entity Framework can override them on proxies; the
        /// constructor sets none of them, only the matching id fields.
        /// </summary>
        public virtual NotaFiscal NotaFiscal { get; set; }

        public virtual Produto Produto { get; set; }

        public virtual ProdutoGrade ProdutoGrade { get; set; }

        public virtual TributacaoIcms TributacaoIcms { get; set; }

        public virtual TributacaoPisCofins TributacaoPisCofins { get; set; }
        
        public virtual TributacaoIbsCbs TributacaoIbsCbs { get; set; }

        public virtual ProdutoEstoque ProdutoEstoque { get; set; }

        public virtual Cest Cest { get; set; }

        public virtual TabelaCbenef TabelaCbenef { get; set; }

        /// <summary>
        /// The collections start as null; the constructor does not create them.
        /// </summary>
        public virtual ICollection<NfItemImportacao> NfItensImportacoes { get; set; }

        public virtual ICollection<NfItemExportacao> NfItensExportacoes { get; set; }

        public virtual ICollection<OrdemCompraItemProdutoEstoque> OrdensCompraItensProdutoEstoque { get; set; }

        public virtual ICollection<NfItemRetencao> NfItemRetencao { get; set; }
            
        public virtual ICollection<PedidoItem> PedidoItem { get; set; }

        public virtual ICollection<ControleVefItem> ControleVfeItem { get; set; }

        public virtual ICollection<NfItemLote> NfItemLote { get; set; }

        public virtual ICollection<ProdutoLoteMovimento> ProdutoLoteMovimento { get; set; }
            
        public virtual ICollection<ControleConsignacaoItem> ControleConsignacaoItem { get; set; }
            
        public virtual ICollection<ProdutoSerialMovimento> ProdutoSerialMovimento { get; set; }

        public virtual ICollection<NfeCteReferenciadaItem> NfeCteReferenciadaItem { get; set; }
        
        /// <summary>
        /// This is a second collection with the same element type as NfeCteReferenciadaItem, kept
        /// as a separate relationship.
        /// </summary>
        public virtual ICollection<NfeCteReferenciadaItem> NfeCteReferenciadaItemOrigem { get; set; }

        public void SetNtf_ID(long numeroNota)
        {
            // Unlike the optional references set after it, the note id is mandatory and passes
            // Guard.ParaIdValido before it is assigned.
            Guard.ParaIdValido(numeroNota, "O código referente ao ID da nota fiscal inválido!");
            ntf_id = numeroNota;
        }

        public void SetPro_ID(long? idProduto)
        {
            // The product, grade, tax, stock and CEST references are all optional and stored
            // without checks, so null leaves the item unlinked.
            pro_id = idProduto;
        }

        public void SetNfi_produtoGradeId(long? produtoGradeId)
        {
            prg_id = produtoGradeId;
        }

        public void SetIcm_Id(long? tributacaoIcmsId)
        {
            icm_id = tributacaoIcmsId;
        }

        public void SetPis_Id(long? tributacaoPisCofinsId)
        {
            pis_id = tributacaoPisCofinsId;
        }

        public void SetPre_Id(long? produtoEstoqueId)
        {
            pre_id = produtoEstoqueId;
        }

        public void SetCet_Codigo(string cest)
        {
            cet_id = cest;
        }

        public void SetNfi_NumeroItem(int numeroItem)
        {
            // The item number reuses the id guard, so it is held to the same rule as a database id
            // rather than to a separate range check.
            Guard.ParaIdValido(numeroItem, "O numeroItem referente ao ID do produto inválido!");
            nfi_numeroitem = numeroItem;
        }

        public void SetNfi_Ean(string ean)
        {
            nfi_ean = ean;
        }

        public void SetNfi_Ncm(NCM ncm)
        {
            // This reads ncm.CodigoNcm before storing, so a null NCM throws NullReferenceException
            // before the guard runs; the guard then covers a null or blank code.
            Guard.ParaNullOuEmBranco(ncm.CodigoNcm, "O NCM deve ser informado!");
            nfi_ncm = ncm;
        }

        public void SetNfi_ExtIpi(string extIpi)
        {
            nfi_extipi = extIpi;
        }

        public void SetNfi_Cfop(CFOP cfop)
        {
            // CFOP is stored without any check, unlike NCM.
            nfi_cfop = cfop;
        }

        public void SetNfi_UnidadeMedida(string unidadeMedida)
        {
            nfi_unidademedida = unidadeMedida;
        }

        public void SetNfi_Quantidade(decimal quantidade)
        {
            // Quantity goes through Guard.ParaValorValido, a different guard from the
            // ParaValorValidoMaiorZero used for payment amounts.
            Guard.ParaValorValido(quantidade, "O valor da quantidade está inválido!");
            nfi_qtde = quantidade;
        }

        public void SetNfi_ValorUnitario(decimal? valorUnitário)
        {
            // The unit value and the freight, insurance, discount and other amounts below are
            // stored as given, including null and negative values.
            nfi_valorunitario = valorUnitário;
        }

        public void SetNfi_ValorFrete(decimal? valorFrete)
        {
            nfi_valorfrete = valorFrete;
        }

        public void SetNfi_ValorSeguro(decimal? valorSeguro)
        {
            nfi_valorseguro = valorSeguro;
        }

        public void SetNfi_ValorDesconto(decimal? valorDesconto)
        {
            nfi_valordesconto = valorDesconto;
        }

        public void SetNfi_ValorOutros(decimal? valorOutros)
        {
            nfi_valoroutros = valorOutros;
        }

        public void SetNfi_CompoeValor(bool compoeValor)
        {
            nfi_compoevalornota = compoeValor;
        }

        public void SetNfi_NumeroPedidoCompra(string numeroPedidoCompra)
        {
            // The purchase order number goes through TextoHelper.RemoveEspacoInicioFinal before
            // storage, so the stored value can differ from the argument.
            nfi_numeropedidocompra = TextoHelper.RemoveEspacoInicioFinal(numeroPedidoCompra);
        }

        public void SetNfi_ItemPedidoCompra(int? itemPedidoCompra)
        {
            // The order item number is independent of the order number; neither setter checks that
            // the other is present.
            nfi_itempedidocompra = itemPedidoCompra;
        }

        public void SetNfi_Fci(string fci)
        {
            nfi_fci = fci;
        }

        public void SetNfi_InformacaoAdicional(string informacaoAdicional)
        {
            // Additional information gets the same TextoHelper treatment as the purchase order
            // number.
            nfi_informacaoadicional = TextoHelper.RemoveEspacoInicioFinal(informacaoAdicional);
        }

        public void SetNfi_ValorIbptFederal(decimal? valorIbptFederal)
        {
            // The three IBPT values and the table key are kept as given; nothing here combines
            // them into a total.
            nfi_valoribptfederal = valorIbptFederal;
        }

        public void SetNfi_ValorIbptEstadual(decimal? valorIbptEstadual)
        {
            nfi_valoribptestadual = valorIbptEstadual;
        }

        public void SetNfi_ValorIbptMunicipal(decimal? valorIbptMunicipal)
        {
            nfi_valoribptmunicipal = valorIbptMunicipal;
        }

        public void SetNfi_CodigoTabelaIbpt(string chaveIbpt)
        {
            nfi_chaveibpt = chaveIbpt;
        }

        public void SetNfi_FreteForaNota(decimal? freteForaNota)
        {
            // The amounts outside the note (freight, ICMS ST, other expenses) are separate from
            // nfi_valorfrete and nfi_valoroutros and are stored without validation.
            nfi_freteforanota = freteForaNota;
        }
        
        public void SetNfi_IcmsSTForaNota(decimal? icmsStForaNota)
        {
            nfi_icmsstforanota = icmsStForaNota;
        }
        
        public void SetNfi_OutrasDespesasForaNota(decimal? outrasDespesasForaNota)
        {
            nfi_outrasdespesasforanota = outrasDespesasForaNota;
        }
        
        public void SetNfi_QtdeEmbalagem(decimal qtdEmbalagem)
        {
            // The implicit conversion from decimal to decimal? always yields a value here.
            nfi_qtdeembalagem = qtdEmbalagem;
        }
        
        public void SetNfi_VlrUnitEmbalagem(decimal vlrUnitEmbalagem)
        {
            nfi_vlrunitembalagem = vlrUnitEmbalagem;
        }
        
        public void SetNfi_UndMedEmbalagem(string undMedEmbalagem)
        {
            // The packaging unit text is stored untrimmed, unlike the order number and the
            // additional information.
            nfi_undmedembalagem = undMedEmbalagem;
        }
        
        public void SetCbf_Id(long? idBeneficioFiscal)
        {
            cbf_id = idBeneficioFiscal;
        }
        
        public void SetTrb_Id(long? idTributacaoIbsCbs)
        {
            // The benefit and IBS/CBS tax references get null from the constructor's optional
            // parameters when they are omitted.
            trb_id = idTributacaoIbsCbs;
        }
    }
}
