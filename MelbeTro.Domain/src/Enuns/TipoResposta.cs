/*
 * Answer kinds numbered 1 to 3: free text, predefined, or multiple answers in columns.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoResposta
    {
        [Description("Texto")]
        Texto = 1,
        [Description("Predefinido")]
        Predefinido = 2,
        [Description("Múltiplas respostas de forma colunar")]
        Multiplas_Respostas_de_forma_colunar = 3
    }
}
