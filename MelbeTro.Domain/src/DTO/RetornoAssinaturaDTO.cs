/*
 * Holds an AssinaturaId string with its MeioPagamento, plan, status and date fields, plus a
 * CartaoCredito object from the Pagamento namespace.
 */
using MelbeTro.Domain.DTO.Pagamento;
using System;

namespace MelbeTro.Domain.DTO
{
    public class RetornoAssinaturaDTO
    {
        public string AssinaturaId { get; set; }
        public string MeioPagamento { get; set; }
        public int PrazoAssinatura { get; set; }
        /// <summary>
        /// Every DateTime member is non-nullable, so any that is unset reads DateTime.MinValue, not
        /// null.
        /// </summary>
        public DateTime InicioAssinatura { get; set; }
        public DateTime FimAssinatura { get; set; }
        /// <summary>
        /// Plain int with no range check here.
        /// </summary>
        public int DiaCobranca { get; set; }
        public DateTime ProximaCobrancaEm { get; set; }
        public string DescricaoPlano { get; set; }
        public decimal ValorPlano { get; set; }
        public string Status { get; set; }
        public DateTime CriadaEm { get; set; }
        public DateTime AtualizadaEm { get; set; }
        public CartaoCredito Cartao { get; set; }
    }
}
