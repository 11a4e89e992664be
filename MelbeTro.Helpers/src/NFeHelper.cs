using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace MelbeTro.Helpers
{
    /// <summary>
    /// The XML of a fiscal document as stored: UTF-8 text compressed with gzip. The ERP keeps the
    /// bytes (MongoDB byte[] fields) and the PDV keeps them as base64 text (SQLite text column),
    /// so the value converts to either form.
    /// </summary>
    public struct XmlCompactado
    {
        private readonly byte[] _dados;

        public XmlCompactado(byte[] dados)
        {
            _dados = dados;
        }

        public static implicit operator byte[](XmlCompactado xml)
        {
            return xml._dados;
        }

        public static implicit operator string(XmlCompactado xml)
        {
            return xml._dados == null ? null : Convert.ToBase64String(xml._dados);
        }

        public override string ToString()
        {
            return (string)this;
        }
    }

    public static class NFeHelper
    {
        /// <summary>Compresses the XML text with gzip.</summary>
        public static XmlCompactado Zip(this string texto)
        {
            if (texto == null)
                return new XmlCompactado(null);

            var bytes = Encoding.UTF8.GetBytes(texto);
            using (var saida = new MemoryStream())
            {
                using (var gzip = new GZipStream(saida, CompressionMode.Compress))
                    gzip.Write(bytes, 0, bytes.Length);
                return new XmlCompactado(saida.ToArray());
            }
        }

        /// <summary>The XML text back from the gzip bytes.</summary>
        public static string Unzip(byte[] dados)
        {
            if (dados == null)
                return null;

            using (var entrada = new GZipStream(new MemoryStream(dados), CompressionMode.Decompress))
            using (var leitor = new StreamReader(entrada, Encoding.UTF8))
                return leitor.ReadToEnd();
        }

        /// <summary>The XML text back from the base64 of the gzip bytes.</summary>
        public static string Unzip(this string base64)
        {
            if (base64 == null)
                return null;

            return Unzip(Convert.FromBase64String(base64));
        }

        public static string Unzip(XmlCompactado xml)
        {
            return Unzip((byte[])xml);
        }

        /// <summary>The document number (nNF, positions 26 to 34) of a 44-digit access key, without leading zeros.</summary>
        public static string RetornaNumeroDocFiscalChaveAcesso(string chaveAcesso)
        {
            var chave = DFeHelper.ExtrairChaveAcesso(chaveAcesso);
            return Convert.ToInt64(chave.Substring(25, 9)).ToString();
        }

        /// <summary>Modulo-11 check digit of the first 43 digits of an access key (weights 2 to 9 from the right).</summary>
        public static int CalcularDvChaveAcesso(string chave43)
        {
            var soma = 0;
            var peso = 2;
            for (var i = chave43.Length - 1; i >= 0; i--)
            {
                soma += (chave43[i] - '0') * peso;
                peso = peso == 9 ? 2 : peso + 1;
            }
            var resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }
    }
}
