using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Resposta para questão de limite de crédito
    /// </summary>
    public class RespostaLimiteCredito : EntidadeSincro, ICloneable
    {
        /// <summary>
        /// Identificador
        /// </summary>
        public Int64 rlc_id { get; set; }

        /// <summary>
        /// Id da pergunta
        /// </summary>
        public Int64? qlc_id { get; set; }

        /// <summary>
        /// Ordem da pergunta
        /// </summary>
        public Int32 rlc_ordem { get; set; }

        /// <summary>
        /// Nome da resposta que será indicada na tela de cálculo do limite de crédito
        /// </summary>
        public String rlc_resposta { get; set; }

        /// <summary>
        /// <see cref="SomaSubtrai"/>
        /// </summary>
        public Int32 rlc_somasubtrai { get; set; }

        /// <summary>
        /// Percentual a ser somado ou subtraído do limite de crédito
        /// </summary>
        public Decimal rlc_percentual { get; set; }

        protected RespostaLimiteCredito() { }

        /// <summary>
        /// qlc_id is nullable on the property, but this constructor takes a non-null value, so rows
        /// built here always carry a question id. rlc_id is not set.
        /// </summary>
        public RespostaLimiteCredito(Int64 _qlc_id, Int32 _rlc_ordem, String _rlc_resposta, SomaSubtrai _rlc_somasubtrai, Decimal _rlc_percentual)
        {
            set_qlcId(_qlc_id);
            set_rlcOrdem(_rlc_ordem);
            set_rlcResposta(_rlc_resposta);
            set_rlcSomaSubtrai(_rlc_somasubtrai);
            set_rlcPercentual(_rlc_percentual);
        }        

        /// <summary>
        /// Implementação da interface ICloneable
        /// </summary>
        /// <returns>Retorna uma cópia do próprio objeto</returns>
        public object Clone()
        {
            // MemberwiseClone is a shallow copy: reference members such as the answer text are
            // shared with the original, not duplicated.
            return MemberwiseClone();
        }

        public void set_rlcId(Int64 rlc_id)
        {
            // Negatives are checked through Guard.ParaValorNegativo after widening to decimal.
            // Zero is not a negative value.
            Guard.ParaValorNegativo((decimal)rlc_id, "O campo ID está inválido!");
            this.rlc_id = rlc_id;
        }

        public void set_qlcId(Int64 qlc_id)
        {
            Guard.ParaValorNegativo((decimal)qlc_id, "O código da questão está inválida");
            this.qlc_id = qlc_id;
        }

        public void set_rlcOrdem(Int32 rlc_ordem)
        {
            Guard.ParaValorNegativo(rlc_ordem, "A ordem está inválida");
            this.rlc_ordem = rlc_ordem;
        }

        public void set_rlcResposta(string resposta)
        {
            Guard.ParaNullOuEmBranco(resposta, "A resposta está inválida!");            
            rlc_resposta = resposta;
        }

        public void set_rlcSomaSubtrai(SomaSubtrai somaSubtrai)
        {
            // The enum is cast to int, checked with Guard.ParaValorNegativo, and stored as that
            // int.
            Guard.ParaValorNegativo((int)somaSubtrai, "Necessário informar se a pergunta é de soma ou subtração");
            rlc_somasubtrai = (int)somaSubtrai;
        }

        public void set_rlcPercentual(Decimal rlc_percentual)
        {
            // The percentage is checked with Guard.ParaValorNegativo. No upper bound is checked,
            // so values above 100 are stored.
            Guard.ParaValorNegativo(rlc_percentual, "O percentual não pode ser negativo");
            this.rlc_percentual = rlc_percentual;
        }
    }
}
