/*
 * Order payload holding header data and two child lists. The header covers ids, a number string,
 * customer and seller, three dates, notes, address and phone fields, and freight. The lists are
 * itens, made of PedidoItemPdvDTO entries, and formasPagamento, made of PedidoFormaPagamentoPdvDTO
 * entries. The class does no totalling or validation.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class PedidoPdvDTO
    {
        /// <summary>
        /// Two separate identifiers, an int? Id and a long? ped_id; nothing here links them.
        /// </summary>
        public int? Id { get; set; }
        public long? ped_id { get; set; }
        public long? loc_id { get; set; }
        public string ped_numero { get; set; }
        /// <summary>
        /// cli_id is a nullable long, while ClienteId below is a plain int that defaults to 0; the
        /// two are independent properties.
        /// </summary>
        public long? cli_id { get; set; }
        public int ClienteId { get; set; }
        public string pes_nome { get; set; }
        public long ven_id { get; set; }
        public string ven_nome { get; set; }
        /// <summary>
        /// These three dates are non-nullable DateTime values, so an unset one reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ped_datainclusao { get; set; }
        public DateTime ped_dataprevisaoentrega { get; set; }
        public DateTime ped_datavalidade { get; set; }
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
        public decimal valorFrete { get; set; }
        /// <summary>
        /// No initializer exists for either list, so both stay null until assigned.
        /// </summary>
        public List<PedidoItemPdvDTO> itens { get; set; }
        public List<PedidoFormaPagamentoPdvDTO> formasPagamento { get; set; }
    }
}
