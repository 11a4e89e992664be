/*
 * Basis for an ABC curve: quantity, sale value or profit margin, numbered 0 to 2.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoCurvaABC
    {
        [Description("Quantidade")]
        Quantidade = 0,

        [Description("Valor de Venda")]
        ValorVenda = 1,

        [Description("Margem de Lucratividade")]
        Margem = 2
    }
}
