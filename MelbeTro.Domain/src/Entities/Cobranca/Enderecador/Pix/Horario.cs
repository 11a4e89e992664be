/*
 * Holds one timestamp; since it is not nullable, an absent value leaves DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;
using MelbeTro.Helpers.Converters;

namespace MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix
{
    public class Horario
    {
        public DateTime Solicitacao { get; set; }
    }
}
