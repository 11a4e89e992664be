/*
 * Shapes returned by a fiscal-note search: the note header with emitter, recipient, carrier and
 * totals, plus its items and payment forms. Each NotaFiscalFormaPgtoDTO points back to the header
 * through ntf_id and carries its own installments, and each NotaFiscalItemDTO joins item and
 * product data with a list of attributes. None of these classes has a constructor, so every list
 * is null until filled. Nullable numbers keep an absent value apart from zero, while non-nullable
 * ones fall back to 0 or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// Header of one note; ntf_id is nullable while loc_id is not, so a header can carry a location
    /// without a note id.
    /// </summary>
    public class BuscarNotaFiscalDTO
    {
        public long? ntf_id { get; set; }
        public long loc_id { get; set; }
        /// <summary>
        /// All person fields are nullable or strings, so a note with no linked person carries nulls
        /// here rather than zeros.
        /// </summary>
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public int? pes_fisicajuridica { get; set; }
        public int? cli_regimetributariofiscal { get; set; }
        public int? for_regimetributariofiscal { get; set; }
        public int cid_id { get; set; }
        public long? ven_id { get; set; }
        public long? ope_id { get; set; }
        public string ope_descricao { get; set; }
        /// <summary>
        /// Nullable bool: null means no value was given, which is distinct from false.
        /// </summary>
        public bool? ope_calculaicmsst { get; set; }
        public int tip_id { get; set; }
        public long? ser_id { get; set; }
        public string ser_serie { get; set; }
        public int? ser_numero { get; set; }
        public int? ser_emitentedocumento { get; set; }
        public int ntf_ambiente { get; set; }
        public int ntf_status { get; set; }
        /// <summary>
        /// These three dates are non-nullable and read DateTime.MinValue when unset;
        /// dataautorizacao further down is nullable instead.
        /// </summary>
        public DateTime ntf_dataemissao { get; set; }
        public DateTime ntf_datainclusao { get; set; }
        public DateTime ntf_dhsaient { get; set; }
        public int ntf_tipooperacao { get; set; }
        public long ntf_numero { get; set; }
        public string ntf_chavenfe { get; set; }
        public int ntf_identificadordestino { get; set; }
        public int ntf_tipoemissao { get; set; }
        public string ntf_cnpjcpfdest { get; set; }
        public string ntf_cnpjcpfemit { get; set; }
        public string ntf_idestrangeirodest { get; set; }
        public string ntf_nomedest { get; set; }
        public string ntf_logradourodest { get; set; }
        public string ntf_numeroenderecodest { get; set; }
        public string ntf_complementodest { get; set; }
        public string ntf_bairrodest { get; set; }
        public int ntf_codigoibgemundest { get; set; }
        public string ntf_municipiodest { get; set; }
        public string ntf_ufdest { get; set; }
        public string ntf_cepdest { get; set; }
        /// <summary>
        /// The country code is nullable but ntf_codigoibgemundest is not, so a missing city code
        /// reads as 0.
        /// </summary>
        public int? ntf_bacenpaisdest { get; set; }
        public string ntf_paisdest { get; set; }
        public string ntf_telefonedest { get; set; }
        public string ntf_iedest { get; set; }
        public string ntf_inscsuframadest { get; set; }
        public string ntf_inscmunicipaldest { get; set; }
        public string ntf_emaildest { get; set; }
        public int ntf_modalidadefrete { get; set; }
        public string ntf_modelo { get; set; }
        public string ntf_infadicionalfisco { get; set; }
        public string ntf_infcomplementar { get; set; }
        public string ntf_nomefantasiaemitente { get; set; }
        public string ntf_protocolonfe { get; set; }
        public int? ntf_finalidade { get; set; }
        /// <summary>
        /// Only total_vbasecalculoicms, total_vicms, total_vproduto and total_vnf are required; the
        /// other totals may be null, so code that sums them must treat null as 0, e.g. total_vfrete
        /// ?? 0.
        /// </summary>
        public decimal total_vbasecalculoicms { get; set; }
        public decimal total_vicms { get; set; }
        public decimal? total_vicmsdesonerado { get; set; }
        public decimal? total_vbasecalculost { get; set; }
        public decimal? total_vst { get; set; }
        public decimal total_vproduto { get; set; }
        public decimal? total_vfrete { get; set; }
        public decimal? total_vseguro { get; set; }
        public decimal? total_vdesconto { get; set; }
        public decimal? total_vii { get; set; }
        public decimal? total_vipi { get; set; }
        public decimal? total_vbasecalculoipi { get; set; }
        public decimal? total_vpis { get; set; }
        public decimal? total_vbasecalculopis { get; set; }
        public decimal? total_vcofins { get; set; }
        public decimal? total_vbasecalculocofins { get; set; }
        public decimal? total_voutros { get; set; }
        public decimal total_vnf { get; set; }
        public decimal vtotaltributos { get; set; }
        /// <summary>
        /// The emitter block mirrors the recipient block, with a nullable country code and a
        /// non-nullable IBGE city code.
        /// </summary>
        public string ntf_ieemitente { get; set; }
        public string ntf_ufemitente { get; set; }
        public string ntf_logradouroemitente { get; set; }
        public string ntf_numeroenderecoemitente { get; set; }
        public string ntf_complementoemitente { get; set; }
        public string ntf_bairroemitente { get; set; }
        public string ntf_municipioemitente { get; set; }
        public int ntf_codigoibgemunemitente { get; set; }
        public int? ntf_bacenpaisemitente { get; set; }
        /// <summary>
        /// Invoice summary: a number plus optional discount, original and net values; valor_total,
        /// total_vnf and ntf_valortotal are separate properties, and nothing here keeps them equal.
        /// </summary>
        public string numerofatura { get; set; }
        public decimal? valordescontofatura { get; set; }
        public decimal? valorOrigfatura { get; set; }
        public decimal? valorLiquidofatura { get; set; }
        public decimal? valor_total { get; set; }
        public string ntf_cepemitente { get; set; }
        public string ntf_paisemitente { get; set; }
        public string ntf_telefoneemitente { get; set; }
        public string ntf_inscmunicipalemitente { get; set; }
        /// <summary>
        /// Carrier fields use the nft_ prefix, not ntf_, so name-based mapping must match them
        /// exactly as written.
        /// </summary>
        public string nft_enderecotransportador { get; set; }
        public string nft_municipiotransportador { get; set; }
        public string nft_uftransportador { get; set; }
        public string nft_transportador { get; set; }
        public string nft_cpfcnpjtransportador { get; set; }
        public string nft_ietransportador { get; set; }
        public int ntf_indpagamento { get; set; }
        public string statusnota { get; set; }
        public string xml { get; set; }
        public bool nfe { get; set; }
        public decimal ntf_valortotal { get; set; }
        public DateTime? dataautorizacao { get; set; }
        public bool ntf_docfiscal { get; set; }
        public List<NotaFiscalItemDTO> ItensNf { get; set; }
        public List<NotaFiscalFormaPgtoDTO> FormaPgto { get; set; }
    }

    /// <summary>
    /// One payment form on a note; ntf_id links it to the header, fpg_id is required and cpg_id is
    /// optional.
    /// </summary>
    public class NotaFiscalFormaPgtoDTO
    {
        public long nfp_id { get; set; }
        public long ntf_id { get; set; }
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }
        /// <summary>
        /// Gross, net and optional change amounts are stored separately, and no relation between
        /// them is enforced here.
        /// </summary>
        public decimal nfp_valor { get; set; }
        public decimal nfp_valorliquido { get; set; }
        public decimal? nfp_valortroco { get; set; }
        public string fpg_descricao { get; set; }
        public string imp_autorizacao { get; set; }
        public string imp_idintegracao { get; set; }
        public string cpg_descricao { get; set; }
        public int fpg_tipopagamento { get; set; }

        public List<ParcelaNotaDTO> parcelas { get; set; }
    }

    /// <summary>
    /// Installment row with two parallel field sets, prc_numeroparcela/prc_valor/prc_datavencimento
    /// and pcl_numeroparcela/valorParcela/dataPagamento; both dates are non-nullable, so an unset
    /// dataPagamento reads DateTime.MinValue rather than null.
    /// </summary>
    public class ParcelaNotaDTO
    {
        public int prc_numeroparcela { get; set; }
        public decimal prc_valor { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public int pcl_numeroparcela { get; set; }
        public DateTime dataPagamento { get; set; }
        public decimal valorParcela { get; set; }
    }

    /// <summary>
    /// One product attribute; mgp_imprimenaetiqueta is nullable, so null and false differ.
    /// </summary>
    public class AtributosProdutoDTO
    {
        public long mgp_id { get; set; }
        public string mgp_descricao { get; set; }
        public bool? mgp_imprimenaetiqueta { get; set; }
    }
    /// <summary>
    /// One note line merged with its product record: nfi_ fields describe the line and pro_ fields
    /// the product, and each side keeps its own EAN, NCM and FCI.
    /// </summary>
    public class NotaFiscalItemDTO
    {
        public long NotaFiscalId { get; set; }
        public long pro_id { get; set; }
        public string pro_codigo { get; set; }
        public long? prg_id { get; set; }
        public long? icm_id { get; set; }
        public long? pis_id { get; set; }
        public long? pre_id { get; set; }
        /// <summary>
        /// cet_id and ump_id are strings, although most other *_id fields are longs.
        /// </summary>
        public string cet_id { get; set; }
        public int nfi_numeroitem { get; set; }
        public string nfi_ean { get; set; }
        public string nfi_ncm { get; set; }
        public string nfi_extipi { get; set; }
        public string nfi_cfop { get; set; }
        public string nfi_unidademedida { get; set; }
        public decimal nfi_qtde { get; set; }
        /// <summary>
        /// No line value is computed here: total is a separate stored property, so 2 × 10.50 =
        /// 21.00 from nfi_qtde and nfi_valorunitario must be set by whoever fills it.
        /// </summary>
        public decimal nfi_valorunitario { get; set; }
        public decimal? nfi_valorfrete { get; set; }
        public decimal? nfi_valorseguro { get; set; }
        /// <summary>
        /// Per-item freight, insurance, discount and other charges are nullable; treat null as 0
        /// when adding them.
        /// </summary>
        public decimal? nfi_valordesconto { get; set; }
        public decimal? nfi_valoroutros { get; set; }
        public bool nfi_compoevalornota { get; set; }
        public string nfi_numeropedidocompra { get; set; }
        public int? nfi_itempedidocompra { get; set; }
        public string nfi_fci { get; set; }
        public string nfi_informacaoadicional { get; set; }
        public int Id { get; set; }
        public int nfi_numeroitemreferenciada { get; set; }
        public long sgp_id { get; set; }
        public string pro_ean { get; set; }
        public string pro_referencia { get; set; }
        public string pro_descricao { get; set; }
        public string pro_modelo { get; set; }
        public long mar_id { get; set; }
        public string pro_ncm { get; set; }
        public string ump_id { get; set; }
        public long csv_id { get; set; }
        public long ncm_id { get; set; }
        public long cei_id { get; set; }
        public long cen_id { get; set; }
        public long orm_id { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public bool pro_usabalanca { get; set; }
        public bool pro_ativo { get; set; }
        public bool pro_produto { get; set; }
        public bool pro_servico { get; set; }
        public bool pro_materiaprima { get; set; }
        public bool pro_kitcomposicao { get; set; }
        public string pro_observacao { get; set; }
        public string pro_fci { get; set; }
        public long gru_id { get; set; }
        public bool pro_eaninvalido { get; set; }
        public bool pro_escalarnaorelevante { get; set; }
        public string pro_cnpjfabricante { get; set; }

        public decimal total { get; set; }

        public long cst_id { get; set; }
        public long nig_cst { get; set; }

        public List<AtributosProdutoDTO> atributos { get; set; }
    }
}
