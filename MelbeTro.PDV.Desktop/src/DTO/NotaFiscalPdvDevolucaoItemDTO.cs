/*
 * Plain data holder for one item row and the element type of NfcePdvDevolucaoDTO.ItensNf. It
 * flattens the item and several field groups marked by the prefixes nig_, npi_, nfs_, nis_, nps_
 * and nco_ into one object. ProdutoLoteMovimento is its only child collection. Because there is no
 * constructor, that list is null until assigned.
 */
using MelbeTro.Data.Local.Entidades;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO {
    public class NotaFiscalPdvDevolucaoItemDTO {
        /// <summary>
        /// nfi_id is a long while Id further down is an int, and nothing here ties the two
        /// together.
        /// </summary>
        public long nfi_id { get; set; }
        public long? ntf_id { get; set; }
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public string pro_descricao { get; set; }
        public long icm_id { get; set; }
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
        /// nfi_qtde, qtdeDevolvida and qtdeRestante are three separate decimals. This class does
        /// not compute qtdeRestante from the other two, and nothing here keeps the three
        /// consistent.
        /// </summary>
        public decimal nfi_qtde { get; set; }
        public decimal qtdeDevolvida { get; set; }
        public decimal qtdeRestante { get; set; }
        public decimal nfi_valorunitario { get; set; }
        /// <summary>
        /// These four values are nullable and can be null, which is distinct from 0, so any sum
        /// over them needs null handling.
        /// </summary>
        public decimal? nfi_valordesconto { get; set; }
        public decimal? nfi_valorfrete { get; set; }
        public decimal? nfi_valorseguro { get; set; }
        public decimal? nfi_valoroutros { get; set; }
        public bool nfi_compoevalornota { get; set; }
        public string nfi_numeropedidocompra { get; set; }
        public int nfi_itempedidocompra { get; set; }
        public string nfi_fci { get; set; }
        public string nfi_informacaoadicional { get; set; }
        /// <summary>
        /// Stored, not derived. Nothing here checks it against nfi_qtde and nfi_valorunitario.
        /// </summary>
        public decimal total { get; set; }
        public string nig_cst { get; set; }
        public decimal? nig_valorbc { get; set; }
        public decimal? nig_percicms { get; set; }
        public decimal? nig_valoricms { get; set; }
        public int? nig_modalidadebc { get; set; }
        public decimal? nig_percreducaobc { get; set; }
        /// <summary>
        /// nig_origemmercadoria and nis_origemmercadoria are separate non-nullable ints that read 0
        /// when unset.
        /// </summary>
        public int nig_origemmercadoria { get; set; }
        public decimal? npi_valorbcipi { get; set; }
        public decimal? npi_percaliquotaipi { get; set; }
        public decimal? npi_valoripi { get; set; }
        public decimal? nfs_valorbc { get; set; }
        public decimal? nfs_percissqn { get; set; }
        public decimal? nfs_valorissqn { get; set; }
        public string cst_id { get; set; }
        public int nis_origemmercadoria { get; set; }
        public string nis_csosn { get; set; }
        public string nps_cstpis { get; set; }
        public decimal? nps_valorbcpis { get; set; }
        public decimal? nps_percpis { get; set; }
        public decimal? nps_valorpis { get; set; }
        public string nco_cstcofins { get; set; }
        /// <summary>
        /// In the nco_ group, nco_valorbccofins and nco_valorcofins are non-nullable while
        /// nco_perccofins is nullable. In the nps_ group, all three decimals are nullable.
        /// </summary>
        public decimal nco_valorbccofins { get; set; }
        public decimal? nco_perccofins { get; set; }
        public decimal nco_valorcofins { get; set; }
        public string npi_classeenquadramento { get; set; }
        public string npi_cstipi { get; set; }
        public string npi_codigoenquadramento { get; set; }
        public int Id { get; set; }
        public long pro_codigo { get; set; }
        public decimal nco_qtdevendida { get; set; }
        public decimal nco_valoraliquotacofins { get; set; }
        /// <summary>
        /// Holds the ProdutoLoteMovimento entity type from MelbeTro.Data.Local.Entidades rather
        /// than a DTO. The list is null until assigned.
        /// </summary>
        public List<ProdutoLoteMovimento> ProdutoLoteMovimento { get; set; }
    }
}
