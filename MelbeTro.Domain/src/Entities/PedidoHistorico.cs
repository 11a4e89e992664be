/*
 * Records one status entry in an order's history: which status, which order, which user and when,
 * with an optional note. The constructor passes each value through its Set method. The status,
 * order and user ids go to Guard.ParaIdValido, while the timestamp and note are stored as given.
 * Only the DataMember properties are serialized; the navigation properties are not.
 */
namespace MelbeTro.Domain.Entities
{
    using System;
    using MelbeTro.Helpers;
    using System.Runtime.Serialization;

    [DataContract]
    public class PedidoHistorico : EntidadeSincro
    {
        [DataMember]
        public long peh_id { get; set; }

        [DataMember]
        public long stp_id { get; private set; }

        [DataMember]
        public long ped_id { get; private set; }

        [DataMember]
        public long usu_id { get; private set; }

        [DataMember]
        public DateTime peh_datahora { get; private set; }

        [DataMember]
        public string peh_observacao { get; private set; }

        /// <summary>
        /// Navigation properties are not DataMember and are not set by the constructor, so they are
        /// null until assigned.
        /// </summary>
        public virtual StatusPedido StatusPedido { get; set; }
        public virtual Pedido Pedido { get; set; }
        public virtual Usuario Usuario { get; set; }

        /// <summary>
        /// Runs no Set method, so the three id checks do not apply to instances made this way.
        /// </summary>
        protected PedidoHistorico() { }

        public PedidoHistorico(long idStatusPedido, long idPedido, long idUsuario, DateTime dataHoraHistorico, string observacaoHistorico)
        {
            this.SetStp_id(idStatusPedido);
            this.SetPed_id(idPedido);
            this.SetUsu_id(idUsuario);
            // The timestamp comes from the caller, not from the clock, so an entry can carry any
            // date, including one earlier than entries already stored.
            this.SetPeh_dataHora(dataHoraHistorico);
            this.SetPeh_observacao(observacaoHistorico);
        }

        public void SetStp_id(long idStatusPedido)
        {
            Guard.ParaIdValido(idStatusPedido, "O código do status pedido é inválido!");
            stp_id = idStatusPedido;
        }

        public void SetPed_id(long idPedido)
        {
            Guard.ParaIdValido(idPedido, "O código do pedido é inválido!");
            ped_id = idPedido;
        }

        public void SetUsu_id(long idUsuario)
        {
            Guard.ParaIdValido(idUsuario, "O código do usuário é inválido!");
            usu_id = idUsuario;
        }

        public void SetPeh_dataHora(DateTime dataHoraHistorico)
        {
            peh_datahora = dataHoraHistorico;
        }

        /// <summary>
        /// There is no check, so a null or empty note is stored as given.
        /// </summary>
        public void SetPeh_observacao(string observacaoHistorico)
        {
            peh_observacao = observacaoHistorico;
        }
    }
}
