/*
 * TEF provider: Sitef (0, the default) or Auttar (1).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoTEF
    {
        [Description("Sitef")]
        Sitef = 0,

        [Description("Auttar")]
        Auttar = 1
    }
}
