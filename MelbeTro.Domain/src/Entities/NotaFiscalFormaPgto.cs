/*
 * Models one payment line of a fiscal note: the payment method, an optional payment condition, the
 * amount, and optional links to a gift voucher code, a payment integration record, a receipt and
 * the change given. The constructor routes every argument through its setter, so creation and
 * later updates apply the same checks. Only the payment method id and the amount are validated;
 * every other value is stored as given, null included. The navigation properties expose the
 * related entities to the persistence layer.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NotaFiscalFormaPgto
    {

        /// <summary>
        /// Construtor protected para entidade. Este construtor é necessário para o entity framework. 
        /// </summary>
        protected NotaFiscalFormaPgto() { }

        /// <summary>
        /// The setters run in argument order, so the payment method id is checked before the
        /// amount.
        /// </summary>
        public NotaFiscalFormaPgto(long? notaFiscalId, long formaPagamentoId, long? condicaoPagamentoId, decimal valorFormaDePagamento, string codigoValePresente = null, long? IntegraPagtoId = null, long? ReciboId = null, decimal? valorTroco = null)
        {
            SetNfp_NotaFiscalId(notaFiscalId);
            SetNfp_FormaPagamentoId(formaPagamentoId);
            SetNfp_CondicaoPagamentoID(condicaoPagamentoId);
            SetNfp_ValorFormaPagamento(valorFormaDePagamento);
            SetNfp_CodigoValePresente(codigoValePresente); 
            SetNfp_IntegraPagtoId(IntegraPagtoId);
            SetNfp_ReciboId(ReciboId);
            SetNfp_ValorTroco(valorTroco);
        }

        [DataMember]
        public long nfp_id { get; set; }

        [DataMember]
        public long? ntf_id { get; private set; }
        
        [DataMember]
        public long fpg_id { get; private set; }
        
        [DataMember]
        public long? cpg_id { get; private set; }
        
        [DataMember]
        public decimal nfp_valor { get; private set; }
        
        /// <summary>
        /// This property, rec_id and pxc_id carry no DataMember, so DataContract serialization
        /// leaves them out, while the neighbouring properties are included.
        /// </summary>
        public string nfp_codigovalepresente { get; private set; }
        
        [DataMember]
        public decimal? nfp_valortroco { get; private set; }
        
        [DataMember]
        public long? imp_id { get; private set; }

        public long? rec_id { get; private set; }

        /// <summary>
        /// No method of this class assigns pxc_id, so a constructed instance keeps it null.
        /// </summary>
        public long? pxc_id { get; private set; }

        [DataMember]
        public virtual Recibo Recibo { get; set; }

        public virtual NotaFiscal NotaFiscal { get; set; }

        [DataMember]
        public virtual IntegraPagto IntegraPagto { get; set; }

        public virtual PixCobranca PixCobranca { get; set; }

        public virtual FormaPagamento FormaPagamento { get; set; }

        public virtual CondicaoPagamento CondicaoPagamento { get; set; }

        public virtual ICollection<RecebimentoCartao> RecebimentosCartao { get; set; }

        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClienteFornecedor { get; set; }

        public void SetNfp_NotaFiscalId(long? notaFiscalId)
        {
          // Null is accepted without a check, so a payment line can exist before it is tied to a
          // note.
          ntf_id = notaFiscalId;
        }

        public void SetNfp_FormaPagamentoId(long formaPagamentoId)
        {
            Guard.ParaIdValido(formaPagamentoId, "ID da forma de pagamento inválido !");
            fpg_id = formaPagamentoId;
        }

        public void SetNfp_CondicaoPagamentoID(long? condicaoPagamentoId)
        {
            cpg_id = condicaoPagamentoId;
        }

        public void SetNfp_ValorFormaPagamento(decimal valorFormaDePagamento)
        {
            // The amount is checked by Guard.ParaValorValidoMaiorZero before it is assigned.
            Guard.ParaValorValidoMaiorZero(valorFormaDePagamento, "Valor para forma de pagamento inválido !");
            nfp_valor = valorFormaDePagamento;
        }

        public void SetNfp_CodigoValePresente(string codigoValePresente)
        {
            nfp_codigovalepresente = codigoValePresente;
        }

        public void SetNfp_IntegraPagtoId(long? IntegraPagtoId)
        {
            imp_id = IntegraPagtoId;
        }

        public void SetNfp_ReciboId(long? ReciboId)
        {
            rec_id = ReciboId;
        }

        public void SetNfp_ValorTroco(decimal? valorTroco)
        {
            nfp_valortroco = valorTroco;
        }
        
    }
}
