/*
 * File purpose: original submission (0) or replacement (1), so an unset value reads as the
 * original.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndCodFinalidadeArquivo
    {
        [Description("Remessa de Arquivo Original")]
        RemessaArquivoOriginal = 0,
        [Description("Remessa de Arquivo Substituto")]
        RemessaArquivoSubstituto = 1,
    }
}
