/*
 * Customer restriction kinds numbered 1 to 8 with upper-case names: protest, SPC, Serasa, exceeded
 * credit limit, default on payment, judicial, manual and other.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoRestricaoCliente
    {
        [Description("Protesto")]
        PROTESTO = 1,

        [Description("SPC")]
        SPC = 2,

        [Description("Serasa")]
        SERASA = 3,

        [Description("Limite de crédito excedido")]
        LIMITE_CREDITO_EXCEDIDO = 4,

        [Description("Inadimplência")]
        INADIMPLENCIA = 5,

        [Description("Judicial")]
        JUDICIAL = 6,

        [Description("Manual")]
        MANUAL = 7,

        [Description("Outro")]
        OUTRO = 8
    }
}
