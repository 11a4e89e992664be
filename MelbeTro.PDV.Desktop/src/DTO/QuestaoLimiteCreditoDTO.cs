/*
 * Extends the QuestaoLimiteCredito entity with a RespostaLimiteCredito list, which starts null
 * because no constructor sets it.
 */
using MelbeTro.Data.Local.Entidades;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class QuestaoLimiteCreditoDTO : QuestaoLimiteCredito
    {
        public List<RespostaLimiteCredito> RespostasLimiteCredito { get; set; }
    }
}
