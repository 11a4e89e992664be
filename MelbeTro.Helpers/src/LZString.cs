/*
 * Decodes the base64 form of the lz-string format back into text. decompressFromBase64 maps each
 * input character to its 6-bit index in the alphabet and hands that reader to Descomprimir.
 * Descomprimir pulls bits through the lerBits closure and rebuilds the text with an LZW-style
 * dictionary whose code width grows as entries are added. The closure and the main loop share
 * valor, posicao and indice, so every read advances the same cursor.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MelbeTro.Helpers
{
    /// <summary>
    /// Decompression of the LZ-based "lz-string" format that the web screens use to shrink large
    /// uploads (images) before sending them, in its base64 alphabet form.
    /// </summary>
    public static class LZString
    {
        private const string AlfabetoBase64 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";

        public static string decompressFromBase64(string entrada)
        {
            // Null input gives an empty string while empty input gives null, so callers see the
            // two cases differently.
            if (entrada == null)
                return string.Empty;
            if (entrada.Length == 0)
                return null;

            // 32 is the top bit of a 6-bit group, so each character supplies six bits, read from
            // its highest bit down.
            return Descomprimir(entrada.Length, 32, indice => AlfabetoBase64.IndexOf(entrada[indice]));
        }

        private static string Descomprimir(int tamanho, int valorReinicio, Func<int, int> proximoValor)
        {
            // Codes 0, 1 and 2 are control codes (8-bit literal, 16-bit literal, end of stream),
            // so real entries start at index 3. These placeholders only keep the indices aligned.
            var dicionario = new List<string> { "0", "1", "2" };
            // aumentarEm counts how many more entries fit at width numeroBits. At zero it resets
            // to 2^numeroBits and the width grows by one, e.g. after four entries at 3 bits, eight
            // more follow at 4 bits.
            var aumentarEm = 4;
            var numeroBits = 3;
            var resultado = new StringBuilder();

            var valor = proximoValor(0);
            var posicao = valorReinicio;
            var indice = 1;

            // Reads quantidade bits, and the first bit read becomes the lowest bit of the result,
            // so bits 1 then 0 give 1. When posicao shifts to zero it reloads from the next
            // character, and past the end it feeds zeros.
            Func<int, int> lerBits = quantidade =>
            {
                var bits = 0;
                var potencia = 1;
                var maximo = 1 << quantidade;
                while (potencia != maximo)
                {
                    var bit = valor & posicao;
                    posicao >>= 1;
                    if (posicao == 0)
                    {
                        posicao = valorReinicio;
                        valor = indice < tamanho ? proximoValor(indice) : 0;
                        indice++;
                    }
                    bits |= (bit > 0 ? 1 : 0) * potencia;
                    potencia <<= 1;
                }
                return bits;
            };

            string c;
            // The stream opens with a 2-bit tag: 0 means an 8-bit character, 1 a 16-bit one, and
            // anything else ends decoding with an empty result.
            switch (lerBits(2))
            {
                case 0: c = ((char)lerBits(8)).ToString(); break;
                case 1: c = ((char)lerBits(16)).ToString(); break;
                default: return string.Empty;
            }
            dicionario.Add(c);
            var w = c;
            resultado.Append(c);

            while (true)
            {
                // If the input runs out before the end code, the result is an empty string, not
                // the partial text.
                if (indice > tamanho)
                    return string.Empty;

                var codigo = lerBits(numeroBits);
                switch (codigo)
                {
                    // A literal adds its own dictionary entry and counts against aumentarEm here.
                    // The code then goes on to be emitted like any other entry.
                    case 0:
                        dicionario.Add(((char)lerBits(8)).ToString());
                        codigo = dicionario.Count - 1;
                        aumentarEm--;
                        break;
                    case 1:
                        dicionario.Add(((char)lerBits(16)).ToString());
                        codigo = dicionario.Count - 1;
                        aumentarEm--;
                        break;
                    case 2:
                        return resultado.ToString();
                }

                // This check runs before the lookup so that the next read already uses the widened
                // size.
                if (aumentarEm == 0)
                {
                    aumentarEm = 1 << numeroBits;
                    numeroBits++;
                }

                string entrada;
                // A code equal to the dictionary size refers to the entry being built right now,
                // which is always w plus w's first character. A larger code is invalid and yields
                // null.
                if (codigo < dicionario.Count)
                    entrada = dicionario[codigo];
                else if (codigo == dicionario.Count)
                    entrada = w + w[0];
                else
                    return null;

                resultado.Append(entrada);
                // Each step adds the previous output plus the first character of the current one,
                // e.g. w "ab" followed by entry "c" adds "abc".
                dicionario.Add(w + entrada[0]);
                aumentarEm--;
                w = entrada;

                if (aumentarEm == 0)
                {
                    aumentarEm = 1 << numeroBits;
                    numeroBits++;
                }
            }
        }
    }
}
