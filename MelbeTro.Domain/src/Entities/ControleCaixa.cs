/*
 * Records one cash-register session for a PDV and a user: opening time and amount, optional
 * closing time and amount, notes and an optional shortfall value. The constructor calls each
 * setter once. Only the PDV and user ids are checked, so the closing fields can stay null and no
 * relation between opening and closing values is enforced. The class carries no data contract
 * attributes.
 */
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Entities
{
    public class ControleCaixa : EntidadeSincro
    {
        /// <summary>
        /// Public setter; neither constructor assigns it.
        /// </summary>
        public long ctx_id { get; set; }
        public long pdv_id { get; private set; }
        public long usu_id { get; private set; }
        public DateTime ctx_datahoraabertura { get; private set; }
        public decimal ctx_valorabertura { get; private set; }
        public DateTime? ctx_datahorafechamento { get; private set; }
        public decimal? ctx_valorfechamento { get; private set; }
        public string ctx_observacao { get; private set; }
        /// <summary>
        /// Nullable like the closing values. It is stored as given and not computed from the
        /// opening and closing amounts.
        /// </summary>
        public decimal? ctx_quebracaixa { get; private set; }

        public virtual Pdv Pdv { get; set; }
        public virtual Usuario Usuario { get; set; }


        protected ControleCaixa() { }

        public ControleCaixa(
            long pdvId,
            long usuarioId,
            DateTime dataHoraAbertura,
            decimal valorAbertura,
            DateTime? dataHoraFechamento,
            decimal? valorFechamento,
            string observacao,
            decimal? quebraCaixa)
        {
            this.SetPdv_Id(pdvId);
            this.SetUsu_Id(usuarioId);
            this.SetCtx_DataHoraAbertura(dataHoraAbertura);
            this.SetCtx_ValorAbertura(valorAbertura);
            this.SetCtx_DataHoraFechamento(dataHoraFechamento);
            this.SetCtx_ValorFechamento(valorFechamento);
            this.SetCtx_Observacao(observacao);
            this.SetCtx_QuebraCaixa(quebraCaixa);
        }

        public void SetCtx_QuebraCaixa(decimal? quebraCaixa)
        {
            this.ctx_quebracaixa = quebraCaixa;
        }

        public void SetCtx_Observacao(string observacao)
        {
            this.ctx_observacao = observacao;
        }

        public void SetCtx_ValorFechamento(decimal? valorFechamento)
        {
            this.ctx_valorfechamento = valorFechamento;
        }

        public void SetCtx_DataHoraFechamento(DateTime? dataHoraFechamento)
        {
            this.ctx_datahorafechamento = dataHoraFechamento;
        }

        public void SetCtx_ValorAbertura(decimal valorAbertura)
        {
            this.ctx_valorabertura = valorAbertura;
        }

        public void SetCtx_DataHoraAbertura(DateTime dataHoraAbertura)
        {
            this.ctx_datahoraabertura = dataHoraAbertura;
        }

        public void SetUsu_Id(long usuarioId)
        {
            // This call passes the label first and the id second, the reverse of the
            // value-then-message form used by the other entities.
            Guard.ParaIdValido("Id do Usuário", usuarioId);
            this.usu_id = usuarioId;
        }

        public void SetPdv_Id(long pdvId)
        {
            Guard.ParaIdValido("Id do PDV", pdvId);
            this.pdv_id = pdvId;
        }
    }
}
