/*
 * Holds one payment form of a quote, tied by orc_id, with total, discount percentage, freight,
 * installment count and notes; among the numbers only orf_percdesconto is nullable.
 */
namespace MelbeTro.Domain.DTO
{
    public class OrcamentoFormaPagamentoDTO
    {
        public long orf_id { get; set; }
        public long orc_id { get; set; }
        public int orf_pagamento { get; set; }
        public decimal orf_valortotal { get; set; }
        public decimal? orf_percdesconto { get; set; }
        public string orf_observacoes { get; set; }
        public decimal orf_valorfrete { get; set; }
        public int orf_numeroparcelas { get; set; }
    }
}
