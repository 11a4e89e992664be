/*
 * Yes/no flag whose zero value, and so its default, is Falso.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum VerdadeiroFalso
    {
        [Description("Não")]         Falso = 0,
        [Description("Sim")]       Verdadeiro = 1,
    }
}
