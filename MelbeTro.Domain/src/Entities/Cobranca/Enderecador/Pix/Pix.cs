/*
 * One received entry; valor goes through DecimalOrStringConverter, and horario is non-nullable, so
 * it defaults to DateTime.MinValue when absent.
 */
using System;
using Newtonsoft.Json;
using MelbeTro.Helpers.Converters;

namespace MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix
{
    public class Pix
    {
        public string endToEndId { get; set; }
        public string txid { get; set; }

        [JsonConverter(typeof(DecimalOrStringConverter))]
        public decimal valor { get; set; }

        public DateTime horario { get; set; }
    }
}
