/*
 * Vehicle kinds numbered 1 to 7 with Portuguese display text in Description; with no member at 0,
 * an unset field holds an unnamed value.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum EspecieVeiculo
    {
        [Description("Passageiro")]
        Passageiro = 1,
        [Description("Carga")]
        Carga = 2,
        [Description("Misto")]
        Misto = 3,
        [Description("Corrida")]
        Corrida = 4,
        [Description("Tração")]
        Tracao = 5,
        [Description("Especial")]
        Especial = 6,
        [Description("Coleção")]
        Colecao = 7
    }
}
