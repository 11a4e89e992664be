/*
 * Builds a SOAP 1.2 envelope as text around one message, posts it over HTTP with the operation
 * named in the content type's action, and parses the reply. Execute and ExecuteZip only choose the
 * Body element name and its content; Enviar does the rest. Enviar records both envelopes on the
 * instance, so after a call EnvelopeRecebido holds the raw reply even when a Fault raised an
 * exception.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace MelbeTro.Agents.NFe.WSDL
{
    /// <summary>
    /// Cliente SOAP 1.2 de um web service da NF-e: põe a mensagem em nfeDadosMsg (ou, compactada,
    /// em nfeDadosMsgZip), o cabeçalho nfeCabecMsg no Header, autentica com o certificado do
    /// emitente e devolve o conteúdo do Body da resposta.
    /// </summary>
    public class NfeServicoSoap : INfeServicoAutorizacao
    {
        private const string Soap12 = "http://www.w3.org/2003/05/soap-envelope";
        private readonly string _url;
        private readonly string _namespaceWsdl;
        private readonly string _metodo;
        private readonly X509Certificate2 _certificado;
        private readonly int _timeOut;

        /// <param name="servicoWsdl">Nome do serviço no WSDL, e.g. NFeStatusServico4.</param>
        /// <param name="metodo">Operação, e.g. nfeStatusServicoNF.</param>
        public NfeServicoSoap(string url, string servicoWsdl, string metodo, X509Certificate2 certificado, int timeOut)
        {
            _url = url;
            // This one namespace is used for the header element, the Body wrapper and the action.
            _namespaceWsdl = "http://www.portalfiscal.inf.br/nfe/wsdl/" + servicoWsdl;
            _metodo = metodo;
            _certificado = certificado;
            _timeOut = timeOut;
        }

        public nfeCabecMsg nfeCabecMsg { get; set; }

        /// <summary>O último envelope enviado e o último recebido, inteiros.</summary>
        public string EnvelopeEnviado { get; private set; }
        public string EnvelopeRecebido { get; private set; }

        public XmlNode Execute(XmlNode nfeDadosMsg)
        {
            return Enviar("nfeDadosMsg", nfeDadosMsg.OuterXml);
        }

        public XmlNode ExecuteZip(string nfeDadosMsgZip)
        {
            return Enviar("nfeDadosMsgZip", nfeDadosMsgZip);
        }

        private XmlNode Enviar(string elementoDados, string conteudo)
        {
            var envelope = new StringBuilder();
            envelope.Append("<soap12:Envelope xmlns:soap12=\"" + Soap12 + "\">");
            // The header is left out when nfeCabecMsg is null; its values go in as plain text, so
            // they must not contain markup.
            if (nfeCabecMsg != null)
                envelope.Append("<soap12:Header><nfeCabecMsg xmlns=\"" + _namespaceWsdl + "\"><cUF>" + nfeCabecMsg.cUF
                    + "</cUF><versaoDados>" + nfeCabecMsg.versaoDados + "</versaoDados></nfeCabecMsg></soap12:Header>");
            // conteudo is appended as it is: the XML from Execute or the base64 text from
            // ExecuteZip.
            envelope.Append("<soap12:Body><" + elementoDados + " xmlns=\"" + _namespaceWsdl + "\">" + conteudo + "</" + elementoDados + "></soap12:Body>");
            envelope.Append("</soap12:Envelope>");
            EnvelopeEnviado = envelope.ToString();

            var requisicao = (HttpWebRequest)WebRequest.Create(_url);
            requisicao.Method = "POST";
            requisicao.ContentType = "application/soap+xml; charset=utf-8; action=\"" + _namespaceWsdl + "/" + _metodo + "\"";
            // Zero or a negative value means the default of 30000 ms.
            requisicao.Timeout = _timeOut > 0 ? _timeOut : 30000;
            // The certificate is offered for TLS client authentication; without one the request
            // goes out without it.
            if (_certificado != null)
                requisicao.ClientCertificates.Add(_certificado);

            var bytes = Encoding.UTF8.GetBytes(EnvelopeEnviado);
            requisicao.ContentLength = bytes.Length;
            using (var corpo = requisicao.GetRequestStream())
                corpo.Write(bytes, 0, bytes.Length);

            HttpWebResponse resposta;
            try
            {
                // Errors that carry no response, such as a timeout, are not caught and propagate
                // as WebException.
                resposta = (HttpWebResponse)requisicao.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // Uma falha SOAP vem com status 500 e o envelope com o Fault no corpo.
                resposta = (HttpWebResponse)ex.Response;
            }

            // The reply is decoded as UTF-8 whatever charset it declares.
            using (resposta)
            using (var leitor = new StreamReader(resposta.GetResponseStream(), Encoding.UTF8))
                EnvelopeRecebido = leitor.ReadToEnd();

            var documento = new XmlDocument();
            // Loaded without PreserveWhitespace, so whitespace between elements is dropped and the
            // Body's FirstChild is an element when the Body has one.
            documento.LoadXml(EnvelopeRecebido);
            var gerenciador = new XmlNamespaceManager(documento.NameTable);
            gerenciador.AddNamespace("soap12", Soap12);
            // A Fault anywhere in the reply becomes an exception with its text, after
            // EnvelopeRecebido has been set.
            var fault = documento.SelectSingleNode("//soap12:Fault", gerenciador);
            if (fault != null)
                throw new Exception("Falha no serviço " + _url + ": " + fault.InnerText);

            var body = documento.SelectSingleNode("//soap12:Body", gerenciador);
            if (body == null || body.FirstChild == null)
                throw new Exception("Resposta sem conteúdo do serviço " + _url);
            // Only the first child is returned; ServicosNFe searches inside it for the NF-e
            // element.
            return body.FirstChild;
        }
    }
}
