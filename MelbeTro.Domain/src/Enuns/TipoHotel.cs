/*
 * Lodging kind: hotel (1) or Airbnb (2), each with a label.
 */
using System.ComponentModel;
namespace MelbeTro.Domain.Enuns
{
    public enum TipoHotel
    {
        [Description("Hotel")]
        Hotel = 1,

        [Description("Airbnb")]
        Airbnb = 2
    }
}
