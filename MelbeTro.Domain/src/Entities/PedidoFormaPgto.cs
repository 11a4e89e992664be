/*
 * Records one payment method applied to an order: the order id, payment form id, optional payment
 * condition id and amount. The constructor passes each value through its Set method; the two
 * required ids go to Guard.ParaIdValido and the amount to Guard.ParaValorValido before being
 * stored. The condition id is stored without a check. Navigation properties, including the
 * PedidoParcela collection, lack DataMember and start out null.
 */
namespace MelbeTro.Domain.Entities
{
    using MelbeTro.Helpers;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class PedidoFormaPgto : EntidadeSincro
    {
        [DataMember]
        public long pfp_id { get; set; }

        [DataMember]
        public long ped_id { get; private set; }

        [DataMember]
        public long fpg_id { get; private set; }

        [DataMember]
        public long? cpg_id { get; private set; }

        [DataMember]
        public decimal pfp_valor { get; private set; }

        public virtual Pedido Pedido { get; set; }
        public virtual FormaPagamento FormaPagamento { get; set; }
        public virtual CondicaoPagamento CondicaoPagamento { get; set; }
        public virtual ICollection<PedidoParcela> PedidoParcela { get; set; }

        protected PedidoFormaPgto() { }

        /// <summary>
        /// If any Set call throws, construction stops, so no instance with an unchecked order id,
        /// form id or amount is returned.
        /// </summary>
        public PedidoFormaPgto(long pedidoId, long formaPagamentoId, long? condicaoPagamentoId, decimal valorFormaDePagamento)
        {
            SetPfp_PedidoId(pedidoId);
            SetPfp_FormaPagamentoId(formaPagamentoId);
            SetPfp_CondicaoPagamentoID(condicaoPagamentoId);
            SetPfp_ValorFormaPagamento(valorFormaDePagamento);
        }

        // Validações.
        public void SetPfp_PedidoId(long pedidoId)
        {
            Guard.ParaIdValido(pedidoId, "ID do pedido é inválido !");
            ped_id = pedidoId;
        }

        public void SetPfp_FormaPagamentoId(long formaPagamentoId)
        {
            Guard.ParaIdValido(formaPagamentoId, "ID da forma de pagamento inválido !");
            fpg_id = formaPagamentoId;
        }

        /// <summary>
        /// Null is accepted, for a payment with no payment condition.
        /// </summary>
        public void SetPfp_CondicaoPagamentoID(long? condicaoPagamentoId)
        {
            cpg_id = condicaoPagamentoId;
        }

        /// <summary>
        /// The amount is stored only if the Guard.ParaValorValido call returns normally; otherwise
        /// pfp_valor keeps its previous value.
        /// </summary>
        public void SetPfp_ValorFormaPagamento(decimal valorFormaDePagamento)
        {
            Guard.ParaValorValido(valorFormaDePagamento, "Valor para forma de pagamento inválido !");
            pfp_valor = valorFormaDePagamento;
        }
    }
}
