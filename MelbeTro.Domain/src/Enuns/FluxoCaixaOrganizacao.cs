/*
 * Chooses how a cash-flow summary is grouped: by location (1), by category (2) or by management
 * account (3).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum FluxoCaixaOrganizacao
    {
        [Description("Resumo por Local")]
        PorLocal = 1,
        [Description("Resumo por Categoria")]
        PorCategoria = 2,
        [Description("Resumo por Conta Gerencial")]
        PorContaGerencial = 3,
    }
}
