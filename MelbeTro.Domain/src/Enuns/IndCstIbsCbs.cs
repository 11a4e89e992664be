/*
 * Flag with NaoExige at 0, the default, and Exige at 1.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndCstIbsCbs
    {
        [Description("Não é Permitido")]
        NaoExige = 0,
        [Description("Exige")]
        Exige = 1,
    }
}
