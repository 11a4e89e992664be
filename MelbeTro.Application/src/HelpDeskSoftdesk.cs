/*
 * Opens support tickets in the Softdesk help desk for a user's company and branch, and falls back
 * to emailing the support team when that fails. AbrirChamado loads the user, company and branch,
 * and builds an HTML description with the attachment links. It then resolves the Softdesk branch
 * and customer codes, finds or creates the Softdesk user, and posts the incident. The lookup
 * helpers pass their results through the private code fields, so the branch lookup must run before
 * the user lookup, and both before the incident post. Every HTTP call blocks on its result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Agents.Azure.Storage;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Usuario = MelbeTro.Domain.Entities.Usuario;
using Local = MelbeTro.Domain.Entities.Local;

namespace MelbeTro.Application
{
    public class HelpDeskSoftdesk : HelpDesk
    {
        /// <summary>
        /// Sent as the hash_api header on every Softdesk request made by
        /// efetuarRequisicaoHttpSoftdesk.
        /// </summary>
        private const string _hashApi = "SOFTDESK_API_HASH";

        private const string _codigoAreaMelbeTro = "5";

        private const string _codigoDepartamentoCadastroUsuario = "52";

        /// <summary>
        /// The three code fields are filled by the Verifica* helpers during AbrirChamado and read
        /// by later steps. Each call overwrites them on the same instance.
        /// </summary>
        private string _codigoClienteSoftdesk;

        private string _codigoFilialSoftdesk;

        private string _codigoUsuarioSoftdesk;

        private const string ApiGestor = "https://api.arquivos.example/HelpDesk/Buscar/";

        /// <summary>
        /// The URL comes from the app settings and falls back to the literal only when the key is
        /// absent.
        /// </summary>
        private static readonly string ApiSoftdesk = ConfigurationManager.AppSettings["Softdesk.UrlApi"] ?? "http://suporte.exemplosistemas.example/api/api.php/";

        private static readonly string ApiIncidenteSoftdesk = ConfigurationManager.AppSettings["Softdesk.UrlIncidente"] ??
            "http://suporte.exemplosistemas.example/modulos/incidente/api.php";

        EnviaEmailAppService _enviaEmailAppService = new EnviaEmailAppService();

        /// <summary>
        /// Used for every value placed in the HTML ticket body. Convert.ToString turns null into an
        /// empty string, so missing fields print as blank.
        /// </summary>
        private static string CodificarHtml(object valor)
        {
            return System.Net.WebUtility.HtmlEncode(Convert.ToString(valor));
        }

        /// <summary>
        /// Returns null when the status is unsuccessful, an empty string when the JSON has no
        /// objeto, and otherwise objeto.codigo.
        /// </summary>
        private string RetornaCodigoObjetoSoftdesk(HttpResponseMessage retornoSoftdesk)
        {
            string resultadoRequisicao = "";

            if (!retornoSoftdesk.IsSuccessStatusCode)
            {
                return null;
            }

            var retornoSoftdeskSerialized = retornoSoftdesk.Content.ReadAsStringAsync().Result;

            var dados = JsonConvert.DeserializeObject<RetornoSoftdesk>(retornoSoftdeskSerialized);

            if (dados.objeto != null)
            {
                resultadoRequisicao = dados.objeto.codigo;
            }

            return resultadoRequisicao;
        }

        /// <summary>
        /// Reads the customer code nested inside objeto.cliente of a branch lookup response, or
        /// returns null when the status is unsuccessful.
        /// </summary>
        private string RetornaCodigoClienteSoftdesk(HttpResponseMessage retornoSoftdesk)
        {
            if (!retornoSoftdesk.IsSuccessStatusCode)
            {
                return null;
            }

            var retornoSoftdeskSerialized = retornoSoftdesk.Content.ReadAsStringAsync().Result;

            var dados =
                JsonConvert.DeserializeObject<RetornoSoftdesk>(retornoSoftdeskSerialized).objeto;

            return dados.cliente.codigo;
        }

        /// <summary>
        /// Used by the lookup by user login: on success it fills both the customer and branch
        /// fields from the returned user's cliente and filial.
        /// </summary>
        private bool RetornaCodigoUserAndClienteSoftdesk(HttpResponseMessage retornoSoftdesk)
        {
            if (!retornoSoftdesk.IsSuccessStatusCode)
            {
                return false;
            }

            var retornoSoftdeskSerialized = retornoSoftdesk.Content.ReadAsStringAsync().Result;

            var dados = JsonConvert.DeserializeObject<RetornoSoftdesk>(retornoSoftdeskSerialized);

            _codigoClienteSoftdesk = dados.objeto.cliente.codigo;
            _codigoFilialSoftdesk = dados.objeto.filial.codigo;

            return true;
        }

        /// <summary>
        /// Builds a fresh HttpClient for each call and disposes it on return, and always asks for
        /// JSON. A body is attached only for POST or PUT with non-null dados, using
        /// dados.ToString() as UTF-8 JSON. GET calls pass null.
        /// </summary>
        private HttpResponseMessage efetuarRequisicaoHttpSoftdesk(
            HttpMethod httpMethod,
            string url,
            dynamic dados)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(httpMethod, url);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                request.Headers.Add("hash_api", _hashApi);

                if ((httpMethod == HttpMethod.Post || httpMethod == HttpMethod.Put) && dados != null)
                    request.Content = new StringContent(dados.ToString(), Encoding.UTF8,
                        "application/json");

                return client.SendAsync(request).Result;
            }
        }

        /// <summary>
        /// Looks up the customer by the integration code MelbeTro_ plus the CNPJ number of the
        /// company's head office, and stores the resulting code in _codigoClienteSoftdesk.
        /// </summary>
        private bool VerificaEmpresaCadastradaSoftdesk(Empresa empresa)
        {
            EmpresaAppService _empresaAppService = new EmpresaAppService(null);

            var matriz = _empresaAppService.RetornaDadosMatriz(empresa.emp_id);

            var response = efetuarRequisicaoHttpSoftdesk(
                HttpMethod.Get,
                ApiSoftdesk + $"cliente?codigo_integracao=MelbeTro_{matriz.loc_cnpj.Numero}",
                null);

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            _codigoClienteSoftdesk = RetornaCodigoObjetoSoftdesk(response);

            return true;
        }

        /// <summary>
        /// Looks up the branch by MelbeTro_ plus its CNPJ number. One successful response fills
        /// both the branch code and its parent customer code.
        /// </summary>
        private bool VerificaFilialCadastradaSoftdesk(Local filial)
        {
            var response = efetuarRequisicaoHttpSoftdesk(
                HttpMethod.Get,
                ApiSoftdesk + $"filial?codigo_integracao=MelbeTro_{filial.loc_cnpj.Numero}",
                null);

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            _codigoFilialSoftdesk = RetornaCodigoObjetoSoftdesk(response);
            _codigoClienteSoftdesk = RetornaCodigoClienteSoftdesk(response);

            return true;
        }

        /// <summary>
        /// Second route to the branch and customer codes, taken through the Softdesk user whose
        /// login is the URL-encoded email.
        /// </summary>
        private bool VerificaFilialCadastradaByUsuario(Usuario usuario)
        {
            var response = efetuarRequisicaoHttpSoftdesk(
                HttpMethod.Get,
                ApiSoftdesk + $"usuario?login={System.Net.WebUtility.UrlEncode(usuario.usu_email.Endereco)}",
                null);

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            return RetornaCodigoUserAndClienteSoftdesk(response);
        }

        /// <summary>
        /// Tries to find the user by integration code first, for example usu_id 42 gives
        /// MelbeTro_42, then by email login. Only when both lookups fail is a new user created.
        /// </summary>
        private bool VerificaUsuarioCadastradoSoftdesk(
            Usuario usuario,
            Empresa empresa,
            Local filial)
        {
            var response = efetuarRequisicaoHttpSoftdesk(
                HttpMethod.Get,
                ApiSoftdesk + $"usuario?codigo_integracao=MelbeTro_{usuario.usu_id}",
                null);

            if (!response.IsSuccessStatusCode)
            {
                response = efetuarRequisicaoHttpSoftdesk(
                    HttpMethod.Get,
                    ApiSoftdesk + $"usuario?login={System.Net.WebUtility.UrlEncode(usuario.usu_email.Endereco)}",
                    null);
            }

            // Creating the user relies on the customer and branch codes already set by the branch
            // lookup, so this must run after it.
            if (!response.IsSuccessStatusCode)
            {
                dynamic dados = new JObject();
                dados.codigo = _codigoClienteSoftdesk;

                dynamic jFilial = new JObject();
                jFilial.codigo = _codigoFilialSoftdesk;

                dynamic cmbDepartamento = new JObject();
                cmbDepartamento.codigo = _codigoDepartamentoCadastroUsuario;


                dynamic cmbSistemaRelacionado = new JObject();
                cmbSistemaRelacionado.codigo = _codigoAreaMelbeTro;

                dynamic jAreas = new JArray();
                jAreas.Add(cmbSistemaRelacionado);

                // The same generated password fills both senha and confirmacao_senha. It is not
                // returned or stored here.
                var senha = TextoHelper.GerarSenha();

                dynamic jUsuario = new JObject();
                jUsuario.codigo_integracao = $"MelbeTro_{usuario.usu_id}";
                jUsuario.nome = usuario.usu_nome;
                jUsuario.login = usuario.usu_email.Endereco;
                jUsuario.senha = senha;
                jUsuario.confirmacao_senha = senha;
                jUsuario.status = 1;
                jUsuario.email = usuario.usu_email.Endereco;
                jUsuario.cliente = dados;
                jUsuario.filial = jFilial;
                jUsuario.departamento = cmbDepartamento;
                jUsuario.areas = jAreas;

                response =
                    efetuarRequisicaoHttpSoftdesk(
                        HttpMethod.Post,
                        ApiSoftdesk + "usuario",
                        jUsuario);

                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                // Both branches read the Softdesk user code from objeto.codigo of whichever
                // response succeeded, the lookup or the creation.
                _codigoUsuarioSoftdesk = RetornaCodigoObjetoSoftdesk(response);
            }
            else
            {
                _codigoUsuarioSoftdesk = RetornaCodigoObjetoSoftdesk(response);
            }

            return true;
        }

        /// <summary>
        /// Returns a result only when the incident is created. Every failure path throws instead,
        /// so chamadoAberto is never returned as false.
        /// </summary>
        public override RetornoAberturaChamadoDTO AbrirChamado(AberturaChamadoDTO dadosTicket)
        {
            RetornoAberturaChamadoDTO retorno = new RetornoAberturaChamadoDTO();
            retorno.chamadoAberto = false;

            var _contextMelbeTro = new MelbeTroContext();

            var _empresaRepository = new EmpresaRepository(_contextMelbeTro);
            var _usuarioRepository = new UsuarioRepository(_contextMelbeTro);
            var _localRepository = new LocalRepository(_contextMelbeTro);

            var usuario = _usuarioRepository.BuscarPorId(dadosTicket.usu_id);
            var empresa = _empresaRepository.BuscarPorId(dadosTicket.emp_id);

            // Removes the automatic-ticket prefix from the description. The remaining text is
            // appended to the branch-not-found error message.
            var descricaoErro = dadosTicket.descricao.Replace("Ticket gerado automaticamente pelo MelbeTro - ", "\n");

            Local filial = null;

            if (dadosTicket.loc_id != null)
            {
                filial = _localRepository.BuscarPorId((long)dadosTicket.loc_id);
            }
            else
            {
                LocalAppService appFilial = new LocalAppService(null);

                // DefaultIfEmpty(null) makes FirstOrDefault yield null when the company has no
                // head office, which leads to the exception below.
                filial = appFilial.verificaMatriz(dadosTicket.emp_id, null).DefaultIfEmpty(null).FirstOrDefault();

                if (filial == null)
                {
                    throw new Exception("Matriz não encontrada em nossa base de dados.");
                }
            }

            // The ticket title is the trade name plus the origin when one is given, for example
            // "Loja X" and "PDV" give "Loja X PDV".
            var assunto = empresa.emp_nomefantasia;

            if (!string.IsNullOrEmpty(dadosTicket.origem_ticket))
            {
                assunto += " " + dadosTicket.origem_ticket;
            }

            // Every user-supplied value is HTML-encoded because this text is sent both as the
            // Softdesk ticket body and as the body of the fallback email.
            string dsChamado = $@"
                Empresa: <b>{empresa.emp_id} - {CodificarHtml(empresa.emp_razaosocial)} ({CodificarHtml(empresa.emp_nomefantasia)})</b><br/>
                Local/Filial: <b>{filial.loc_id} - {CodificarHtml(filial.loc_descricao)} (CNPJ: {CodificarHtml(filial.loc_cnpj.RetornaCnpjFormatado())}</b><br/>
                Usuário: <b>{usuario.usu_id} - {CodificarHtml(usuario.usu_nome)} ({CodificarHtml(usuario.usu_email.Endereco)})</b><br/>
                <br/>
                Origem do Cahamado: <b>{CodificarHtml(dadosTicket.origem_ticket)}</b><br/>
                <b>{CodificarHtml(dadosTicket.versaoPdv)}</b><br/>

                Ambiente de Utilização do Sistema: <b>{CodificarHtml(dadosTicket.ambiente)}</b><br/>
                <br/>
                Detalhes:<br/>
                <b>{CodificarHtml(dadosTicket.descricao)}</b><br/>
                <br/>
                Informações de log de erro:<br/>
                <b>{CodificarHtml(dadosTicket.dados_console)}</b>
<br/>
            ";

            var azureStorageClient = new AzureStorageClient("anexos-chamados-melbetro");
            string insertAnexos = null;

            foreach (var anexo in dadosTicket.anexos)
            {
                // Gives each attachment a GUID name that keeps the original extension, for example
                // "nota.pdf" becomes "<guid>.pdf". The stored file and the link share this name.
                anexo.nomeArquivo = Guid.NewGuid().ToString() + Path.GetExtension(anexo.nome);

                AnexoChamadoInsertCommand anexoChamadoInsertCommand = new AnexoChamadoInsertCommand();
                anexoChamadoInsertCommand.nomeArquivo = anexo.nomeArquivo;
                anexoChamadoInsertCommand.tipoArquivo = anexo.tipoArquivo;
                // The base64 text goes through Base64Helper before decoding. The decoded bytes are
                // then saved as an AnexoChamado in the Mongo repository.
                anexoChamadoInsertCommand.conteudoArquivo = Convert.FromBase64String(Base64Helper.GetFileContentFromBase64String(anexo.base64));

                var _collection = new MongoDbRepository<AnexoChamado>();
                _collection.Incluir(new AnexoChamado()
                {
                    nomeArquivo = anexoChamadoInsertCommand.nomeArquivo,
                    tipoArquivo = anexoChamadoInsertCommand.tipoArquivo,
                    conteudoArquivo = anexoChamadoInsertCommand.conteudoArquivo
                });


                // insertAnexos starts as null, and concatenating onto null treats it as empty. It
                // therefore stays null only when there are no attachments, which the check below
                // relies on.
                insertAnexos += CodificarHtml(anexo.nome) + " - <a href=\"https://api.arquivos.example/HelpDesk/Buscar/" + CodificarHtml(anexo.nomeArquivo) + "\">Chamado_+" + CodificarHtml(anexo.nomeArquivo) + "</a> <br/>";
            }

            if (!string.IsNullOrEmpty(insertAnexos))
            {
                dsChamado += $@"
<br/>
                    <b>Arquivos Anexados a este ticket de suporte:</b><br/>
                    {insertAnexos}
                ";
            }

            // Short-circuit: the lookup by user login runs only when the branch lookup by CNPJ
            // fails. Either success leaves the customer and branch codes set.
            if (!VerificaFilialCadastradaSoftdesk(filial) && !VerificaFilialCadastradaByUsuario(usuario))
            {
                // The attachments are decoded again from base64 so the fallback email to the
                // support team carries the original file names and types.
                List<ArquivoAnexoEmail> anexosEmail = new List<ArquivoAnexoEmail>();

                foreach (var anexo in dadosTicket.anexos)
                {
                    var base64 = anexo.base64;
                    ArquivoAnexoEmail a = new ArquivoAnexoEmail();
                    a.Nome = anexo.nome;
                    a.Tipo = anexo.tipoArquivo;
                    a.Conteudo = Convert.FromBase64String(Base64Helper.GetFileContentFromBase64String(base64));
                    anexosEmail.Add(a);
                }

                List<string> destinatarios = new List<string>();

                var emailAbao = "analista1@exemplosistemas.example";
                destinatarios.Add(emailAbao);

                emailAbao = "analista2@exemplosistemas.example";
                destinatarios.Add(emailAbao);

                emailAbao = "analista3@exemplosistemas.example";
                destinatarios.Add(emailAbao);

                // The email is sent before the exception is thrown, so the support team receives
                // the ticket details even though the caller sees an error.
                _enviaEmailAppService.EnviarEmailMelbeTro("Erro Sistema -" + empresa.emp_nomefantasia, dsChamado, true, destinatarios, anexosEmail);

                throw new Exception(
                    "Pedimos desculpas pelo inconveniente, mas não foi possivel localizar o cadastro desta filial em nosso sistema de suporte ao cliente." +
                    "Entre em contato com o departamento de contratos da Exemplo Sistemas pelo telefone (00) 0000 - 0000. " + descricaoErro);

            }

            // Runs only after the customer and branch codes are resolved, because creating a user
            // uses them. On failure it takes the same email-then-throw path.
            if (!VerificaUsuarioCadastradoSoftdesk(
                            usuario,
                            empresa,
                            filial))
            {

                List<ArquivoAnexoEmail> anexosEmail = new List<ArquivoAnexoEmail>();

                foreach (var anexo in dadosTicket.anexos)
                {
                    var base64 = anexo.base64;
                    ArquivoAnexoEmail a = new ArquivoAnexoEmail();
                    a.Nome = anexo.nome;
                    a.Tipo = anexo.tipoArquivo;
                    a.Conteudo = Convert.FromBase64String(Base64Helper.GetFileContentFromBase64String(base64));
                    anexosEmail.Add(a);
                }

                List<string> destinatarios = new List<string>();

                var emailAbao = "analista1@exemplosistemas.example";
                destinatarios.Add(emailAbao);

                emailAbao = "analista2@exemplosistemas.example";
                destinatarios.Add(emailAbao);

                emailAbao = "analista3@exemplosistemas.example";
                destinatarios.Add(emailAbao);

                _enviaEmailAppService.EnviarEmailMelbeTro("Erro Sistema -" + empresa.emp_nomefantasia, dsChamado, true, destinatarios, anexosEmail);

                throw new Exception(
                    "Pedimos desculpas pelo inconveniente, mas não foi possivel verificar e/ou cadastrar seu usuário em nosso sistema de suporte ao cliente. Tente novamente mais tarde!");
            }

            // The area, user, customer and branch codes, the title and the HTML description all
            // travel in the query string, with the title and description URL-encoded. dadosTicket
            // is also passed as the POST body.
            HttpResponseMessage response = efetuarRequisicaoHttpSoftdesk(
                HttpMethod.Post,
                ApiIncidenteSoftdesk +
                $"?cd_area={_codigoAreaMelbeTro}&cd_usuario={_codigoUsuarioSoftdesk}&cd_cliente={_codigoClienteSoftdesk}" +
                $"&cd_filial={_codigoFilialSoftdesk}&tt_chamado={System.Net.WebUtility.UrlEncode(assunto)}&ds_chamado={System.Net.WebUtility.UrlEncode(dsChamado)}",
                dadosTicket);

            // ReasonPhrase is copied into retorno before the throw, but retorno is not returned on
            // this path.
            if (!response.IsSuccessStatusCode)
            {
                retorno.descricao = response.ReasonPhrase;
                throw new Exception(response.ReasonPhrase);
            }

            retorno.chamadoAberto = true;

            var resultado = response.Content.ReadAsStringAsync().Result;

            // The protocol number is taken from the raw response body through
            // TextoHelper.RetornaNumeros.
            retorno.numeroProtocolo = TextoHelper.RetornaNumeros(resultado);

            retorno.descricao = response.ReasonPhrase;

            return retorno;
        }

        /// <summary>
        /// Softdesk supports only opening tickets here, so comment and listing calls always throw.
        /// </summary>
        public override RetornoAberturaChamadoDTO AdicionarComentariosChamado(dynamic dadosComentario)
        {
            throw new NotSupportedException();
        }

        public override ListaChamadosDTO ListarComentariosChamados(long numeroChamado)
        {
            throw new NotSupportedException();
        }

        public override dynamic RetornaChamadosAbertos(long numeroOctaDesk)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Makes this class the handler only for SistemaHelpDesk.SoftDesk.
        /// </summary>
        public override bool SistemaHelpDesk(SistemaHelpDesk sistema)
        {
            return sistema == Domain.Enuns.SistemaHelpDesk.SoftDesk;
        }
    }
}
