/*
 * Plain data classes with no logic describe an incoming entry invoice. NotaFiscalEntrada is the
 * root: it holds supplier, invoice and recipient blocks, a list of items, billing and totals, each
 * as a nested object that may be null. Each ItemNotaEntrada carries its own list of ListaDeItens
 * and a ProdutoMelbeTro, and both of those can point to a Grade. Nothing here validates, fills
 * defaults or checks that values agree, so callers must handle null sub-objects and value-type
 * fields that read 0, false or DateTime.MinValue when never assigned.
 */
using System;
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// A null OperacaoAjuste and an OperacaoAjuste whose odc_id is null both carry no id, so
    /// readers have to check both levels.
    /// </summary>
    public class OperacaoAjuste
    {
        public Int64? odc_id { get; set; }
    }

    /// <summary>
    /// Like OperacaoAjuste, this holds only a nullable id, so both the wrapper and orc_id must be
    /// checked for null.
    /// </summary>
    public class OrdemDeCompra
    {
        public Int64? orc_id { get; set; }
    }

    /// <summary>
    /// pro_id is required and reads 0 when unset, while grade may be null.
    /// </summary>
    public class ProdutoMelbeTro
    {
        public Int64 pro_id { get; set; }
        public Grade grade { get; set; }
    }

    /// <summary>
    /// The same Grade type is used by ProdutoMelbeTro and by ListaDeItens, and its only field,
    /// prg_id, may be null.
    /// </summary>
    public class Grade
    {
        public Int64? prg_id { get; set; }
    }

    /// <summary>
    /// prg_id appears both directly and inside grade. They are separate properties, and nothing
    /// here keeps them equal.
    /// </summary>
    public class ListaDeItens
    {
        public Int64 pro_id { get; set; }
        /// <summary>
        /// This is a non-nullable decimal, while the item's own nfi_qtde is nullable. Nothing ties
        /// the two: an item with nfi_qtde 10 and two entries of 4 and 5 is held as is.
        /// </summary>
        public Decimal nfi_qtde { get; set; }
        public Decimal nfi_custoinformado { get; set; }
        public Int64? prg_id { get; set; }
        /// <summary>
        /// A field of the same name also exists on ItemNotaEntrada, and neither value is derived
        /// from the other.
        /// </summary>
        public Decimal? nig_valoricmsst { get; set; }
        public Grade grade { get; set; }
    }

    /// <summary>
    /// Nota fiscal de entrada (recebimento de mercadoria) como chega da interface: emitente,
    /// dados da nota, itens com a tributação informada, faturamento e totais.
    /// </summary>
    public class NotaFiscalEntrada
    {
        public Int64? ctc_id { get; set; }
        /// <summary>
        /// Both flags read false unless set, so an unset value cannot be told apart from an
        /// explicit false.
        /// </summary>
        public Boolean gerarSaidaCaixa { get; set; }
        public Boolean excluirRegistros { get; set; }
        /// <summary>
        /// This DateTime is non-nullable, so an unset value reads DateTime.MinValue. The nullable
        /// ntf_dhsaient in DadosNotaEntrada can be truly absent.
        /// </summary>
        public DateTime dataautorizacao { get; set; }
        /// <summary>
        /// These four Int32 fields read 0 when unset, whereas ntf_status is nullable. If ntf_status
        /// and ntf_ambiente are both never assigned, ntf_status stays null but ntf_ambiente reads
        /// 0.
        /// </summary>
        public Int32 ntf_ambiente { get; set; }
        public Int32 ntf_identificadordestino { get; set; }
        public Int32 ntf_tipoemissao { get; set; }
        public Int32 ntf_tipooperacao { get; set; }
        public Int32? ntf_status { get; set; }
        public String ntf_modelo { get; set; }
        public String ntf_protocolo { get; set; }
        public String ntf_protocolonfe { get; set; }
        public String ntf_infadicionalfisco { get; set; }
        public String ntf_infcomplementar { get; set; }
        public Vendedor vendedor { get; set; }
        public TipoOperacaoEntrada tipooperacao { get; set; }
        public OperacaoAjuste operacaoAjuste { get; set; }
        public OrdemDeCompra ordemDeCompra { get; set; }
        public NotaFiscalTransportadora transportadora { get; set; }
        public DadosFornecedorEntrada dadosFornecedor { get; set; }
        public DadosNotaEntrada dadosDestinatario { get; set; }
        /// <summary>
        /// The list may be null as well as empty, and each entry holds its own nested listaDeItens.
        /// </summary>
        public List<ItemNotaEntrada> itensNf { get; set; }
        public FaturamentoEntrada faturamento { get; set; }
        public TotaisNotaEntrada totaisNf { get; set; }
    }

    public class TipoOperacaoEntrada
    {
        public Int64? ope_id { get; set; }
    }

    public class DadosFornecedorEntrada
    {
        public String nomeEmpresa { get; set; }
        public String ntf_cnpjcpfemit { get; set; }
        public String ntf_ieemitente { get; set; }
        public String ntf_inscmunicipalemitente { get; set; }
        public String ntf_nomefantasiaemitente { get; set; }
        public String ntf_ufemitente { get; set; }
        public Int32? ntf_codigoibgemunemitente { get; set; }
        public EnderecoFornecedorEntrada endereco { get; set; }
    }

    public class EnderecoFornecedorEntrada
    {
        public String ntf_logradouroemitente { get; set; }
        public String ntf_numeroenderecoemitente { get; set; }
        public String ntf_complementoemitente { get; set; }
        public String ntf_bairroemitente { get; set; }
        public String ntf_municipioemitente { get; set; }
        public String est_sigla { get; set; }
        public String ntf_cepemitente { get; set; }
        public Int32? ntf_bacenpaisemitente { get; set; }
        public String ntf_paisemitente { get; set; }
        public String ntf_telefoneemitente { get; set; }
    }

    public class DadosNotaEntrada
    {
        public String ntf_chavenfe { get; set; }
        /// <summary>
        /// ntf_numero reads 0 when unset. The nullable ser_id and the string ser_serie are kept
        /// separately, and nothing makes them match.
        /// </summary>
        public Int64 ntf_numero { get; set; }
        public Int64? ser_id { get; set; }
        public String ser_serie { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public DateTime ntf_datainclusao { get; set; }
        public DateTime? ntf_dhsaient { get; set; }
        public String ntf_emaildest { get; set; }
        public String ntf_idestrangeirodest { get; set; }
        public String ntf_inscsuframadest { get; set; }
    }

    public class ItemNotaEntrada
    {
        public String cet_codigo { get; set; }
        public Decimal? fcpst { get; set; }
        /// <summary>
        /// These nested lines carry their own product id, quantity and cost. They are separate from
        /// the item-level fields and from produtoMelbeTro.
        /// </summary>
        public List<ListaDeItens> listaDeItens { get; set; }
        public String nco_cstcofins { get; set; }
        public Decimal? nco_perccofins { get; set; }
        public Decimal? nco_valorbccofins { get; set; }
        public Decimal? nco_valorcofins { get; set; }
        public String nfi_cfop { get; set; }
        public String nfi_ean { get; set; }
        public String nfi_extipi { get; set; }
        public String nfi_fci { get; set; }
        public Decimal? nfi_freteforanota { get; set; }
        public Decimal? nfi_icmsstforanota { get; set; }
        public String nfi_informacaoadicional { get; set; }
        public Int32? nfi_itempedidocompra { get; set; }
        public String nfi_ncm { get; set; }
        public String nfi_numeropedidocompra { get; set; }
        public Decimal? nfi_outrasdespesasforanota { get; set; }
        public Decimal? nfi_qtde { get; set; }
        public Decimal? nfi_qtdeembalagem { get; set; }
        public String nfi_undmedembalagem { get; set; }
        public String nfi_unidademedida { get; set; }
        public Decimal? nfi_valordesconto { get; set; }
        public Decimal? nfi_valorfrete { get; set; }
        public Decimal? nfi_valoroutros { get; set; }
        public Decimal? nfi_valorseguro { get; set; }
        public Decimal? nfi_valorunitario { get; set; }
        public Decimal? nfi_vlrunitembalagem { get; set; }
        /// <summary>
        /// nig_cst is a nullable Int32, while nis_csosn is a string, so code that handles both
        /// groups needs different null and empty checks.
        /// </summary>
        public Int32? nig_cst { get; set; }
        public Int32? nig_modalidadebcst { get; set; }
        public Int32? nig_motivodesoneracao { get; set; }
        /// <summary>
        /// This is the only non-nullable field among the nig_ fields, so it reads 0 when unset
        /// instead of null.
        /// </summary>
        public Int32 nig_origemmercadoria { get; set; }
        public Decimal? nig_percicms { get; set; }
        public Decimal? nig_percicmsdiferimento { get; set; }
        public Decimal? nig_percicmsst { get; set; }
        public Decimal? nig_percmvast { get; set; }
        public Decimal? nig_percreducaobc { get; set; }
        public Decimal? nig_percreducaobcst { get; set; }
        public Decimal? nig_valorbc { get; set; }
        public Decimal? nig_valorbcicmsstretido { get; set; }
        public Decimal? nig_valorbcst { get; set; }
        public Decimal? nig_valoricms { get; set; }
        public Decimal? nig_valoricmsdesonerado { get; set; }
        public Decimal? nig_valoricmsdiferimento { get; set; }
        public Decimal? nig_valoricmsst { get; set; }
        public Decimal? nig_valoricmsstretido { get; set; }
        public Decimal? nis_aliquotaicmsstretido { get; set; }
        public String nis_csosn { get; set; }
        public Int32? nis_modalidadebcst { get; set; }
        public Decimal? nis_percicms { get; set; }
        public Decimal? nis_percicmsst { get; set; }
        public Decimal? nis_percmvast { get; set; }
        public Decimal? nis_percreducaobcicms { get; set; }
        public Decimal? nis_percreducaobcst { get; set; }
        public Decimal? nis_valorbcicms { get; set; }
        public Decimal? nis_valorbcst { get; set; }
        public Decimal? nis_valorbcstretido { get; set; }
        public Decimal? nis_valoricms { get; set; }
        public Decimal? nis_valoricmsst { get; set; }
        public Decimal? nis_valoricmsstretido { get; set; }
        public String nps_cstpis { get; set; }
        public Decimal? nps_percpis { get; set; }
        public Decimal? nps_valorbcpis { get; set; }
        public Decimal? nps_valorpis { get; set; }
        /// <summary>
        /// When this is null, no product id or grade is available at the item level, although
        /// nested listaDeItens entries may still carry their own pro_id.
        /// </summary>
        public ProdutoMelbeTro produtoMelbeTro { get; set; }
    }

    public class FaturamentoEntrada
    {
        /// <summary>
        /// The cash amount, the duplicatas and the formaPgto entries are held independently, and
        /// nothing here checks them against totaisNf.
        /// </summary>
        public Decimal? valorTotalAVista { get; set; }
        public List<DuplicataEntrada> duplicatas { get; set; }
        public List<NotaFiscalFaturamento> formaPgto { get; set; }
    }

    public class DuplicataEntrada
    {
        public String prc_numeroduplicata { get; set; }
        /// <summary>
        /// dVenc reads DateTime.MinValue and quitar reads false when unset, while vDup is nullable.
        /// </summary>
        public DateTime dVenc { get; set; }
        public Decimal? vDup { get; set; }
        public Boolean quitar { get; set; }
    }

    public class TotaisNotaEntrada
    {
        /// <summary>
        /// A non-nullable total that reads 0 when unset; it is not computed from the items or
        /// checked against them.
        /// </summary>
        public Decimal vlrTotalNfe { get; set; }
    }
}
