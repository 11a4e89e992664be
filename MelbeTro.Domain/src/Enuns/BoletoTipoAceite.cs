/*
 * Values are character codes, so casting back to char gives 'A' (65) for Aceite or 'N' (78) for
 * NaoAceite.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoTipoAceite
    {
        [Description("A - Aceite")]
        Aceite = (int)'A',
        [Description("N - Não Aceite")]
        NaoAceite = (int)'N'
    }
}
