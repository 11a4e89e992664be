/*
 * Records one event in a cheque's history: the cheque, an optional return code and user, the
 * location, the date, an observation, the resulting status, and optionally a current-account
 * movement and a renegotiation payment form. The constructor feeds each value through its setter.
 * So the cheque and location ids are guarded, the observation is length-checked, and the enum
 * values are converted to nullable or plain ints for storage.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OcorrenciaCheque : EntidadeSincro
    {
        #region Construtores

        /// <summary>
        /// The parameterless constructor is public here, unlike the protected ones on the sibling
        /// entities, and it runs no validation.
        /// </summary>
        public OcorrenciaCheque() { }

        public OcorrenciaCheque(long chequeId, int? devolucaoId, long? usuarioId, long localId,
            DateTime dataOcorrencia, string observacao, StatusCheque status, long? movimentoContaCorrenteId = null, FormaPagamentoRenegociacaoCheque pagamentoRenegociacaoCheque = FormaPagamentoRenegociacaoCheque.Nenhuma)
        {
            SetChq_Id(chequeId);
            SetCmc_Id(devolucaoId);
            SetUsu_Id(usuarioId);
            SetLoc_Id(localId);
            SetOch_Data(dataOcorrencia);
            SetOch_Observacao(observacao);
            SetOch_Status(status);

            // The optional values are set last; with their defaults, mcc_id stays null and the
            // renegotiation form becomes null.
            SetMcc_Id(movimentoContaCorrenteId);
            SetOch_FormaPagamentoRenegociacao(pagamentoRenegociacaoCheque);

        }
        #endregion

        #region Métodos

        public void SetOch_FormaPagamentoRenegociacao(FormaPagamentoRenegociacaoCheque pagamentoRenegociacaoCheque)
        {
            // Nenhuma is mapped to null rather than to its numeric value, so the column holds a
            // number only when another form was chosen; passing Nenhuma after another value resets
            // it to null.
            if (pagamentoRenegociacaoCheque == FormaPagamentoRenegociacaoCheque.Nenhuma)
            {
                och_formapagamentorenegociacao = null;
            }
            else
            {
                och_formapagamentorenegociacao = (int)pagamentoRenegociacaoCheque;
            }
        }

        public void SetMcc_Id(long? movimentoContaCorrente)
        {
            // A null argument is ignored, so calling this with null keeps any id stored earlier
            // instead of clearing it.
            if (movimentoContaCorrente.HasValue)
            {
                // This call passes the label first and the value second, as SetChq_Id and
                // SetLoc_Id do.
                Guard.ParaIdValido("ID do movimento na conta corrente", movimentoContaCorrente.Value);
                mcc_id = movimentoContaCorrente.Value;
            }
        }

        public void SetOch_Status(StatusCheque status)
        {
            och_status = (int)status;
        }
        #endregion

        #region Propriedades
        [DataMember]
        public long och_id { get; set; }

        [DataMember]
        public long chq_id { get; private set; }

        [DataMember]
        public int? cmc_id { get; private set; }

        [DataMember]
        public long? usu_id { get; private set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public DateTime och_data { get; private set; }

        [DataMember]
        public string och_observacao { get; private set; }

        [DataMember]
        public int och_status { get; private set; }

        [DataMember]
        public long? mcc_id { get; private set; }

        [DataMember]
        public int? och_formapagamentorenegociacao { get; private set; }

        public virtual Cheque Cheque { get; set; }

        public virtual CodigoDevolucaoCheque CodigoDevolucaoCheque { get; set; }

        public virtual Usuario Usuario { get; set; }

        public virtual Local Local { get; set; }
        
        public virtual MovimentoContaCorrente MovimentoContaCorrente { get; set; }
        #endregion

        #region Métodos para setar campos
        public void SetChq_Id(long chequeId)
        {
            Guard.ParaIdValido("Identificação do cheque", chequeId);
            this.chq_id = chequeId;
        }

        public void SetCmc_Id(int? devolucaoId)
        {
            cmc_id = devolucaoId;
        }

        public void SetUsu_Id(long? usuarioId)
        {
            this.usu_id = usuarioId;
        }

        public void SetLoc_Id(long localId)
        {
            Guard.ParaIdValido("identificação do local", localId);
            this.loc_id = localId;
        }

        public void SetOch_Data(DateTime dataOcorrencia)
        {
            this.och_data = dataOcorrencia;
        }

        public void SetOch_Observacao(string observacao)
        {
            // Null and empty observations skip the check and are stored as given; any other text
            // goes through Guard.ValidarTamanhoString with a limit of 200.
            if (!string.IsNullOrEmpty(observacao))
            {
                Guard.ValidarTamanhoString(observacao, 200, "A observação da ocorrencia do cheque pode ter no máximo 200 caracteres.");
            }
            this.och_observacao = observacao;
        }
        #endregion
    }
}
