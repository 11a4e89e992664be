using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Grupo de retorno da remessa
    /// </summary>
    public enum GrupoRetornoRemessa
    {
        [Description("Liquidada")]
        Liquidada = 1,
        [Description("Erros")]
        Erros = 2,
        [Description("Todos")]
        Todos = 3,
    }
}
