/*
 * Numbers the certificate kinds 0 to 4, each with its display text in a Description attribute;
 * only A3 is not an A1 variant.
 */
using System.Security.Cryptography;
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns.Cobranca
{
    public enum TipoCertificado
    {
        [Description("Certificado A1")]
        A1Repositorio = 0,
        [Description("Certificado A1 em arquivo")]
        A1Arquivo = 1,
        [Description("Certificado A3")]
        A3 = 2,
        [Description("Certificado A1 em byte array")]
        A1ByteArray = 3,
        [Description("Certificado A1 automático")]
        A1Automatico = 4,
    }
}
