/*
 * Filter for active records: zero applies no filter, 1 keeps active ones, 2 keeps inactive ones.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum ApenasAtivos
    {
        [Description("Todos")]
        Todos = 0,
        [Description("Ativos")]
        Ativo = 1,
        [Description("Inativos")]
        Inativo = 2
    }
}
