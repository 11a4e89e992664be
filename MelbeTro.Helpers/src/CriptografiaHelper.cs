using System.Security.Cryptography;
using System.Text;

namespace MelbeTro.Helpers
{
    public static class CriptografiaHelper
    {
        /// <summary>SHA-1 of the UTF-8 text, as 40 lower-case hexadecimal digits (how passwords are stored).</summary>
        public static string Sha1(string texto)
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(texto ?? string.Empty));
                var resultado = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    resultado.Append(b.ToString("x2"));
                return resultado.ToString();
            }
        }
    }
}
