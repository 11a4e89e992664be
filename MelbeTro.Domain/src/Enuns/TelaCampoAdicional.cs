/*
 * Screens that can hold additional fields, numbered 1 to 6; no member is 0, so an unset value
 * names no screen.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TelaCampoAdicional
    {
        [Description("Cliente")]
        Cliente = 1,

        [Description("Fornecedor")]
        Fornecedor = 2,

        [Description("Transportador")]
        Transportador = 3,

        [Description("Vendedor")]
        Vendedor = 4,

        [Description("Funcionario")]
        Funcionario = 5,

        [Description("Produto")]
        Produto = 6
    }
}
