/*
 * Restaurant styles numbered 1 to 12 in consecutive order. Each has a Portuguese label in its
 * Description attribute, which is the text to show rather than the member name. No member is 0, so
 * an unset value matches none.
 */
using System.ComponentModel;
namespace MelbeTro.Domain.Enuns
{
    public enum TipoRestaurante
    {
        [Description("Bistrô")]
        Bistro = 1,

        [Description("Bufê")]
        Bufe = 2,

        [Description("Café, Cafeteria ou Coffe Shoop")]
        Cafe = 3,

        [Description("Cantina")]
        Cantina = 4,

        [Description("Estilo Familiar")]
        Familiar = 5,
        [Description("Fast Food")]
        Fast_Food = 6,

        [Description("Hamburgueria")]
        Hamburgueria = 7,

        [Description("Popular")]
        Popular = 8,

        [Description("Pub")]
        Pubg = 9,

        [Description("Rápido e Casual")]
        Casual = 10,

        [Description("Típico")]
        Tipico = 11,

        [Description("Tradicional")]
        Tradicional = 12
    }
}
