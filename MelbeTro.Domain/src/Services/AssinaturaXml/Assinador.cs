/*
 * Produces digital signatures with the private key of an X509 certificate. ObterAssinatura
 * serializes an object to XML, signs the element whose Id matches id with an enveloped signature
 * and canonicalization, and maps the resulting Signature element back to the Signature class.
 * ObterAssinaturaPkcs1 signs a UTF-8 string with RSA and returns Base64 text.
 */
using Signature = MelbeTro.Domain.Entities.NFe.Assinatura.Signature;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;


namespace MelbeTro.Domain.Services.AssinaturaXml
{
    public static  class Assinador
    {
        public static Signature ObterAssinatura<T>(T objeto, string id, X509Certificate2 certificado) where T : class
        {
            if (id == null)
                throw new System.Exception("Não é possível assinar um objeto evento sem sua respectiva Id!");

            var xml = FuncoesXml.ClasseParaXmlString(objeto);

            var xmlDoc = new XmlDocument { PreserveWhitespace = true };

            xmlDoc.LoadXml(xml);

            var signedXml = new SignedXml(xmlDoc) { SigningKey = certificado.PrivateKey };

            // The "#" prefix makes this a same-document reference to the element carrying that Id,
            // so the id must exist in the serialized XML for ComputeSignature to succeed.
            var reference = new Reference { Uri = "#" + id };

            var env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            var c14 = new XmlDsigC14NTransform();
            reference.AddTransform(c14);

            signedXml.AddReference(reference);

            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificado));

            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();
            return FuncoesXml.XmlStringParaClasse<Signature>(signedXml.GetXml().OuterXml);
        }

        public static string ObterAssinaturaPkcs1(X509Certificate2 certificado, string dados)
        {
            using (var rsa = certificado.GetRSAPrivateKey())
            {
                var data = Encoding.UTF8.GetBytes(dados);

                // Uses a SHA-1 digest with PKCS#1 v1.5 padding; the result is the Base64 text of
                // the raw signature bytes.
                return System.Convert.ToBase64String(rsa.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            }
        }
    }
}
