/*
 * Payment-link integrations, numbered 1 to 3, each with a display label in its Description.
 */
using System.ComponentModel;

namespace Allalor.Gestor.Domain.Enuns
{
    public enum IntegracaoLinkPagamento
    {
        [Description("eSitef")] ESitef = 1,
        [Description("Get Net")] GetNet = 2,
        [Description("Cielo")] Cielo = 3
    }
}
