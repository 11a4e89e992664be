/*
 * Describes one installment of an order's payment method, with its number, amount and due date,
 * tied to a PedidoFormaPgto by pfp_id. Apart from prc_id, nothing here can set these values.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PedidoParcela : EntidadeSincro
    {
        [DataMember]
        public long prc_id { get; set; }
        [DataMember]
        public long pfp_id { get; private set; }
        [DataMember]
        public int prc_numeroparcela { get; private set; }
        [DataMember]
        public decimal prc_valor { get; private set; }
        [DataMember]
        public DateTime prc_datavencimento { get; private set; }

        public virtual PedidoFormaPgto PedidoFormaPgto { get; set; }

        protected PedidoParcela() { }
    }
}
