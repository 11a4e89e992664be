/*
 * Flat record for one nfi_ line that holds item data, quantities and one set of tax columns per
 * prefix (nig_, nis_, npi_, nfs_, nps_, nco_) in a single object. Its only behaviour is the
 * constructor, which starts ListaProdutosEmpresa as an empty list. Nothing here computes totals or
 * quantities, so total, qtdeRestante and the tax values hold whatever the code that fills the
 * object puts in them.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalItemDTO
    {
        /// <summary>
        /// nfi_id and ntf_id are nullable and may be null, while pro_id and pro_codigo always hold
        /// a number, which is 0 when unset.
        /// </summary>
        public long? nfi_id { get; set; }
        public long? ntf_id { get; set; }
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_descricao { get; set; }
        public long? icm_id { get; set; }
        public long? pis_id { get; set; }
        public long? pre_id { get; set; }
        public string cet_codigo { get; set; }
        public int nfi_numeroitem { get; set; }
        public string nfi_ean { get; set; }
        public string nfi_ncm { get; set; }
        public string nfi_extipi { get; set; }
        public string nfi_cfop { get; set; }
        public string nfi_unidademedida { get; set; }
        /// <summary>
        /// nfi_qtde, qtdeDevolvida and qtdeRestante are separate stored values. The type does not
        /// keep qtdeRestante equal to nfi_qtde minus qtdeDevolvida, so for 10, 3 and 7 each value
        /// is set by its own assignment.
        /// </summary>
        public decimal nfi_qtde { get; set; }
        public decimal qtdeDevolvida { get; set; }
        public decimal qtdeRestante { get; set; }
        public decimal nfi_valorunitario { get; set; }
        public decimal? nfi_valorfrete { get; set; }
        public decimal? nfi_valorseguro { get; set; }
        public decimal? nfi_valordesconto { get; set; }
        public decimal? nfi_valoroutros { get; set; }
        /// <summary>
        /// nfi_compoevalornota is a plain bool and reads false when not assigned.
        /// </summary>
        public bool nfi_compoevalornota { get; set; }
        public string nfi_numeropedidocompra { get; set; }
        public int? nfi_itempedidocompra { get; set; }
        public string nfi_fci { get; set; }
        public string nfi_informacaoadicional { get; set; }
        public decimal total { get; set; }
        /// <summary>
        /// Fields prefixed nig_ hold ICMS values: a string CST, bases, percentages and amounts.
        /// nig_origemmercadoria is the only non-nullable member of the group and defaults to 0.
        /// </summary>
        public string nig_cst { get; set; }
        public decimal? nig_valorbc { get; set; }
        public decimal? nig_percicms { get; set; }
        public decimal? nig_valoricms { get; set; }
        public int? nig_modalidadebc { get; set; }
        public decimal? nig_percreducaobc { get; set; }
        public decimal? nig_valoricmsdesonerado { get; set; }
        public int? nig_motivodesoneracao { get; set; }
        public int nig_origemmercadoria { get; set; }
        public int? nig_modalidadebcst { get; set; }
        public decimal? nig_percicmsst { get; set; }
        public decimal? nig_valoricmsst { get; set; }
        public decimal? nig_percmvast { get; set; }
        public decimal? nig_percreducaobcst { get; set; }
        public decimal? nig_valorbcst { get; set; }
        public decimal? nig_percicmsdiferimento { get; set; }
        public decimal? nig_valoricmsdiferimento { get; set; }
        public decimal? nig_valoricmsoperacao { get; set; }
        public decimal? nig_valorbcicmsstretido { get; set; }
        public decimal? nig_valoricmsstretido { get; set; }
        /// <summary>
        /// The npi_ IPI values are split: base, rate and amount here, and the remaining npi_
        /// strings and quantities further down, starting at npi_classeenquadramento.
        /// </summary>
        public decimal? npi_valorbcipi { get; set; }
        public decimal? npi_percaliquotaipi { get; set; }
        public decimal? npi_valoripi { get; set; }
        public decimal? nfs_valorbc { get; set; }
        public decimal? nfs_percissqn { get; set; }
        public decimal? nfs_valorissqn { get; set; }
        public string cst_id { get; set; }
        /// <summary>
        /// The nis_ group mirrors nig_, with nis_csosn in place of a CST and its own credito
        /// fields. As with nig_, the origem field is the only non-nullable member.
        /// </summary>
        public int nis_origemmercadoria { get; set; }
        public string nis_csosn { get; set; }
        public decimal? nis_perccreditosn { get; set; }
        public decimal? nis_valorcreditoicmssn { get; set; }
        public int? nis_modalidadebcst { get; set; }
        public decimal? nis_percmvast { get; set; }
        public decimal? nis_percreducaobcst { get; set; }
        public decimal? nis_valorbcst { get; set; }
        public decimal? nis_percicmsst { get; set; }
        public decimal? nis_valoricmsst { get; set; }
        public decimal? nis_valoricmsstretido { get; set; }
        public decimal? nis_valorbcstretido { get; set; }
        public int? nis_modalidadebc { get; set; }
        public decimal? nis_valorbcicms { get; set; }
        public decimal? nis_percreducaobcicms { get; set; }
        public decimal? nis_percicms { get; set; }
        public decimal? nis_valoricms { get; set; }
        /// <summary>
        /// nps_ and nco_ hold PIS and COFINS in the same shape: a string CST, base, percentage,
        /// amount, quantity and per-unit rate, all nullable.
        /// </summary>
        public string nps_cstpis { get; set; }
        public decimal? nps_valorbcpis { get; set; }
        public decimal? nps_percpis { get; set; }
        public decimal? nps_valorpis { get; set; }
        public decimal? nps_qtdevendida { get; set; }
        public decimal? nps_valoraliquotapis { get; set; }
        public string nco_cstcofins { get; set; }
        public decimal? nco_valorbccofins { get; set; }
        public decimal? nco_perccofins { get; set; }
        public decimal? nco_valorcofins { get; set; }
        public decimal? nco_qtdevendida { get; set; }
        public decimal? nco_valoraliquotacofins { get; set; }
        public string npi_classeenquadramento { get; set; }
        public string npi_cnpjprodutor { get; set; }
        public string npi_codigoselocontrole { get; set; }
        public int? npi_qtdeselos { get; set; }
        public string npi_cstipi { get; set; }
        public decimal? npi_qtdeunidadetributada { get; set; }
        public decimal? npi_valorunidadetributada { get; set; }
        public string npi_codigoenquadramento { get; set; }
        /// <summary>
        /// Unlike the other quantity fields, qtdeOriginal is nullable, so null is distinct from a
        /// zero quantity.
        /// </summary>
        public decimal? qtdeOriginal { get; set; }
        /// <summary>
        /// Id is an int kept separate from the nullable long nfi_id; the type keeps no link between
        /// them.
        /// </summary>
        public int Id { get; set; }
        public int nfi_numeroitemreferenciada { get; set; }
        public string codigoprodutofornecedor { get; set; }
        public decimal? nis_aliquotaicmsstretido { get; set; }
        public decimal? nfi_freteforanota { get; set; }
        public decimal? nfi_icmsstforanota { get; set; }
        public decimal? nfi_outrasdespesasforanota { get; set; }
        public decimal? nig_valoricmssubstituto { get; set; }
        public decimal? nis_valoricmssubstituto { get; set; }
        public decimal? fcpst { get; set; }
        public string nfi_undmedembalagem { get; set; }
        /// <summary>
        /// nfi_qtdeembalagem is non-nullable and defaults to 0, while nfi_vlrunitembalagem may be
        /// null.
        /// </summary>
        public decimal nfi_qtdeembalagem { get; set; }
        public decimal? nfi_vlrunitembalagem { get; set; }
        public string cso_id { get; set; }

        /// <summary>
        /// Null until assigned, because the constructor creates only ListaProdutosEmpresa; check it
        /// before enumerating.
        /// </summary>
        public List<AtributosGradeProdutoDTO> atributos { get; set; }
        public List<ProdutoNotaFiscalEntradaDTO> ListaProdutosEmpresa { get; set; }
        public NotaFiscalItemDTO()
        {
            ListaProdutosEmpresa = new List<ProdutoNotaFiscalEntradaDTO>();
        }
    }
}
