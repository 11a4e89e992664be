/*
 * Models a per-company order status with a display colour and flags saying whether an order in
 * this status may be invoiced or edited, or counts as finished or cancelled. An optional link to a
 * preceding status lets statuses form a chain. The constructor runs every argument through its
 * setter; only the company id, the description and the colour are guarded, while the flags and the
 * previous-status id are stored as given.
 */
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class StatusPedido : EntidadeSincro
    {
        [DataMember]
        public long stp_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        /// <summary>
        /// Id of another StatusPedido; null marks a status with no predecessor, and StatusAnterior
        /// is the matching navigation.
        /// </summary>
        [DataMember]
        public long? stp_statusanterior { get; private set; }
        [DataMember]
        public string stp_descricao { get; private set; }
        [DataMember]
        public bool stp_ativo { get; private set; }
        [DataMember]
        public string stp_corstatus { get; private set; }
        [DataMember]
        public bool stp_permiteemissaonf { get; private set; }
        [DataMember]
        public bool stp_permiteeditarpedido { get; private set; }
        [DataMember]
        public bool stp_pedidoconcluido { get; private set; }
        [DataMember]
        public bool stp_pedidocancelado { get; private set; }
        /// <summary>
        /// Neither the constructor nor any setter in this class assigns it, so a newly built status
        /// has a null situation.
        /// </summary>
        [DataMember]
        public SituacaoPedido? stp_situacao { get; private set; }
        public virtual Empresa Empresa { get; set; }
        public StatusPedido StatusAnterior { get; set; }
        public virtual ICollection<PedidoHistorico> PedidosHistoricos { get; set; }

        protected StatusPedido() { }

        /// <summary>
        /// Parameters map one-to-one onto setters in declaration order, so a failing guard on the
        /// company id stops construction before the description or colour is checked.
        /// </summary>
        public StatusPedido(int empresaId, long? statusAnteriorId, string descricaoStatus,
            bool statusAtivoInativo, string corStatus, bool statusPermiteEmissaoNfe,
            bool statusPermiteEditarPedido, bool statusPedidoConcluido, bool statusPedidoCancelado)
        {
            SetStp_EmpresaId(empresaId);
            SetStp_StatusAnteriorId(statusAnteriorId);
            SetStp_DescricaoStatus(descricaoStatus);
            SetStp_StatusAtivoInativo(statusAtivoInativo);
            SetStp_CorStatus(corStatus);
            SetStp_StatusPermiteEmissaoNfe(statusPermiteEmissaoNfe);
            SetStp_StatusPermiteEditarPedido(statusPermiteEditarPedido);
            SetStp_StatusPedidoConcluido(statusPedidoConcluido);
            SetStp_StatusPedidoCancelado(statusPedidoCancelado);
        }

        public void SetStp_EmpresaId(int empresaId)
        {
            Guard.ParaIdValido(empresaId, "ID da empresa é inválido !");
            emp_id = empresaId;
        }
        public void SetStp_StatusAnteriorId(long? statusAnteriorId)
        {
            stp_statusanterior = statusAnteriorId;
        }
        public void SetStp_DescricaoStatus(string descricaoStatus)
        {
            Guard.ParaNullOuEmBranco(descricaoStatus, "Descrição do Status não foi informado !");
            stp_descricao = descricaoStatus;
        }
        public void SetStp_StatusAtivoInativo(bool statusAtivoInativo)
        {
            stp_ativo = statusAtivoInativo;
        }
        public void SetStp_CorStatus(string corStatus)
        {
            // Colour is required like the description: null or blank text is stopped before
            // assignment.
            Guard.ParaNullOuEmBranco(corStatus, "Cor do Status não informado !");
            stp_corstatus = corStatus;
        }
        public void SetStp_StatusPermiteEmissaoNfe(bool statusPermiteEmissaoNfe)
        {
            stp_permiteemissaonf = statusPermiteEmissaoNfe;
        }
        public void SetStp_StatusPermiteEditarPedido(bool statusPermiteEditarPedido)
        {
            stp_permiteeditarpedido = statusPermiteEditarPedido;
        }
        public void SetStp_StatusPedidoConcluido(bool statusPedidoConcluido)
        {
            stp_pedidoconcluido = statusPedidoConcluido;
        }
        public void SetStp_StatusPedidoCancelado(bool statusPedidoCancelado)
        {
            stp_pedidocancelado = statusPedidoCancelado;
        }
    }
}
