/*
 * Pairs one QuestaoLimiteCredito with one RespostaLimiteCredito; both start null.
 */
using MelbeTro.Data.Local.Entidades;


namespace MelbeTro.PDV.Desktop.DTO
{
    public class QuestionarioDTO
    {
        public QuestaoLimiteCredito pergunta { get; set; }
        public RespostaLimiteCredito resposta { get; set; }
    }
}
