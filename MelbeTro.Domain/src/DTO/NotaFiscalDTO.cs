/*
 * Flattens one ntf_ record into a single object: ntf_ fields with dest and emitente suffixes, a
 * group of total_ fields, fatura fields, nft_ text fields and status fields, plus four lists for
 * items, payment forms, dup and vol entries. Some total_ fields are non-nullable decimals that
 * default to 0, and the rest are nullable, so null marks a value never set. The constructor
 * creates all four lists empty. No member computes or checks anything, so the total_ values are
 * never reconciled with ItensNf inside this class.
 */
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalDTO
    {
        /// <summary>
        /// Nullable, so an object not yet tied to a stored ntf_ record can hold null here, while
        /// loc_id below always holds a number, 0 if unset.
        /// </summary>
        public Int64? ntf_id { get; set; }

        public Int64 loc_id { get; set; }

        /// <summary>
        /// pes_id and pes_fisicajuridica are nullable, and pef_cpf and pej_cnpj exist side by side;
        /// nothing here picks one over the other.
        /// </summary>
        public Int64? pes_id { get; set; }

        public string pes_nome { get; set; }

        public string pef_cpf { get; set; }

        public string pej_cnpj { get; set; }

        public Int32? pes_fisicajuridica { get; set; }

        /// <summary>
        /// The cli_ and for_ regime values are both nullable; neither, one or both may be set, as
        /// the class does not check them.
        /// </summary>
        public Int32? cli_regimetributariofiscal { get; set; }

        public Int32? for_regimetributariofiscal { get; set; }
        
        public Int32 cid_id { get; set; }

        public Int64? ven_id { get; set; }

        public Int64? ope_id { get; set; }

        public string ope_descricao { get; set; }

        /// <summary>
        /// bool? keeps three states: true, false, and null when never assigned.
        /// </summary>
        public bool? ope_calculaicmsst { get; set; }

        public Int32 tip_id { get; set; }

        public Int64? ser_id { get; set; }

        public string ser_serie { get; set; }

        /// <summary>
        /// The ser_ values are nullable, so absence stays distinct from 0 or an empty string.
        /// </summary>
        public Int32? ser_numero { get; set; }

        public Int32? ser_emitentedocumento { get; set; }

        public Int32 ntf_ambiente { get; set; }

        public Int32 ntf_status { get; set; }

        /// <summary>
        /// ntf_dataemissao, ntf_datainclusao and ntf_dhsaient are non-nullable and read
        /// DateTime.MinValue when never set; only dataautorizacao further down is nullable.
        /// </summary>
        public DateTime ntf_dataemissao { get; set; }

        public DateTime ntf_datainclusao { get; set; }

        public DateTime ntf_dhsaient { get; set; }

        public Int32 ntf_tipooperacao { get; set; }

        public Int64 ntf_numero { get; set; }

        public string ntf_chavenfe { get; set; }

        public Int32 ntf_identificadordestino { get; set; }

        public Int32 ntf_tipoemissao { get; set; }

        public string ntf_cnpjcpfdest { get; set; }

        public string ntf_cnpjcpfemit { get; set; }

        public string ntf_idestrangeirodest { get; set; }

        public string ntf_nomedest { get; set; }

        public string ntf_logradourodest { get; set; }

        public string ntf_numeroenderecodest { get; set; }

        public string ntf_complementodest { get; set; }

        public string ntf_bairrodest { get; set; }

        /// <summary>
        /// Int32 here, while ntf_bacenpaisdest below is int?, so an unset ntf_codigoibgemundest
        /// reads 0 but an unset ntf_bacenpaisdest reads null.
        /// </summary>
        public Int32 ntf_codigoibgemundest { get; set; }

        public string ntf_municipiodest { get; set; }

        public string ntf_ufdest { get; set; }

        public string ntf_cepdest { get; set; }

        public int? ntf_bacenpaisdest { get; set; }

        public string ntf_paisdest { get; set; }

        public string ntf_telefonedest { get; set; }

        public string ntf_iedest { get; set; }

        public string ntf_inscsuframadest { get; set; }

        public string ntf_inscmunicipaldest { get; set; }

        public string ntf_emaildest { get; set; }

        public Int32 ntf_modalidadefrete { get; set; }

        public string ntf_modelo { get; set; }

        public string ntf_infadicionalfisco { get; set; }

        public string ntf_infcomplementar { get; set; }

        public string ntf_nomefantasiaemitente { get; set; }

        public string ntf_protocolonfe { get; set; }

        public int? ntf_finalidade { get; set; }

        //Totais da nota
        public decimal total_vbasecalculoicms { get; set; }

        /// <summary>
        /// Of the total_ fields, total_vbasecalculoicms, total_vicms, total_vproduto and total_vnf
        /// are non-nullable and default to 0; every other total_ is decimal?. Example: a new object
        /// reads total_vnf as 0 but total_vfrete as null.
        /// </summary>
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

        /// <summary>
        /// Nothing in this class derives total_vnf from the other totals or from ItensNf; whatever
        /// fills it sets it directly.
        /// </summary>
        public decimal total_vnf { get; set; }

        public decimal vtotaltributos { get; set; }

        public string ntf_ieemitente { get; set; }

        public string ntf_ufemitente { get; set; }

        public string ntf_logradouroemitente { get; set; }

        public string ntf_numeroenderecoemitente { get; set; }

        public string ntf_complementoemitente { get; set; }

        public string ntf_bairroemitente { get; set; }

        public string ntf_municipioemitente { get; set; }

        public Int32 ntf_codigoibgemunemitente { get; set; }

        public Int32? ntf_bacenpaisemitente { get; set; }
        /// <summary>
        /// These fatura values and valor_total are separate nullable fields; no arithmetic here
        /// links valorOrigfatura, valordescontofatura and valorLiquidofatura.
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
        /// The nft_ group holds text only, with no list or nested object.
        /// </summary>
        public string nft_enderecotransportador { get; set; }
        public string nft_municipiotransportador { get; set; }

        public string nft_uftransportador { get; set; }

        public string nft_transportador { get; set; }

        public string nft_cpfcnpjtransportador { get; set; }

        public string nft_ietransportador { get; set; }





        public Int32 ntf_indpagamento { get; set; }

        /// <summary>
        /// statusnota is a string beside the numeric ntf_status; the class does not keep the two in
        /// step.
        /// </summary>
        public string statusnota { get; set; }

        public string xml { get; set; }

        public bool nfe { get; set; }

        public string nomepessoaautorizada { get; set; }

        /// <summary>
        /// ntf_valortotal, total_vnf and valor_total are separate fields and are not kept equal by
        /// this class.
        /// </summary>
        public decimal ntf_valortotal { get; set; }

        public Int32 ntf_indicadorpresenca { get; set; }

        public Int32 ntf_consumidorfinal { get; set; }

        public DateTime? dataautorizacao { get; set; }

        public bool ntf_docfiscal { get; set; }

        /// <summary>
        /// These four lists are created empty in the constructor; a caller can still assign null to
        /// any of them.
        /// </summary>
        public List<NotaFiscalItemDTO> ItensNf { get; set; }

        public List<NotaFiscalFormaPgtoDTO> FormaPgto { get; set; }

        public List<dup> Duplicatas { get; set; }

        public List<vol> Volumes { get; set; }        

        public NotaFiscalDTO()
        {
            ItensNf = new List<NotaFiscalItemDTO>();
            FormaPgto = new List<NotaFiscalFormaPgtoDTO>();
            // Duplicatas and Volumes hold dup and vol entity objects directly rather than DTO
            // types, so changes to those entity classes reach this DTO.
            Duplicatas = new System.Collections.Generic.List<MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.dup>();
            Volumes = new System.Collections.Generic.List<MelbeTro.Domain.Entities.NFe.Informacoes.Transporte.vol>();
        }
    }
}
