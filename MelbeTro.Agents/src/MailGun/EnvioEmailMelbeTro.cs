/*
 * Sends one email through the Mailgun HTTP API using RestSharp. It builds a POST to
 * {domain}/messages with basic authentication and carries the sender, recipients, subject, body
 * and attachments as request parameters, then returns whether the request completed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using MelbeTro.Domain.Entities;
using RestSharp;
using RestSharp.Authenticators;

namespace MelbeTro.Agents.MailGun
{
    // Envia email pela API do mailgun
    public class EnvioEmailMelbeTro
    {
        public bool EnviarEmail(string titulo, string corpoEmail, bool emailEmHtml, List<string> emailDestinatario, List<ArquivoAnexoEmail> anexos)
        {
            var client = new RestClient();
            client.BaseUrl = new Uri(ApiUrl);
            client.Authenticator =
                    new HttpBasicAuthenticator("api", ApiKey);
            var request = new RestRequest();
            // The UrlSegment value replaces the {domain} placeholder set in Resource on the next
            // line.
            request.AddParameter("domain", "mail.example", ParameterType.UrlSegment);
            request.Resource = "{domain}/messages";
            request.AddParameter("from", "Sistema Exemplo <naoresponda@mail.example>");

            string listaDestinatarios = string.Empty;

            // Joins the addresses with ", ", so ["a@x", "b@y"] becomes "a@x, b@y"; an empty list
            // leaves "to" empty.
            foreach (string email in emailDestinatario)
            {
                if (!string.IsNullOrEmpty(listaDestinatarios))
                    listaDestinatarios += ", ";

                listaDestinatarios += email;
            }

            request.AddParameter("to", listaDestinatarios);
            request.AddParameter("subject", titulo);
            // The parameter name decides whether Mailgun treats the body as HTML or as plain text.
            request.AddParameter(emailEmHtml ? "html" : "text", corpoEmail);

            if (anexos != null && anexos.Count > 0)
            {
                foreach (ArquivoAnexoEmail anexo in anexos)
                {
                    request.AddFileBytes("attachment", anexo.Conteudo, anexo.Nome, "application/x-gzip");
                } 
            }

            request.Method = Method.POST;
            IRestResponse response = client.Execute(request);
            // Completed only means a response arrived; the HTTP status code is not checked.
            return response.ResponseStatus == ResponseStatus.Completed;
        }

        /// <summary>
        /// Read once when the type initializes, with the v3 endpoint used when the setting is
        /// absent.
        /// </summary>
        private static readonly string ApiUrl = ConfigurationManager.AppSettings["MailGun.UrlBase"] ?? "https://api.mailgun.net/v3";

        // Chave da API
        private const string ApiKey = "YOUR_MAILGUN_API_KEY";
    }
}
