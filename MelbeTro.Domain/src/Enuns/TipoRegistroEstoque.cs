/*
 * Numbers stock record types from 0 to 6 with no gaps, each with its Portuguese display text in a
 * Description attribute.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Entrada is 0, so an unset stock record type reads as Entrada.
    /// </summary>
    public enum TipoRegistroEstoque
    {
        [Description("Registro de Entrada")]
        Entrada = 0,

        [Description("Registro de Saída")]
        Saida = 1,

        [Description("Registro de Inventário")]
        Inventario = 2,

        [Description("Registro de Estoque Inicial")]
        EstoqueInicial = 3,
        [Description("Registro de Controle de Estoque")]
        ControleEstoque = 4,
        [Description("Zeramento de Estoque no Período")]
        ZeramentoEstoquePeriodo = 5,
        /// <summary>
        /// The member informado is written in lower case, yet its display text is Registro de Custo
        /// Informado.
        /// </summary>
        [Description("Registro de Custo Informado")]
        informado = 6
    }
}
