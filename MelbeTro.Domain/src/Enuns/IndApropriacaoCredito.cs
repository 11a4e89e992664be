/*
 * Credit appropriation method: direct (1) or proportional apportionment (2), with display text in
 * Description.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndApropriacaoCredito
    {
        [Description("Apropriação Direta")]
        apropriacaoDireta = 1,
        [Description("Rateio Proporcional")]
        rateioProporcional = 2
    }
}
