/*
 * Carries one payment row of an order for reports. fpg_id and ped_id link it to a payment form and
 * an order, and pfp_sequencia numbers the instalment. The decimals hold the instalment value
 * beside its freight, tax, goods, other-expense and insurance amounts.
 */
using System;

namespace MelbeTro.Domain.DTO.Reports
{
    public class PedidoFormaPagtoRptDTO
    {
        public long fpg_id { get; set; }
        public long ped_id { get; set; }
        public short pfp_sequencia { get; set; }
        public decimal pfp_valorparcela { get; set; }
        public decimal pfp_valorfrete { get; set; }
        public decimal pfp_valoriva { get; set; }
        public decimal pfp_valorprodutosservicos { get; set; }
        public decimal pfp_valoroutrasdespesas { get; set; }
        public decimal pfp_valorseguro { get; set; }
        public string pfp_numerodocumento { get; set; }
        public DateTime pfp_datavencimento { get; set; }
    }
}
