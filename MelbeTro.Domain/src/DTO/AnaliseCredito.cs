/*
 * Groups two incomes and a questionnaire of question and answer pairs; each answer carries a
 * SomaSubtrai value and a percentage, but nothing here combines them with the incomes.
 */
using MelbeTro.Domain.Enuns;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class AnaliseCredito
    {
        public decimal pef_rendaconjuge { get; set; }

        public decimal pef_renda { get; set; }

        public List<Questionario> questionario { get; set; }
    }

    public class Questionario
    {
        public Pergunta pergunta { get; set; }

        public Resposta resposta { get; set; }
    }

    public class Pergunta
    {
        public int qlc_tiporesposta { get; set; }
    }

    public class Resposta
    {
        public SomaSubtrai rlc_somasubtrai { get; set; }

        public decimal rlc_percentual { get; set; }
    }
}
