/*
 * Amounts go through DecimalOrStringConverter. Only final can be null, because original is
 * non-nullable, and modalidadeAlteracao defaults to 0 when absent.
 */
using System;
using Newtonsoft.Json;
using MelbeTro.Helpers.Converters;

namespace MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix
{
    public class Valor
    {
        [JsonConverter(typeof(DecimalOrStringConverter))]
        public decimal original { get; set; }

        [JsonConverter(typeof(DecimalOrStringConverter))]
        public decimal? final { get; set; }
        public Int32 modalidadeAlteracao { get; set; }
    }
}
