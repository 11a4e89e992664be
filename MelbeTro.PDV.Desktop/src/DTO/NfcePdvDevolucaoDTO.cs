/*
 * Plain data holder for one nota together with its child collections. The flat fields fall into
 * groups marked by the suffixes dest and emitente and the prefix total_. Item rows are
 * NotaFiscalPdvDevolucaoItemDTO, payment rows are NotaFiscalPdvDevolucaoFormaPagtoDTO, and
 * Duplicatas holds the dup type from the NFe Cobranca namespace.
 */
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO {
    public class NfcePdvDevolucaoDTO {
        /// <summary>
        /// Nullable, unlike the other long ids such as ser_id, so null can appear here.
        /// </summary>
        public long? ntf_id { get; set; }
        /// <summary>
        /// These four DateTime fields are non-nullable and read DateTime.MinValue when never set.
        /// </summary>
        public DateTime ntf_dataemissao { get; set; }
        public DateTime ntf_datainclusao { get; set; }
        public DateTime ntf_dhsaient { get; set; }
        public DateTime dataNotaDevolvida { get; set; }
        public long ntf_numero { get; set; }
        public string ntf_chavenfe { get; set; }
        /// <summary>
        /// ser_serie is a string and ser_numero is an int, while ntf_serie is a separate int.
        /// Nothing here keeps them consistent.
        /// </summary>
        public long ser_id { get; set; }
        public string ser_serie { get; set; }
        public int ser_numero { get; set; }
        public int ntf_serie { get; set; }
        public string ntf_modelo { get; set; }
        public int ntf_tipooperacao { get; set; }
        public int ntf_tiponota { get; set; }
        public int ntf_identificadordestino { get; set; }
        public int ntf_tipoemissao { get; set; }
        public int ntf_ambiente { get; set; }
        public int ntf_status { get; set; }
        /// <summary>
        /// ClienteId and pes_id are both nullable longs and are not tied to each other here.
        /// </summary>
        public long? ClienteId { get; set; }
        public long? pes_id { get; set; }
        public string ntf_nomedest { get; set; }
        public string ntf_cnpjcpfdest { get; set; }
        public string ntf_idestrangeirodest { get; set; }
        public string ntf_logradourodest { get; set; }
        public string ntf_numeroenderecodest { get; set; }
        public string ntf_complementodest { get; set; }
        public string ntf_bairrodest { get; set; }
        /// <summary>
        /// Nullable, while ntf_codigoibgemunemitente further down is a plain int. The bacen pais
        /// fields show the opposite pattern: ntf_bacenpaisdest is a plain int and
        /// ntf_bacenpaisemitente is nullable.
        /// </summary>
        public int? ntf_codigoibgemundest { get; set; }
        public string ntf_municipiodest { get; set; }
        public string ntf_ufdest { get; set; }
        public string ntf_cepdest { get; set; }
        public int ntf_bacenpaisdest { get; set; }
        public string ntf_paisdest { get; set; }
        public string ntf_telefonedest { get; set; }
        public string ntf_inscmunicipaldest { get; set; }
        public string ntf_emaildest { get; set; }
        public int cid_id { get; set; }
        public long? ven_id { get; set; }
        public int ntf_modalidadefrete { get; set; }
        public string ntf_infcomplementar { get; set; }
        public int ntf_indpagamento { get; set; }
        /// <summary>
        /// Among the total_ fields, only total_vproduto and total_vnf are non-nullable. The others
        /// can be null rather than 0, so sums over them need null handling.
        /// </summary>
        public decimal? total_vdesconto { get; set; }
        public decimal total_vproduto { get; set; }
        public decimal? total_vbasecalculoicms { get; set; }
        public decimal? total_vicms { get; set; }
        public decimal? total_vbasecalculopis { get; set; }
        public decimal? total_vpis { get; set; }
        public decimal? total_vbasecalculocofins { get; set; }
        public decimal? total_vcofins { get; set; }
        public decimal total_vnf { get; set; }
        public decimal vtotaltributos { get; set; }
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
        /// numerofatura is a string, while the three fatura values below it are nullable decimals.
        /// </summary>
        public string numerofatura { get; set; }
        public decimal? valordescontofatura { get; set; }
        public decimal? valorOrigfatura { get; set; }
        public decimal? valorLiquidofatura { get; set; }
        public string ntf_cepemitente { get; set; }
        public string ntf_paisemitente { get; set; }
        public string ntf_telefoneemitente { get; set; }
        public string ntf_inscmunicipalemitente { get; set; }
        /// <summary>
        /// A string kept alongside the int ntf_status. Nothing here derives one from the other.
        /// </summary>
        public string statusnota { get; set; }
        public string ntf_protocolonfe { get; set; }
        public int? ntf_finalidade { get; set; }
        /// <summary>
        /// pro_codigo, nco_qtdevendida and nco_valoraliquotacofins also appear on
        /// NotaFiscalPdvDevolucaoItemDTO. Here they are single header values with no link to the
        /// item rows.
        /// </summary>
        public long pro_codigo { get; set; }
        public decimal nco_qtdevendida { get; set; }
        public decimal nco_valoraliquotacofins { get; set; }
        public bool ntf_docfiscal { get; set; }
        public List<NotaFiscalPdvDevolucaoItemDTO> ItensNf { get; set; }
        public List<NotaFiscalPdvDevolucaoFormaPagtoDTO> FormaPgto { get; set; }
        public List<dup> Duplicatas { get; set; }

        /// <summary>
        /// Creates all three collections so that ItensNf, FormaPgto and Duplicatas start empty
        /// rather than null. Code can add to them or iterate them right after construction unless a
        /// caller later sets them to null. Scalar members keep their default values.
        /// </summary>
        public NfcePdvDevolucaoDTO() {
            ItensNf = new List<NotaFiscalPdvDevolucaoItemDTO>();
            this.FormaPgto = new List<NotaFiscalPdvDevolucaoFormaPagtoDTO>();
            Duplicatas = new List<dup>();
        }
    }
}
