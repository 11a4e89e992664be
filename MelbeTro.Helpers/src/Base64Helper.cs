using System;
using System.Text;

namespace MelbeTro.Helpers
{
    public static class Base64Helper
    {
        /// <summary>The UTF-8 text held in the base64.</summary>
        public static string DecodeFrom64(this string base64)
        {
            if (base64 == null)
                return null;

            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        /// <summary>The base64 of the text's UTF-8 bytes (the inverse of DecodeFrom64).</summary>
        public static string EncodeTo64(this string texto)
        {
            if (texto == null)
                return null;

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(texto));
        }

        /// <summary>The base64 content of a data URL ("data:image/png;base64,AAAA" gives "AAAA"); a bare base64 comes back as it is.</summary>
        public static string GetFileContentFromBase64String(string dataUrl)
        {
            if (dataUrl == null)
                return null;

            var virgula = dataUrl.IndexOf(',');
            return virgula >= 0 ? dataUrl.Substring(virgula + 1) : dataUrl;
        }

        /// <summary>The MIME type of a data URL ("data:image/png;base64,..." gives "image/png"); null when it has none.</summary>
        public static string GetMimeTypeFromBase64String(string dataUrl)
        {
            if (dataUrl == null || !dataUrl.StartsWith("data:"))
                return null;

            var fim = dataUrl.IndexOfAny(new[] { ';', ',' });
            return fim > 5 ? dataUrl.Substring(5, fim - 5) : null;
        }
    }
}
