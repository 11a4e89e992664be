using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MelbeTro.Helpers
{
    /// <summary>
    /// Text rules shared by the entities, the services and the printed receipts. The string
    /// methods are also extension methods, so callers write either TextoHelper.X(s) or s.X().
    /// </summary>
    public static class TextoHelper
    {
        /// <summary>Column counts used to line amounts up in printed documents.</summary>
        public enum NumeroColuna
        {
            Cinquenta = 50
        }

        private static readonly CultureInfo CulturaBrasil = new CultureInfo("pt-BR");

        /// <summary>The digits of the text, in order; null when it has none (so a number parsed from it is 0).</summary>
        public static string RetornaNumeros(this string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return null;

            var numeros = new string(texto.Where(char.IsDigit).ToArray());
            return numeros.Length == 0 ? null : numeros;
        }

        /// <summary>The letters of the text, in order (empty when it has none).</summary>
        public static string RetornaLetras(this string texto)
        {
            if (texto == null)
                return null;

            return new string(texto.Where(char.IsLetter).ToArray());
        }

        /// <summary>The letters and digits of the text, in order.</summary>
        public static string RetornaLetrasNumeros(this string texto)
        {
            if (texto == null)
                return null;

            return new string(texto.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>Replaces accented letters by their plain form (á → a, ç → c).</summary>
        public static string RemoverAcentos(this string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto;

            var decomposto = texto.Normalize(NormalizationForm.FormD);
            var resultado = new StringBuilder(decomposto.Length);
            foreach (var c in decomposto)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    resultado.Append(c);
            }
            return resultado.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>Trims the text and turns each run of spaces inside it into a single space.</summary>
        public static string RemoveEspacoInicioFinal(this string texto)
        {
            if (texto == null)
                return null;

            return Regex.Replace(texto.Trim(), @"\s{2,}", " ");
        }

        /// <summary>Keeps letters, digits, spaces and plain punctuation (. , ; : / - ( ) % +); drops every other symbol.</summary>
        public static string RemoverCaracteresEspeciais(this string texto)
        {
            if (texto == null)
                return null;

            return Regex.Replace(texto, @"[^\w\s\.,;:/\-\(\)%\+]|_", "");
        }

        /// <summary>Drops the mask of a document number (points, dashes, slashes, spaces...), keeping letters and digits.</summary>
        public static string RemoverFormatacao(string texto)
        {
            return RetornaLetrasNumeros(texto);
        }

        /// <summary>Removes every occurrence of the character.</summary>
        public static string RemoverCaracteres(string texto, char caractere)
        {
            return texto?.Replace(caractere.ToString(), string.Empty);
        }

        /// <summary>Replaces each line break by the given text.</summary>
        public static string RemoverQuebrasDeLinha(string texto, string substituto = " ")
        {
            if (texto == null)
                return null;

            return texto.Replace("\r\n", substituto).Replace("\n", substituto).Replace("\r", substituto);
        }

        /// <summary>First letter of each word upper case, the rest lower case.</summary>
        public static string TitleCase(this string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto;

            return CulturaBrasil.TextInfo.ToTitleCase(texto.ToLower(CulturaBrasil));
        }

        /// <summary>Doubles single quotes, so the text can stand inside an SQL string literal.</summary>
        public static string SafeSqlLiteral(this string texto)
        {
            return texto?.Replace("'", "''");
        }

        /// <summary>Drops the byte order mark that some XML files carry before the declaration.</summary>
        public static string removerCaractereBoomXML(string xml)
        {
            if (xml == null)
                return null;

            return xml.Replace("\uFEFF", string.Empty).Replace("ï»¿", string.Empty);
        }

        /// <summary>Pads the text with spaces on the right to the given number of columns, cutting what is longer.</summary>
        public static string CompletarTexto(string texto, int colunas)
        {
            texto = texto ?? string.Empty;
            return texto.Length > colunas ? texto.Substring(0, colunas) : texto.PadRight(colunas, ' ');
        }

        public static string CompletarTexto(string texto, NumeroColuna colunas)
        {
            return CompletarTexto(texto, (int)colunas);
        }

        /// <summary>Cuts the text to at most tamanho characters.</summary>
        public static string FixarTamanhoTexto(string texto, int tamanho)
        {
            if (texto == null)
                return null;

            return texto.Length > tamanho ? texto.Substring(0, tamanho) : texto;
        }

        /// <summary>Splits a text (a card receipt) into its lines, numbered from 0.</summary>
        public static Dictionary<int, string> QuebrarLinha(string texto, string separador = "\n")
        {
            var linhas = new Dictionary<int, string>();
            if (texto == null)
                return linhas;

            var partes = texto.Split(new[] { separador }, StringSplitOptions.None);
            for (var i = 0; i < partes.Length; i++)
                linhas.Add(i, partes[i].TrimEnd('\r'));

            return linhas;
        }

        public static string[] ConverterStringParaArray(string texto, char separador)
        {
            return (texto ?? string.Empty).Split(separador);
        }

        /// <summary>Masks a phone number by its digits: (99) 99999-9999, (99) 9999-9999, 99999-9999 or 9999-9999.</summary>
        public static string FormatarTelefone(string telefone)
        {
            var numeros = RetornaNumeros(telefone);
            if (numeros == null)
                return telefone;

            switch (numeros.Length)
            {
                case 11: return string.Format("({0}) {1}-{2}", numeros.Substring(0, 2), numeros.Substring(2, 5), numeros.Substring(7));
                case 10: return string.Format("({0}) {1}-{2}", numeros.Substring(0, 2), numeros.Substring(2, 4), numeros.Substring(6));
                case 9: return numeros.Substring(0, 5) + "-" + numeros.Substring(5);
                case 8: return numeros.Substring(0, 4) + "-" + numeros.Substring(4);
                default: return telefone;
            }
        }

        /// <summary>
        /// Key of a DAV (a document with no fiscal value), laid out like a 44-digit NF-e access key
        /// so that it is read the same way: UF 00, year and month, the issue time (yyyyMMddHHmmss)
        /// where the CNPJ goes, model 00, the series (3), the number (9), emission type 0, a random
        /// code (8) and the modulo-11 check digit.
        /// </summary>
        public static string GerarChaveDAV(long? serie, long? numero)
        {
            var agora = DateTime.Now;
            var codigo = BitConverter.ToUInt32(Guid.NewGuid().ToByteArray(), 0) % 100000000;
            var chave = "00" + agora.ToString("yyMM") + agora.ToString("yyyyMMddHHmmss") + "00"
                + ((serie ?? 0) % 1000).ToString().PadLeft(3, '0')
                + ((numero ?? 0) % 1000000000).ToString().PadLeft(9, '0')
                + "0" + codigo.ToString().PadLeft(8, '0');
            return chave + NFeHelper.CalcularDvChaveAcesso(chave);
        }

        /// <summary>A random password of 8 letters and digits.</summary>
        public static string GerarSenha(int tamanho = 8)
        {
            const string caracteres = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789";
            var bytes = new byte[tamanho];
            using (var gerador = System.Security.Cryptography.RandomNumberGenerator.Create())
                gerador.GetBytes(bytes);

            return new string(bytes.Select(b => caracteres[b % caracteres.Length]).ToArray());
        }

        public static string ReverseString(string texto)
        {
            if (texto == null)
                return null;

            var caracteres = texto.ToCharArray();
            Array.Reverse(caracteres);
            return new string(caracteres);
        }

        /// <summary>What the code holds: 0 nothing, 1 only letters, 2 only digits, 3 letters and digits (or other signs).</summary>
        public static int ContemLetrasENumeros(string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return 0;
            if (texto.All(char.IsDigit))
                return 2;
            if (texto.All(char.IsLetter))
                return 1;
            return 3;
        }

        public static int ToInt(this string texto)
        {
            return string.IsNullOrWhiteSpace(texto) ? 0 : Convert.ToInt32(texto.Trim());
        }

        public static long ToLong(this string texto)
        {
            return string.IsNullOrWhiteSpace(texto) ? 0 : Convert.ToInt64(texto.Trim());
        }
    }
}
