/*
 * Classifies an entry as expense (1) or revenue (2). There is no zero member.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum ReceitaDespesa
    {
        [Description("Despesa")]
        Despesa = 1,
        [Description("Receita")]
        Receita = 2
    }
}
