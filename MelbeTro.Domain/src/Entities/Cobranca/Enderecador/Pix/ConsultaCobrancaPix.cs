/*
 * Extends CobrancaPix with the pix array, which stays null when the JSON omits it.
 */
using Newtonsoft.Json;

namespace MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix
{
    public class ConsultaCobrancaPix : CobrancaPix
    {
        public Pix[] pix { get; set; }
    }
}
