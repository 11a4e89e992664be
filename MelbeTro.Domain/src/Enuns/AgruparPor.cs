/*
 * Grouping choices with implicit values 0 to 3, from CampoAdicional to Marca; reordering the
 * members changes their numbers.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum AgruparPor
    {
        [Description("Campo Adicional")]
        CampoAdicional,
        [Description("Grupo")]
        Grupo,
        [Description("Grupo e Subgrupo")]
        Subgrupo,
        [Description("Marca")]
        Marca
    }
}
