// Stand-in for the Octadesk help-desk API, the routes HelpDeskOctadesk calls (headers appID and appSubdomain
// required, JSON bodies):
//   GET  Persons?key=<campo>&value=<valor>   the persons whose field equals the value (404 when none)
//   POST Persons                             creates a person (with CheckUniqueBy, answers the one already there)
//   POST tickets/new                         opens a ticket for IdRequester, numbered in sequence
//   GET  tickets/<número>                    the ticket, with its interactions
//   POST tickets/addCommentWithPerson?ticketNumber=&idPerson=&commentPublic=   adds a public comment
//   PUT  tickets/<número>                    adds CommentPublic/Attachments as an interaction and sets other fields
// Persons and tickets are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Comum;

namespace OctadeskServer
{
    public class ServidorOctadesk : IDisposable
    {
        private readonly ServidorHttp _http;
        private readonly string _caminho;
        private readonly object _trava = new object();
        private readonly List<JObject> _pessoas = new List<JObject>();
        private readonly Dictionary<long, JObject> _tickets = new Dictionary<long, JObject>();
        private long _ultimoNumero;

        /// <param name="prefixo">e.g. http://127.0.0.1:8093/api/</param>
        public ServidorOctadesk(string prefixo)
        {
            prefixo = prefixo.EndsWith("/") ? prefixo : prefixo + "/";
            _http = new ServidorHttp(prefixo, "application/json; charset=utf-8", Responder, ex => Erro(ex.Message).ToString(Formatting.None));
            _caminho = new Uri(prefixo).AbsolutePath;
        }

        public void Iniciar()
        {
            _http.Iniciar();
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        private int Responder(HttpListenerRequest requisicao, out string resposta)
        {
            var corpo = ServidorHttp.LerCorpo(requisicao);
            JToken json;
            int status;
            lock (_trava)
                status = Processar(requisicao, corpo, out json);
            resposta = json.ToString(Formatting.None);
            return status;
        }

        private int Processar(HttpListenerRequest requisicao, string corpo, out JToken resposta)
        {
            // Any non-empty appID and appSubdomain are accepted, because this stub only checks
            // that the two headers are present. The real Octadesk service authenticates these
            // values against an account.
            if (string.IsNullOrEmpty(requisicao.Headers["appID"]) || string.IsNullOrEmpty(requisicao.Headers["appSubdomain"]))
            {
                resposta = Erro("appID and appSubdomain are required");
                return 401;
            }
            var rota = requisicao.Url.AbsolutePath.Substring(Math.Min(_caminho.Length, requisicao.Url.AbsolutePath.Length)).Trim('/');
            var consulta = requisicao.QueryString;
            var metodo = requisicao.HttpMethod;
            var dados = string.IsNullOrWhiteSpace(corpo) ? new JObject() : JObject.Parse(corpo);

            if (rota.Equals("Persons", StringComparison.OrdinalIgnoreCase) && metodo == "GET")
            {
                var achadas = _pessoas.Where(p => string.Equals((string)p[consulta["key"] ?? ""], consulta["value"], StringComparison.OrdinalIgnoreCase)).ToList();
                resposta = achadas.Count > 0 ? (JToken)new JArray(achadas) : Erro("Person not found");
                return achadas.Count > 0 ? 200 : 404;
            }
            if (rota.Equals("Persons", StringComparison.OrdinalIgnoreCase) && metodo == "POST")
                return IncluirPessoa(dados, out resposta);
            if (rota.Equals("tickets/new", StringComparison.OrdinalIgnoreCase) && metodo == "POST")
                return AbrirTicket(dados, out resposta);
            if (rota.Equals("tickets/addCommentWithPerson", StringComparison.OrdinalIgnoreCase) && metodo == "POST")
            {
                long numero;
                JObject ticket;
                if (!long.TryParse(consulta["ticketNumber"], out numero) || !_tickets.TryGetValue(numero, out ticket))
                    return NaoEncontrado("Ticket not found", out resposta);
                var pessoa = _pessoas.FirstOrDefault(p => (string)p["Id"] == consulta["idPerson"]);
                if (pessoa == null)
                    return NaoEncontrado("Person not found", out resposta);
                ticket.Value<JArray>("Interactions").Add(Interacao(pessoa, consulta["commentPublic"] ?? "", dados["Attachments"] as JArray));
                resposta = ticket;
                return 200;
            }
            var numeroTicket = Regex.Match(rota, @"^tickets/(\d+)$", RegexOptions.IgnoreCase);
            if (numeroTicket.Success)
            {
                JObject ticket;
                if (!_tickets.TryGetValue(long.Parse(numeroTicket.Groups[1].Value), out ticket))
                    return NaoEncontrado("Ticket not found", out resposta);
                if (metodo == "PUT")
                {
                    var comentario = (string)dados["CommentPublic"];
                    var anexos = dados["Attachments"] as JArray;
                    if (comentario != null || anexos != null)
                    {
                        var pessoa = _pessoas.First(p => (string)p["Id"] == (string)ticket["IdRequester"]);
                        ticket.Value<JArray>("Interactions").Add(Interacao(pessoa, comentario ?? "", anexos));
                    }
                    foreach (var campo in dados.Properties().Where(c => c.Name != "CommentPublic" && c.Name != "Attachments"
                        && c.Name != "Id" && c.Name != "Number" && c.Name != "Interactions" && c.Name != "FirstInteraction"))
                        ticket[campo.Name] = campo.Value;
                }
                else if (metodo != "GET")
                    return NaoEncontrado("Not Found", out resposta);
                resposta = ticket;
                return 200;
            }
            return NaoEncontrado("Not Found", out resposta);
        }

        private int IncluirPessoa(JObject dados, out JToken resposta)
        {
            if (string.IsNullOrWhiteSpace((string)dados["Name"]) || string.IsNullOrWhiteSpace((string)dados["Email"]))
            {
                resposta = Erro("Name and Email are required");
                return 400;
            }
            var unico = (string)dados["CheckUniqueBy"];
            if (unico != null)
            {
                var existente = _pessoas.FirstOrDefault(p => string.Equals((string)p[unico], (string)dados[unico], StringComparison.OrdinalIgnoreCase));
                if (existente != null)
                {
                    resposta = existente;
                    return 200;
                }
            }
            var pessoa = (JObject)dados.DeepClone();
            pessoa.Remove("CheckUniqueBy");
            pessoa["Id"] = Guid.NewGuid().ToString();
            if (pessoa["Type"] == null)
                pessoa["Type"] = 2;
            _pessoas.Add(pessoa);
            resposta = pessoa;
            return 201;
        }

        private int AbrirTicket(JObject dados, out JToken resposta)
        {
            var solicitante = _pessoas.FirstOrDefault(p => (string)p["Id"] == (string)dados["IdRequester"]);
            if (solicitante == null)
                return NaoEncontrado("Requester not found", out resposta);

            var campos = dados["CustomField"] as JObject ?? new JObject();
            var abertura = Interacao(solicitante, null, dados["Attachments"] as JArray);
            abertura["DescriptionComment"] = new JObject { ["Content"] = dados["CommentPublic"] };
            abertura["InternalComment"] = new JObject { ["Title"] = dados["Summary"], ["Content"] = null };
            abertura["PropertiesChanges"] = new JObject
            {
                ["Empresa"] = campos["empresa"],
                ["Ambiente"] = campos["ambiente"],
                ["ChannelName"] = dados["ChannelName"],
                ["PriorityName"] = dados["PriorityName"],
                ["TypeName"] = dados["TypeName"],
                ["URL"] = campos["url"]
            };

            var ticket = new JObject
            {
                ["Id"] = Guid.NewGuid().ToString(),
                ["Number"] = ++_ultimoNumero,
                ["OpenDate"] = DateTime.Now,
                ["Summary"] = dados["Summary"],
                ["Description"] = dados["CommentPublic"],
                ["TypeName"] = dados["TypeName"],
                ["PriorityName"] = dados["PriorityName"],
                ["ChannelName"] = dados["ChannelName"],
                ["TopicGroupName"] = dados["TopicGroupName"],
                ["TopicName"] = dados["TopicName"],
                ["CurrentStatusName"] = dados["CurrentStatusName"] ?? "Novo",
                ["IdRequester"] = solicitante["Id"],
                ["RequesterName"] = dados["RequesterName"] ?? solicitante["Name"],
                ["RequesterMail"] = dados["RequesterMail"] ?? solicitante["Email"],
                ["OrganizationName"] = solicitante["Organization"]?["Name"],
                ["CustomField"] = campos,
                ["Tags"] = dados["Tags"] ?? new JArray(),
                ["Interactions"] = new JArray(abertura),
                ["FirstInteraction"] = abertura.DeepClone()
            };
            _tickets.Add(_ultimoNumero, ticket);
            resposta = ticket;
            return 200;
        }

        private static JObject Interacao(JObject pessoa, string comentarioPublico, JArray anexos)
        {
            return new JObject
            {
                ["DateCreation"] = DateTime.Now,
                ["Person"] = new JObject { ["Id"] = pessoa["Id"], ["Name"] = pessoa["Name"], ["Email"] = pessoa["Email"], ["Type"] = pessoa["Type"] },
                ["PublicComment"] = comentarioPublico == null ? null : new JObject { ["Content"] = comentarioPublico },
                ["PropertiesChanges"] = new JObject(),
                ["Attachments"] = anexos ?? new JArray()
            };
        }

        private static int NaoEncontrado(string mensagem, out JToken resposta)
        {
            resposta = Erro(mensagem);
            return 404;
        }

        private static JObject Erro(string mensagem)
        {
            return new JObject { ["message"] = mensagem };
        }
    }
}
