/*
 * Help-desk classifications numbered 1 to 5 with NaoEspecificado last at 5 and not at 0, so
 * default(ClassificacaoHelpDesk) is 0 and matches no member.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum ClassificacaoHelpDesk
    {
        [Description("Dúvida")]
        Duvida = 1,
        [Description("Incidente")]
        Incidente = 2,
        [Description("Problema")]
        Problema = 3,
        [Description("Sugestão")]
        Sugestao = 4,
        [Description("Não Especificado")]
        NaoEspecificado = 5
    }
}
