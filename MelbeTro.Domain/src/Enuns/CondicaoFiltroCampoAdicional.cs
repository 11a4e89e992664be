/*
 * Comparison conditions for filtering additional fields, numbered implicitly from 0 (Igual) to 9
 * (NaoPossuiValor).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum CondicaoFiltroCampoAdicional
    {
        [Description("Igual")]
        Igual,
        [Description("Maior que")]
        MaiorQue,
        [Description("Menor que")]
        MenorQue,
        [Description("Maior que ou igual a")]
        MaiorQueOuIgualA,
        [Description("Menor que ou igual a")]
        MenorQueOuIgualA,
        [Description("Diferente de")]
        DiferenteDe,
        [Description("Inicia com")]
        IniciaCom,
        [Description("Termina com")]
        TerminaCom,
        [Description("Contem em alguma parte")]
        ContemEmAlgumaParte,
        /// <summary>
        /// No member has an explicit value, so inserting a member before this one shifts every
        /// later number.
        /// </summary>
        [Description("Não possui valor")]
        NaoPossuiValor
    }
}
