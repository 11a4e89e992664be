/*
 * Record with ped_ header fields, client document and address strings, ven_ data, a decimal
 * valorFrete, and two lists: RetornaPedidoItemDTO items and PedidoFormaPgto entries. No
 * constructor sets either list, so both are null until assigned.
 */
using MelbeTro.Data.Local.Entidades;
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornaPedidoDTO
    {
        public int? Id { get; set; }
        public long? ped_id { get; set; }
        public long? loc_id { get; set; }
        public string ped_numero { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public long? cli_id { get; set; }
        /// <summary>
        /// ClienteId is a non-nullable int beside the nullable long cli_id, so an unset ClienteId
        /// reads 0.
        /// </summary>
        public int ClienteId { get; set; }
        public long? ven_id { get; set; }
        public string ven_nome { get; set; }
        public DateTime ped_datainclusao { get; set; }
        /// <summary>
        /// These two dates are nullable, while ped_datainclusao is not and reads DateTime.MinValue
        /// when unset.
        /// </summary>
        public DateTime? ped_dataprevisaoentrega { get; set; }
        public DateTime? ped_datavalidade { get; set; }
        public string ped_observacao { get; set; }
        public string ped_responsavelpedido { get; set; }
        public string pes_cep { get; set; }
        public string pes_cidade { get; set; }
        public string pes_uf { get; set; }
        public string pes_bairro { get; set; }
        public string pes_nroestabelecimento { get; set; }
        public string pes_endereco { get; set; }
        public string pes_telefone { get; set; }
        public long? stp_id { get; set; }
        public Decimal valorFrete { get; set; }
        public List<RetornaPedidoItemDTO> itens { get; set; }
        public List<PedidoFormaPgto> formasPagamento { get; set; }
    }
}
