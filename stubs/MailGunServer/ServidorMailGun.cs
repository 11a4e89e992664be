// Stand-in for the MailGun HTTP API: POST <prefixo><domínio>/messages with HTTP Basic user "api", as a form
// (urlencoded, or multipart with "attachment" files), fields from, to (comma-separated), subject and text or html.
// Each message accepted is kept in memory (Mensagens) and, when a folder is given, written there as <id>.eml with
// its attachments beside it; the answer is MailGun's: 200 {"id", "message"}, or 400/401 with {"message"}.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Stubs.Comum;

namespace MailGunServer
{
    public class ServidorMailGun : IDisposable
    {
        private readonly ServidorHttp _http;
        private readonly string _pasta;
        private readonly List<Mensagem> _mensagens = new List<Mensagem>();

        public class Anexo
        {
            public string Nome, Tipo;
            public byte[] Conteudo;
        }

        public class Mensagem
        {
            public string Id, Dominio, De, Assunto, Texto, Html;
            public List<string> Para = new List<string>();
            public List<Anexo> Anexos = new List<Anexo>();
        }

        /// <param name="prefixo">e.g. http://127.0.0.1:8092/v3/</param>
        /// <param name="pasta">where each message is written, or null to keep them in memory only</param>
        public ServidorMailGun(string prefixo, string pasta = null)
        {
            _http = new ServidorHttp(prefixo.EndsWith("/") ? prefixo : prefixo + "/", "application/json", Processar, ex => Json("message", ex.Message));
            _pasta = pasta;
            if (_pasta != null)
                Directory.CreateDirectory(_pasta);
        }

        /// <summary>As mensagens aceitas, na ordem de chegada.</summary>
        public List<Mensagem> Mensagens
        {
            get { lock (_mensagens) return _mensagens.ToList(); }
        }

        public void Iniciar()
        {
            _http.Iniciar();
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        private int Processar(HttpListenerRequest requisicao, out string resposta)
        {
            var rota = Regex.Match(requisicao.Url.AbsolutePath, @"/([^/]+)/messages/?$");
            if (requisicao.HttpMethod != "POST" || !rota.Success)
            {
                resposta = Json("message", "Not Found");
                return 404;
            }
            var autorizacao = requisicao.Headers["Authorization"] ?? "";
            // Only the user name "api" is checked, and any key after it is accepted; MailGun
            // answers 401 to a wrong API key.
            if (!autorizacao.StartsWith("Basic ") || !Encoding.UTF8.GetString(Convert.FromBase64String(autorizacao.Substring(6))).StartsWith("api:"))
            {
                resposta = Json("message", "Forbidden");
                return 401;
            }

            byte[] corpo;
            using (var memoria = new MemoryStream())
            {
                requisicao.InputStream.CopyTo(memoria);
                corpo = memoria.ToArray();
            }
            var campos = new NameValueCollection();
            // Any domain in the path is accepted here; MailGun answers 404 for a domain the
            // account does not have.
            var mensagem = new Mensagem { Dominio = rota.Groups[1].Value };
            var tipo = requisicao.ContentType ?? "";
            if (tipo.StartsWith("multipart/form-data"))
                LerMultipart(corpo, tipo, campos, mensagem.Anexos);
            else
                LerFormulario(Encoding.UTF8.GetString(corpo), campos);

            // Only from, to, subject, text and html are read. Other MailGun fields, such as cc and
            // bcc, are accepted and ignored, whereas MailGun sends to them.
            foreach (var obrigatorio in new[] { "from", "to", "subject" })
                if (string.IsNullOrWhiteSpace(campos[obrigatorio]))
                {
                    resposta = Json("message", "'" + obrigatorio + "' parameter is missing");
                    return 400;
                }
            if (campos["text"] == null && campos["html"] == null)
            {
                resposta = Json("message", "Need at least one of 'text' or 'html' parameters specified");
                return 400;
            }

            mensagem.De = campos["from"];
            // Addresses are split on commas and trimmed but never checked for form, so "x" is
            // taken as a recipient; MailGun answers 400 to an address it cannot parse.
            mensagem.Para = campos.GetValues("to").SelectMany(t => t.Split(',')).Select(t => t.Trim()).Where(t => t != "").ToList();
            if (mensagem.Para.Count == 0)
            {
                resposta = Json("message", "'to' parameter is not a valid address. please check documentation");
                return 400;
            }
            mensagem.Assunto = campos["subject"];
            mensagem.Texto = campos["text"];
            mensagem.Html = campos["html"];
            mensagem.Id = "<" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "." + Guid.NewGuid().ToString("N") + "@" + mensagem.Dominio + ">";

            lock (_mensagens)
                _mensagens.Add(mensagem);
            // Nothing is sent. The message stays only in Mensagens and, when a folder is given, on
            // disk, whereas MailGun queues it for delivery.
            if (_pasta != null)
                Gravar(mensagem);

            resposta = "{\"id\":\"" + mensagem.Id + "\",\"message\":\"Queued. Thank you.\"}";
            return 200;
        }

        /// <summary>
        /// Lê um corpo multipart/form-data: os campos de texto vão para campos e as partes "attachment"
        /// (com filename) para anexos. O corpo é lido como Latin-1, que guarda cada byte num caractere.
        /// </summary>
        private static void LerMultipart(byte[] corpo, string tipo, NameValueCollection campos, List<Anexo> anexos)
        {
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var limite = "--" + Regex.Match(tipo, "boundary=\"?([^\";]+)\"?").Groups[1].Value;
            foreach (var parte in latin1.GetString(corpo).Split(new[] { limite }, StringSplitOptions.None))
            {
                var fimCabecalho = parte.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (fimCabecalho < 0)
                    continue;
                var cabecalho = parte.Substring(0, fimCabecalho);
                var conteudo = parte.Substring(fimCabecalho + 4);
                if (conteudo.EndsWith("\r\n"))
                    conteudo = conteudo.Substring(0, conteudo.Length - 2);
                var nome = Regex.Match(cabecalho, "name=\"([^\"]*)\"").Groups[1].Value;
                var arquivo = Regex.Match(cabecalho, "filename=\"([^\"]*)\"");
                // Any part with a filename becomes an attachment whatever its field name, so an
                // "inline" part is kept as a plain attachment here; MailGun sends inline parts as
                // inline.
                if (arquivo.Success)
                    anexos.Add(new Anexo
                    {
                        Nome = Encoding.UTF8.GetString(latin1.GetBytes(arquivo.Groups[1].Value)),
                        Tipo = Regex.Match(cabecalho, @"Content-Type:\s*([^\r\n]+)", RegexOptions.IgnoreCase).Groups[1].Value,
                        Conteudo = latin1.GetBytes(conteudo)
                    });
                else
                    campos.Add(nome, Encoding.UTF8.GetString(latin1.GetBytes(conteudo)));
            }
        }

        /// <summary>
        /// Lê um corpo application/x-www-form-urlencoded. (HttpUtility não serve: sob o Mono ele troca a configuração
        /// do processo pela de uma aplicação web, e as appSettings de quem roda junto somem.)
        /// </summary>
        private static void LerFormulario(string corpo, NameValueCollection campos)
        {
            foreach (var par in corpo.Split('&').Where(p => p != ""))
            {
                var igual = par.IndexOf('=');
                var nome = igual < 0 ? par : par.Substring(0, igual);
                var valor = igual < 0 ? "" : par.Substring(igual + 1);
                campos.Add(Uri.UnescapeDataString(nome.Replace('+', ' ')), Uri.UnescapeDataString(valor.Replace('+', ' ')));
            }
        }

        private void Gravar(Mensagem mensagem)
        {
            var nome = mensagem.Id.Trim('<', '>').Replace('@', '_');
            var texto = new StringBuilder();
            texto.Append("Message-Id: ").Append(mensagem.Id).Append("\r\n");
            texto.Append("From: ").Append(mensagem.De).Append("\r\n");
            texto.Append("To: ").Append(string.Join(", ", mensagem.Para)).Append("\r\n");
            texto.Append("Subject: ").Append(mensagem.Assunto).Append("\r\n");
            texto.Append("Content-Type: ").Append(mensagem.Html != null ? "text/html" : "text/plain").Append("; charset=utf-8\r\n");
            foreach (var anexo in mensagem.Anexos)
            {
                texto.Append("X-Attachment: ").Append(nome + "_" + Path.GetFileName(anexo.Nome)).Append("\r\n");
                File.WriteAllBytes(Path.Combine(_pasta, nome + "_" + Path.GetFileName(anexo.Nome)), anexo.Conteudo);
            }
            texto.Append("\r\n").Append(mensagem.Html ?? mensagem.Texto);
            File.WriteAllText(Path.Combine(_pasta, nome + ".eml"), texto.ToString(), new UTF8Encoding(false));
        }

        private static string Json(string campo, string valor)
        {
            return "{\"" + campo + "\":\"" + valor.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
        }
    }
}
