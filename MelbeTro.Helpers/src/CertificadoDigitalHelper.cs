using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace MelbeTro.Helpers
{
    public static class CertificadoDigitalHelper
    {
        /// <summary>
        /// True when the e-CNPJ certificate belongs to the company or to its head office: the
        /// CNPJ in the certificate's subject ("CN=NAME:99999999000199") has the same root (the
        /// first 8 digits) as the given one.
        /// </summary>
        public static bool VerificaCnpjCertificado(string cnpj, X509Certificate2 certificado)
        {
            var numeros = TextoHelper.RetornaNumeros(cnpj);
            if (numeros == null || numeros.Length != 14 || certificado == null)
                return false;

            foreach (Match cnpjCertificado in Regex.Matches(certificado.Subject, @"(?<!\d)\d{14}(?!\d)"))
            {
                if (cnpjCertificado.Value.Substring(0, 8) == numeros.Substring(0, 8))
                    return true;
            }
            return false;
        }
    }
}
