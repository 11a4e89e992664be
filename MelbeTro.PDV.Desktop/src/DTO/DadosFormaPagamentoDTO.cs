/*
 * Groups one payment's amount with its form, condition, discount, interest, installments, cheques
 * and card receipts, each held by reference.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class DadosFormaPagamentoDTO
    {
        /// <summary>
        /// Non-null, while valorAntecipacao is nullable; no list is created here, so each list
        /// starts null.
        /// </summary>
        public decimal valorPago { get; set; }
        public decimal? valorAntecipacao { get; set; }
        public FormaPgto formaPagamento { get; set; }
        public CondicaoPgto condicaoPagamento { get; set; }
        public DescontoPadrao descontoPadrao { get; set; }
        public PercentualJuros percentualJuros { get; set; }
        public List<Parcelas> parcelas { get; set; }
        public List<Chq> cheques { get; set; }
        public List<RecebeCartao> recebimentoCartao { get; set; }
    }
}
