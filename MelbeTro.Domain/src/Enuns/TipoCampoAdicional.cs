/*
 * Numbers the kinds of additional field from 1 to 13 with no gaps, each with its Portuguese
 * display text in a Description attribute.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Starts at 1 and ends with Selecionar at 6, so an unset 0 matches no field type.
    /// </summary>
    public enum TipoCampoAdicional
    {
        [Description("Texto")]
        Texto = 1,

        [Description("Número")]
        Numero = 2,

        [Description("Valor Monetário")]
        ValorMonetario = 3,

        [Description("Data")]
        Data = 4,

        [Description("Marcador")]
        Marcador = 5,

        [Description("Selecionar")]
        Selecionar = 6,
        /// <summary>
        /// Selecionar is followed by seven more field types, numbered 7 to 13.
        /// </summary>
        [Description("Link")]
        Link = 7,
        [Description("Identificação")]
        Identificacao = 8,
        [Description("CNPJ/CPF")]
        CNPJCPF = 9,
        [Description("Conteúdo")]
        Conteudo = 10,
        /// <summary>
        /// MemoTextoData shows the label Texto longo, so its display text differs from its member
        /// name.
        /// </summary>
        [Description("Texto longo")]
        MemoTextoData = 11,
        [Description("E-mail")]
        Email = 12,
        [Description("Tabela de estoque")]
        TABELAESTOQUE = 13
    }
}
