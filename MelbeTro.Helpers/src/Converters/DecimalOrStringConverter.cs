using System;
using System.Globalization;
using Newtonsoft.Json;

namespace MelbeTro.Helpers.Converters
{
    /// <summary>
    /// Amounts of the PIX API: read from a JSON number or a string ("10.50"), written as a string
    /// with two decimals and a point, the form the API expects.
    /// </summary>
    public class DecimalOrStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(decimal) || objectType == typeof(decimal?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null || (reader.TokenType == JsonToken.String && string.IsNullOrWhiteSpace((string)reader.Value)))
            {
                if (objectType == typeof(decimal?))
                    return null;
                return 0m;
            }

            if (reader.TokenType == JsonToken.String)
                return decimal.Parse((string)reader.Value, NumberStyles.Number, CultureInfo.InvariantCulture);

            return Convert.ToDecimal(reader.Value, CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(((decimal)value).ToString("0.00", CultureInfo.InvariantCulture));
        }
    }
}
