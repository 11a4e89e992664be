using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

// The callers name this class as MelbeTro.Domain.Services.FuncoesXml (written out in full in
// several files, and found through that namespace in others), so it is declared there, although
// it ships in the helpers library with the other shared functions.
namespace MelbeTro.Domain.Services
{
    /// <summary>Class to XML text and back (XmlSerializer), and the check of an XML's digital signature.</summary>
    public static class FuncoesXml
    {
        /// <summary>
        /// The object as XML text: UTF-8, no declaration, no xsi/xsd prefixes, and the root's
        /// namespace (the NF-e one) as the default namespace, with no prefix.
        /// </summary>
        public static string ClasseParaXmlString<T>(this T objeto)
        {
            var tipo = objeto.GetType();
            var serializador = new XmlSerializer(tipo);
            var raiz = (XmlRootAttribute)System.Attribute.GetCustomAttribute(tipo, typeof(XmlRootAttribute));
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, raiz?.Namespace ?? string.Empty);

            var configuracao = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false) };
            using (var memoria = new MemoryStream())
            {
                using (var escritor = XmlWriter.Create(memoria, configuracao))
                    serializador.Serialize(escritor, objeto, namespaces);
                return Encoding.UTF8.GetString(memoria.ToArray());
            }
        }

        /// <summary>The object read from its XML text.</summary>
        public static T XmlStringParaClasse<T>(this string xml) where T : class
        {
            var serializador = new XmlSerializer(typeof(T));
            using (var leitor = new StringReader(xml))
                return (T)serializador.Deserialize(leitor);
        }

        /// <summary>
        /// True when the XML carries an XML-DSig signature and every signature checks against the
        /// certificate it holds (the digest of the signed element and the signature value); false
        /// when there is none or one fails.
        /// </summary>
        public static bool ValidarAssinaturaXml(string xml)
        {
            var documento = new XmlDocument { PreserveWhitespace = true };
            documento.LoadXml(xml);

            var assinaturas = documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (assinaturas.Count == 0)
                return false;

            foreach (XmlElement assinatura in assinaturas)
            {
                var signedXml = new SignedXml(assinatura.ParentNode as XmlElement ?? documento.DocumentElement);
                signedXml.LoadXml(assinatura);

                var certificado = signedXml.KeyInfo?.OfType<KeyInfoX509Data>()
                    .SelectMany(k => k.Certificates.Cast<X509Certificate2>()).FirstOrDefault();

                var valida = certificado != null ? signedXml.CheckSignature(certificado, true) : signedXml.CheckSignature();
                if (!valida)
                    return false;
            }
            return true;
        }
    }
}
