/*
 * PDV-side shape of an advance, with the same fields as AntecipacaoClienteFornecedorPdvCommand,
 * except that payment integration and card receipts use the nested DTOs below, and with an extra
 * optional gift-voucher id.
 */
using MelbeTro.Data.Local.Entidades;
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class AntecipacaoClienteFornecedorPdvDTO
    {
        public decimal acf_valor { get; set; }
        public string acf_nomepresenteado { get; set; }
        public string acf_codigovalepresente { get; set; }
        public DateTime acf_datalancamento { get; set; }
        public DateTime? acf_datavalidade { get; set; }
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }
        public long? pes_id { get; set; }
        public string acf_observacao { get; set; }
        public long? ctc_id { get; set; }
        public long? ctg_id { get; set; }
        public int? idCliente { get; set; }
        public long loc_id { get; set; }
        public int acf_entradasaida { get; set; }
        public int idContaPagarReceber { get; set; }
        public int? idvalepresente { get; set; }
        public List<Parcela> parcelas { get; set; }
        public IntegraPgtoDTO integrapgto { get; set; }
        public List<ChequesPdvDTO> cheques { get; set; }
        public List<RecebimentoCartaoDTO> recebimentoCartao { get; set; }
        /// <summary>
        /// Creates the installment and cheque lists up front so callers can Add without null
        /// checks; integrapgto and recebimentoCartao stay null until assigned.
        /// </summary>
        public AntecipacaoClienteFornecedorPdvDTO()
        {
            parcelas = new List<Parcela>();
            cheques = new List<ChequesPdvDTO>();
        }

        /// <summary>
        /// Carries only the integer id of a payment-integration record.
        /// </summary>
        public class IntegraPgtoDTO
        {
            public int id { get; set; }
        }

        /// <summary>
        /// One card receipt: an optional bce_id link, installment type and number, amount, NSU and
        /// the expected receipt date.
        /// </summary>
        public class RecebimentoCartaoDTO
        {
            public int? bce_id { get; set; }
            public int? tipoParcelamento { get; set; }
            public int? rcc_parcelarecebimento { get; set; }
            public decimal rcc_valor { get; set; }
            public string rcc_nsu { get; set; }
            /// <summary>
            /// Non-nullable, so it reads DateTime.MinValue when never set.
            /// </summary>
            public DateTime rcc_previsaorecebimento { get; set; }
        }
    }
}
