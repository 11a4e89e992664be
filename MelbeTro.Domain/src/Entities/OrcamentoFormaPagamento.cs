/*
 * Describes one payment option on a quote. It holds the quote id, the payment form, an optional
 * payment condition, and optional discount and surcharge percentages. The constructor fills only
 * these. The payment code, total, freight and installment count are filled later by one call to
 * SetOrf_Pagamento, and until then they hold zero.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrcamentoFormaPagamento : EntidadeSincro
    {
        [DataMember]
        public long orf_id { get; set; }

        [DataMember]
        public long orc_id { get; private set; }

        /// <summary>
        /// Nullable, but SetFpg_id accepts only a guarded long, so a constructed instance always
        /// has a value here.
        /// </summary>
        [DataMember]
        public long? fpg_id { get; private set; }

        [DataMember]
        public long? cpg_id { get; private set; }

        [DataMember]
        public decimal? orf_percentualdesconto { get; private set; }

        [DataMember]
        public decimal? orf_percentualacrescimo { get; private set; }

        [DataMember]
        public int orf_pagamento { get; private set; }
        [DataMember]
        public decimal orf_valortotal { get; private set; }
        [DataMember]
        public decimal orf_valorfrete { get; private set; }
        [DataMember]
        public int orf_numeroparcelas { get; private set; }

        /// <summary>
        /// Has no DataMember attribute, so under the class's DataContract it is left out of
        /// serialization; nothing in this class assigns it.
        /// </summary>
        public string orf_observacao { get; private set; }

        public virtual Orcamento Orcamento { get; set; }
        public virtual FormaPagamento FormaPagamento { get; set; }
        public virtual CondicaoPagamento CondicaoPagamento { get; set; }

        protected OrcamentoFormaPagamento() { }

        public OrcamentoFormaPagamento(long idOrcamento, long idFormaPagamento, long? idCodicaoPagamento,
            decimal? percentualDesconto, decimal? percentualAcrescimo)
        {
            SetOrc_id(idOrcamento);
            SetFpg_id(idFormaPagamento);
            // The payment condition is optional and stored without a check, null included.
            SetCpg_id(idCodicaoPagamento);
            SetOrf_PercentualDesconto(percentualDesconto);
            SetOrf_PercentualAcrescimo(percentualAcrescimo);
        }

        public void SetOrc_id(long idOrcamento)
        {
            Guard.ParaIdValido(idOrcamento, "O código do orçamento é inválido!");
            orc_id = idOrcamento;
        }

        public void SetFpg_id(long idFormaPagamento)
        {
            Guard.ParaIdValido(idFormaPagamento, "O código da forma de pagamento é inválido!");
            fpg_id = idFormaPagamento;
        }

        public void SetCpg_id(long? idCodicaoPagamento)
        {
            cpg_id = idCodicaoPagamento;
        }

        public void SetOrf_PercentualDesconto(decimal? percentualDesconto)
        {
            // Both percentages accept null or any decimal; no range is enforced here.
            orf_percentualdesconto = percentualDesconto;
        }

        public void SetOrf_PercentualAcrescimo(decimal? percentualAcrescimo)
        {
            orf_percentualacrescimo = percentualAcrescimo;
        }

        /// <summary>
        /// Sets four related values together, none of them validated. A null freight becomes zero.
        /// For example, valorFrete null with valorTotal 150 and numeroParcelas 3 stores
        /// orf_valorfrete 0, orf_valortotal 150 and orf_numeroparcelas 3.
        /// </summary>
        public void SetOrf_Pagamento(int pagamento, decimal valorTotal, decimal? valorFrete, int numeroParcelas)
        {
            orf_pagamento = pagamento;
            orf_valortotal = valorTotal;
            orf_valorfrete = valorFrete ?? 0;
            orf_numeroparcelas = numeroParcelas;
        }
    }
}
