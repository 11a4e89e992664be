/*
 * Point-of-sale kind: desktop (0, the default) or web (1).
 */
using System.ComponentModel;
namespace MelbeTro.Domain.Enuns
{
    public enum TipoPdv
    {
        [Description("Pdv Desktop")]
        pdvDesktop = 0,

        [Description("Pdv Web")]
        pdvWeb = 1
    }
}
