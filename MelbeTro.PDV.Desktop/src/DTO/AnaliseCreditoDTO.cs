/*
 * Credit-analysis input: two optional incomes, where null means not given rather than zero, plus a
 * questionnaire.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class AnaliseCreditoDTO
    {
        public decimal? pef_renda { get; set; }
        public decimal? pef_rendaconjuge { get; set; }

        public List<QuestionarioDTO> questionario { get; set; }
    }
}
