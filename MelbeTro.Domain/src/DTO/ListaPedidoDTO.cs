/*
 * Flat list-row record for one ped_ entry, with pes_, stp_, peh_, pem_ and psc_ values copied in
 * beside it. It has no constructor, so formaPgto starts null and any code that reads it must check
 * before enumerating. StatusPedidoDTO groups instances of this type in its Pedidos list. Most keys
 * are nullable; ped_numero, pee_id and ped_modalidadefrete are plain value types that read 0 when
 * unset.
 */
using System;
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO
{
    public class ListaPedidoDTO
    {
        public long? ped_id { get; set; }
        public long? loc_id { get; set; }
        public long? cli_id { get; set; }
        public long? ven_id { get; set; }
        public string ven_nome { get; set; }
        public long? fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public long ped_numero { get; set; }
        /// <summary>
        /// The three ped_ dates are nullable, so a row may carry none of them.
        /// </summary>
        public DateTime? ped_datainclusao { get; set; }
        public DateTime? ped_dataprevisaoentrega { get; set; }
        public DateTime? ped_datavalidade { get; set; }
        public long? pdi_id { get; set; }
        public decimal? ped_valortotal { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public string pes_cidade { get; set; }
        public string pes_cep { get; set; }
        public string pes_uf { get; set; }
        public string pes_nroestabelecimento { get; set; }
        public long pee_id { get; set; }
        public string pes_endereco { get; set; }
        public string pes_bairro { get; set; }
        public string pej_cnpj { get; set; }
        public string pef_cpf { get; set; }
        public int? pdi_qtditem { get; set; }
        public string pes_telefone { get; set; }
        public int? emp_id { get; set; }
        public long? stp_id { get; set; }
        public string stp_descricao { get; set; }
        public string stp_corstatus { get; set; }
        /// <summary>
        /// The stp_ flags are plain bools, so an unset status reads as false on each flag rather
        /// than as unknown.
        /// </summary>
        public bool stp_pedidoconcluido { get; set; }
        public long? stp_statusanterior { get; set; }
        public bool stp_permiteemissaonf { get; set; }
        public bool stp_permiteeditarpedido { get; set; }
        public bool stp_pedidocancelado { get; set; }
        public long? peh_id { get; set; }
        public long? usu_id { get; set; }
        public DateTime? peh_datahora { get; set; }
        public string peh_observacao { get; set; }
        public bool ped_ativo { get; set; }
        public int? pes_fisicajuridica { get; set; }
        public DateTime? pes_datainclusao { get; set; }
        public DateTime? pes_dataalteracao { get; set; }
        public long? pem_id { get; set; }
        public string pem_email { get; set; }
        public long? psc_id { get; set; }
        public string psc_numero { get; set; }
        public long? trn_id { get; set; }
        public long? trv_id { get; set; }
        public long? loc_id_transferencia { get; set; }
        public string loc_descricao { get; set; }
        public long? ope_id { get; set; }
        /// <summary>
        /// ped_precoutilizado is a nullable long, not a decimal, so it holds only whole numbers.
        /// </summary>
        public long? ped_precoutilizado { get; set; }
        public int ped_modalidadefrete { get; set; }
        /// <summary>
        /// Same element type as PedidoDTO.PedidoFormaPgto.
        /// </summary>
        public List<PedidoFormaPgtoDTO> formaPgto { get; set; }
    }
}
