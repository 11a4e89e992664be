/*
 * Opens, comments on and reads support tickets through a remote help-desk REST API, using local
 * user and company records for requester details. AbrirChamado loads the user and company, makes
 * sure a person exists remotely for the user's e-mail, fetches that person's id, builds a JSON
 * ticket with attachment links, posts it and hands the response to HelpDeskAppService.
 * AdicionarComentariosChamado resolves the same person id, then either posts a plain comment or
 * updates the ticket with the comment and its attachments. RetornaChamadosAbertos and
 * ListarComentariosChamados fetch one ticket by number, and the latter flattens its interactions
 * into comments and links. Every request carries the same appID and appSubdomain headers and
 * blocks until the response arrives.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Agents.Azure.Storage;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Configuration;
using System.Dynamic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace MelbeTro.Application
{
    /// <summary>
    /// Help-desk backend chosen when SistemaHelpDesk matches OctaDesk; each public method opens its
    /// own HttpClient and builds request bodies as dynamic JObjects.
    /// </summary>
    public class HelpDeskOctadesk : HelpDesk
    {
        private const string _appId = "YOUR_OCTADESK_APP_ID";
        private const string _appSubDomain = "YOUR_OCTADESK_SUBDOMAIN";
        /// <summary>
        /// Base address read once from app settings, with a fallback when the key is absent;
        /// endpoint paths such as "tickets/new" are appended directly, so the value needs a
        /// trailing slash.
        /// </summary>
        private static readonly string _urlApi = ConfigurationManager.AppSettings["Octadesk.UrlBase"] ?? "https://api.octadesk.com/api/";
        public override RetornoAberturaChamadoDTO AbrirChamado(AberturaChamadoDTO dadosTicket)
        {
            RetornoAberturaChamadoDTO retorno = new RetornoAberturaChamadoDTO();
            // Stays false unless the ticket post succeeds; when the person check fails the method
            // returns this with no description set.
            retorno.chamadoAberto = false;
            MelbeTroContext _ctx = new MelbeTroContext();
            EmpresaRepository empresaRepository = new EmpresaRepository(_ctx);
            UsuarioRepository usuarioRepository = new UsuarioRepository(_ctx);
            Usuario usuario = usuarioRepository.BuscarPorId(dadosTicket.usu_id);
            Empresa empresa = empresaRepository.BuscarPorId(dadosTicket.emp_id);
            // The person check comes first because RetornaIdPessoaCadastrada throws on any non-OK
            // lookup and reads the first match, so the person must already exist.
            if (VerificaPessoaCadastrada(usuario, empresa))
            {
                AzureStorageClient storageClient = new AzureStorageClient("anexos-chamados-melbetro");
                string idPessoaCadastrada = RetornaIdPessoaCadastrada(usuario, empresa);
                foreach (AnexoChamadoDTO anexo in dadosTicket.anexos)
                {
                    // Gives each attachment a GUID file name that keeps the original extension,
                    // e.g. "relatorio.pdf" becomes "<guid>.pdf"; the DTOs are changed in place, so
                    // the caller can see these names, and the links built below depend on them.
                    anexo.nomeArquivo = Guid.NewGuid().ToString() + Path.GetExtension(anexo.nome);
                }
                // Ticket body: the summary is the company's trade name, the public comment is the
                // user's description, and type, priority, channel, topic and status use fixed
                // names.
                dynamic parameters = new JObject();
                parameters.Summary = empresa.emp_nomefantasia;
                parameters.CommentPublic = dadosTicket.descricao;
                parameters.TypeName = "Dúvida";
                parameters.PriorityName = "Baixa";
                parameters.ChannelName = "Octadesk";
                parameters.IdRequester = idPessoaCadastrada;
                parameters.RequesterName = usuario.usu_nome;
                parameters.RequesterMail = usuario.usu_email.Endereco;
                parameters.TopicGroupName = "MelbeTro";
                parameters.TopicName = "Dúvidas";
                parameters.CurrentStatusName = "Novo";
                parameters.Tags = new JArray();
                // Attachments is set only when files exist; each entry points both Url and
                // UrlPreview at the storage container path plus the generated file name.
                if(dadosTicket.anexos.Count > 0)
                {
                    JArray anexos = new JArray();
                    foreach (AnexoChamadoDTO anexo in dadosTicket.anexos)
                    {
                        dynamic arquivo = new JObject();
                        arquivo.Name = anexo.nome;
                        arquivo.IsPublic = true;
                        arquivo.Url = "https://attachments-storage.example/anexos-chamados-melbetro/" + anexo.nomeArquivo;
                        arquivo.FileType = anexo.tipoArquivo;
                        arquivo.UrlPreview = "https://attachments-storage.example/anexos-chamados-melbetro/" + anexo.nomeArquivo;
                        anexos.Add(arquivo);
                    }
                    parameters.Attachments = anexos;
                } 
                // Custom fields; origem_ticket and url are left out entirely when null or empty
                // rather than being sent as empty strings.
                dynamic parameters2 = new JObject();
                parameters2.classificao = "Incidente";
                parameters2.ambiente = dadosTicket.ambiente;
                parameters2.empresa = empresa.emp_nomefantasia;
                if(!string.IsNullOrEmpty(dadosTicket.origem_ticket))
                {
                    parameters2.origem_ticket = dadosTicket.origem_ticket;
                }
                if(!string.IsNullOrEmpty(dadosTicket.url))
                {
                    parameters2.url = dadosTicket.url;
                }
                parameters.CustomField = parameters2;
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, _urlApi + "tickets/new");
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    request.Headers.Add("appID", _appId);
                    request.Headers.Add("appSubdomain", _appSubDomain);
                    // JObject.ToString() writes the whole object tree, custom fields and
                    // attachment array included, as indented JSON.
                    request.Content = new StringContent(parameters.ToString(), Encoding.UTF8, "application/json");
                    var task = client.SendAsync(request);
                    HttpResponseMessage response = task.Result;
                    // Only 200 counts as success; any other status, even another 2xx, raises an
                    // exception carrying the reason phrase instead of returning.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        retorno.descricao = response.ReasonPhrase;
                        throw new Exception(response.ReasonPhrase);
                    }
                    var content = response.Content.ReadAsStringAsync().Result;
                    dynamic conteudo = JsonConvert.DeserializeObject(content);
                    retorno.chamadoAberto = true;
                    // The Number field of the created ticket becomes the protocol number shown to
                    // the caller.
                    retorno.numeroProtocolo = conteudo.Number;
                    retorno.descricao = "Chamado aberto com sucesso!";
                    if (retorno.chamadoAberto)
                    {
                        HelpDeskAppService hda = new HelpDeskAppService();
                        // Passes the whole deserialized response for local storage; loc_id.Value
                        // throws if loc_id is null, and by then the remote ticket already exists.
                        hda.Incluir(conteudo, dadosTicket.loc_id.Value, dadosTicket.usu_id);
                    }
                }
            }
            return retorno;
        }

        /// <summary>
        /// Returns true only for the OctaDesk value, so a selector can pick this implementation
        /// from several HelpDesk subclasses.
        /// </summary>
        public override bool SistemaHelpDesk(SistemaHelpDesk sistema)
        {
            return (sistema == MelbeTro.Domain.Enuns.SistemaHelpDesk.OctaDesk);
        }

        /// <summary>
        /// Returns true when the e-mail lookup returns anything other than 404, or when creating
        /// the person returns any status other than 500; only a 500 from creation yields false.
        /// </summary>
        private bool VerificaPessoaCadastrada(Usuario usuario, Empresa empresa)
        {
            using (var _clientPessoa = new HttpClient())
            {
                // The e-mail address is concatenated into the query string without escaping.
                var requestVerificaPessoa = new HttpRequestMessage(HttpMethod.Get, _urlApi + "Persons?key=Email&value=" + usuario.usu_email.Endereco);
                requestVerificaPessoa.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                requestVerificaPessoa.Headers.Add("appID", _appId);
                requestVerificaPessoa.Headers.Add("appSubdomain", _appSubDomain);
                var responseVerificaPessoa = _clientPessoa.SendAsync(requestVerificaPessoa).Result;
                // Only 404 triggers creation; other lookup errors fall through to true and surface
                // later when RetornaIdPessoaCadastrada throws.
                if (responseVerificaPessoa.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, _urlApi + "Persons");
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    request.Headers.Add("appID", _appId);
                    request.Headers.Add("appSubdomain", _appSubDomain);
                    // Organization object nested into the new person: named after the company,
                    // with a fresh GUID id, null description and null domain.
                    dynamic parameters = new JObject();
                    parameters.Name = empresa.emp_nomefantasia;
                    parameters.Description = null;
                    parameters.Domain = null;
                    parameters.IsEnabled = true;
                    parameters.Id = Guid.NewGuid().ToString();
                    // Person record for the requester; the numeric Type, RoleType and
                    // PermissionType values are sent as they stand, and CheckUniqueBy asks the API
                    // to match on e-mail.
                    dynamic parameters2 = new JObject();
                    parameters2.IsEnabled = true;
                    parameters2.Type = 2;
                    parameters2.RoleType = 5;
                    parameters2.PermissionType = 2;
                    parameters2.Name = usuario.usu_nome;
                    parameters2.Email = usuario.usu_email.Endereco;
                    parameters2.Organization = parameters;
                    parameters2.CheckUniqueBy = "Email";
                    request.Content = new StringContent(parameters2.ToString(), Encoding.UTF8, "application/json");
                    var responseCreatePerson = _clientPessoa.SendAsync(request).Result;
                    if (responseCreatePerson.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Repeats the e-mail lookup and returns the Id of the first person in the response array;
        /// the empresa argument plays no part in the lookup.
        /// </summary>
        private string RetornaIdPessoaCadastrada(Usuario usuario, Empresa empresa)
        {
            using (var _clientPessoa = new HttpClient())
            {
                var requestVerificaPessoa = new HttpRequestMessage(HttpMethod.Get, _urlApi + "Persons?key=Email&value=" + usuario.usu_email.Endereco);
                requestVerificaPessoa.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                requestVerificaPessoa.Headers.Add("appID", _appId);
                requestVerificaPessoa.Headers.Add("appSubdomain", _appSubDomain);
                var responseVerificaPessoa = _clientPessoa.SendAsync(requestVerificaPessoa).Result;
                string idPerson = null;
                // Any non-OK status, 404 included, ends in an exception, so callers never receive
                // a null id from this branch.
                if (responseVerificaPessoa.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    idPerson = responseVerificaPessoa.ReasonPhrase;
                    throw new Exception(responseVerificaPessoa.ReasonPhrase);
                }
                else
                {
                    var content = responseVerificaPessoa.Content.ReadAsStringAsync().Result;
                    dynamic persons = JsonConvert.DeserializeObject(content);

                    // Assumes the response is a non-empty JSON array; with several matches the
                    // first one wins.
                    idPerson = persons[0].Id;
                }
                return idPerson;
            }
        }

        /// <summary>
        /// Returns the raw deserialized ticket JSON as object; the caller must know its shape, and
        /// a non-OK status throws with the reason phrase.
        /// </summary>
        public override object RetornaChamadosAbertos(long numeroOctaDesk)
        {
            HttpClient _client = new HttpClient();
            dynamic conteudo = new ExpandoObject();
            var request = new HttpRequestMessage(HttpMethod.Get, _urlApi + "tickets/" + numeroOctaDesk);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            request.Headers.Add("appID", _appId);
            request.Headers.Add("appSubdomain", _appSubDomain);
            // Disables the client timeout, so the call waits until the server answers or the
            // connection fails.
            _client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
            var task = _client.SendAsync(request);
            HttpResponseMessage response = task.Result;
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                conteudo.erro = response.ReasonPhrase;
                throw new Exception(response.ReasonPhrase);
            }
            var content = response.Content.ReadAsStringAsync().Result;
            conteudo = JsonConvert.DeserializeObject(content);
            return conteudo;
        }

        /// <summary>
        /// Expects a dynamic object with hlp_descricaoticket, anexos (a list of AnexoChamadoDTO),
        /// usu_id, emp_id and hlp_numeroticket.
        /// </summary>
        public override RetornoAberturaChamadoDTO AdicionarComentariosChamado(dynamic dadosComentario)
        {
            dynamic jAnexosRetorno = new JObject();
            // A null description is allowed here and turned into an empty string when it is
            // escaped into the query.
            string commentPublic = (string)dadosComentario.hlp_descricaoticket;
            AzureStorageClient storageClient = new AzureStorageClient("anexos-chamados-melbetro");
            foreach (AnexoChamadoDTO anexo in dadosComentario.anexos)
            {
                anexo.nomeArquivo = Guid.NewGuid().ToString() + Path.GetExtension(anexo.nome);
            }
            // Without files jAnexosRetorno stays an empty object and serializes as "{}".
            if(dadosComentario.anexos.Count > 0)
            {
                JArray arquivos = new JArray();
                foreach (AnexoChamadoDTO anexo in dadosComentario.anexos)
                {
                    dynamic arquivo = new JObject();
                    arquivo.Name = anexo.nome;
                    arquivo.IsPublic = true;
                    arquivo.Url = "https://attachments-storage.example/anexos-chamados-melbetro/" + anexo.nomeArquivo;
                    arquivo.FileType = anexo.tipoArquivo;
                    arquivo.UrlPreview = "https://attachments-storage.example/anexos-chamados-melbetro/" + anexo.nomeArquivo;
                    arquivos.Add(arquivo);
                }
                jAnexosRetorno.Attachments = arquivos;
            }
            RetornoAberturaChamadoDTO retorno = new RetornoAberturaChamadoDTO();
            // Set to true up front; failure is reported only through exceptions, never through
            // this flag.
            retorno.chamadoAberto = true;
            using (HttpClient client = new HttpClient())
            {
                MelbeTroContext _ctx = new MelbeTroContext();
                EmpresaRepository empresaRepository = new EmpresaRepository(_ctx);
                UsuarioRepository usuarioRepository = new UsuarioRepository(_ctx);
                Usuario usuario = usuarioRepository.BuscarPorId(dadosComentario.usu_id);
                Empresa empresa = empresaRepository.BuscarPorId(dadosComentario.emp_id);
                // The person id is needed by the comment endpoint; unlike AbrirChamado there is no
                // existence check first, so an unknown e-mail makes this call throw.
                string idPessoaCadastrada = RetornaIdPessoaCadastrada(usuario, empresa);
                // Two paths: no attachments posts the comment with the author's person id, while
                // attachments update the ticket itself with a PUT.
                if (dadosComentario.anexos.Count == 0)
                {
                    // Ticket number goes through a long cast and the comment is escaped, e.g. "Olá
                    // mundo" becomes "Ol%C3%A1%20mundo"; the person id is appended as returned.
                    var request = new HttpRequestMessage(HttpMethod.Post, _urlApi + "tickets/addCommentWithPerson?ticketNumber=" + ((long)dadosComentario.hlp_numeroticket).ToString() + "&idPerson=" + idPessoaCadastrada + "&commentPublic=" + Uri.EscapeDataString(commentPublic ?? string.Empty));
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    request.Headers.Add("appID", _appId);
                    request.Headers.Add("appSubdomain", _appSubDomain);
                    // The body here is always "{}" because this branch runs only when there are no
                    // attachments.
                    request.Content = new StringContent(jAnexosRetorno.ToString(), Encoding.UTF8, "application/json");
                    var task = client.SendAsync(request);
                    HttpResponseMessage response = task.Result;
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        retorno.descricao = response.ReasonPhrase;
                        throw new Exception(response.ReasonPhrase);
                    }
                    var content = response.Content.ReadAsStringAsync().Result;
                    dynamic conteudo = JsonConvert.DeserializeObject(content);
                    retorno.chamadoAberto = true;
                    retorno.numeroProtocolo = conteudo.Number;
                    retorno.descricao = "Comentário adicionado com sucesso!";
                }
                else
                {
                    // With attachments the comment travels in the body as CommentPublic next to
                    // Attachments, and no person id is sent on this path.
                    jAnexosRetorno.CommentPublic = commentPublic;
                    var requestOpen = new HttpRequestMessage(HttpMethod.Put, _urlApi + "tickets/" + ((long)dadosComentario.hlp_numeroticket).ToString());
                    requestOpen.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    requestOpen.Headers.Add("appID", _appId);
                    requestOpen.Headers.Add("appSubdomain", _appSubDomain);
                    requestOpen.Content = new StringContent(jAnexosRetorno.ToString(), Encoding.UTF8, "application/json");
                    var taskOpen = client.SendAsync(requestOpen);
                    HttpResponseMessage responseOpen = taskOpen.Result;
                    if (responseOpen.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        retorno.descricao = responseOpen.ReasonPhrase;
                        throw new Exception(responseOpen.ReasonPhrase);
                    }
                    var contentOpen = responseOpen.Content.ReadAsStringAsync().Result;
                    dynamic conteudoOpen = JsonConvert.DeserializeObject(contentOpen);
                    retorno.chamadoAberto = true;
                    retorno.numeroProtocolo = conteudoOpen.Number;
                    retorno.descricao = "Comentário adicionado com sucesso!";
                }
            }
            return retorno;
        }

        /// <summary>
        /// Fetches the ticket by number and converts its Interactions array into comment entries
        /// and a flat list of attachment links.
        /// </summary>
        public override ListaChamadosDTO ListarComentariosChamados(long numeroChamado)
        {
            ListaChamadosDTO retorno = new ListaChamadosDTO();
            HttpClient _client = new HttpClient();
            dynamic conteudo = new ExpandoObject();
            var request = new HttpRequestMessage(HttpMethod.Get, _urlApi + "tickets/" + numeroChamado);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            request.Headers.Add("appID", _appId);
            request.Headers.Add("appSubdomain", _appSubDomain);
            _client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
            var task = _client.SendAsync(request);
            HttpResponseMessage response = task.Result;
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                conteudo.erro = response.ReasonPhrase;
                throw new Exception(response.ReasonPhrase);
            }
            var content = response.Content.ReadAsStringAsync().Result;
            conteudo = JsonConvert.DeserializeObject(content);
            // For each interaction DescriptionComment wins over PublicComment; one with neither
            // adds no comment, but its attachments are still collected.
            foreach (dynamic interacoes in conteudo.Interactions)
            {
                ComentariosChamadoDTO comentario = new ComentariosChamadoDTO();
                if (interacoes.DescriptionComment != null)
                {
                    comentario.dataabertura = interacoes.DateCreation;
                    comentario.descricao = interacoes.DescriptionComment.Content;
                    comentario.tipoUsuario = interacoes.Person.Type;
                    // Person.Type is cast to TipoUsuarioHelpDesk so EnumHelper can supply a
                    // readable description next to the raw number.
                    comentario.descricaoTipoUsuario = EnumHelper.retornaDescricao((TipoUsuarioHelpDesk)interacoes.Person.Type);
                    retorno.listaComentarios.Add(comentario);
                }
                else if (interacoes.PublicComment != null)
                {
                    comentario.dataabertura = interacoes.DateCreation;
                    comentario.descricao = interacoes.PublicComment.Content;
                    comentario.tipoUsuario = interacoes.Person.Type;
                    comentario.descricaoTipoUsuario = EnumHelper.retornaDescricao((TipoUsuarioHelpDesk)interacoes.Person.Type);
                    retorno.listaComentarios.Add(comentario);
                }
                // Attachment links from all interactions go into one list separate from the
                // comments, so a link keeps no reference to the comment it came with.
                if (interacoes.Attachments.Count > 0)
                {
                    foreach (dynamic anexos in interacoes.Attachments)
                    {
                        var listaAnexos = new ListaAnexosChamadoDTO();
                        listaAnexos.hlp_linksanexos = anexos.Url;
                        retorno.listaAnexos.Add(listaAnexos);
                    }
                }
            }
            return retorno;
        }
    }
}
