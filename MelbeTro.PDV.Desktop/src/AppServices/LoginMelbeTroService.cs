/*
 * Authenticates a user against the remote API and queries it for the user's companies, locations
 * and sales-hour access. Login posts email and password as form-encoded content to Login/Login,
 * and on HTTP 200 stores the deserialized RetornoLogin and the password in static fields on
 * Program, which later requests read. The async variant clears that state first, fills it when the
 * post completes, then runs the company data check. Listing methods return the raw response body,
 * or an empty string on any non-OK status.
 */
using MelbeTro.Data.Local;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.DTO;
using System.Web.Script.Serialization;
using MelbeTro.Data.Local.Repositorios;
using System.Web;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class LoginMelbeTroService
    {
        /// <summary>
        /// Método utilizado para validar login e senha do usuário para realizar operação do PDV Online
        /// </summary>
        /// <param name="dados">Login e Senha do Usuário</param>
        /// <returns>Se autenticou com sucesso e gerou o Token retorna true caso contrário false</returns>
        public Boolean GeraTokenAutenticacao( Dictionary<string, Object> dados)
        {
            // Both keys must be present in dados: a missing key throws KeyNotFoundException and a
            // null value fails on ToString.
            var valoresRequisicao =
            new FormUrlEncodedContent(new Dictionary<string, string>()
            {
                {"email", dados["email"].ToString()},
                {"senha", dados["senha"].ToString()}
            });

            Http requisitaWeb = new Http();
            Tuple<HttpStatusCode, String> retorno = requisitaWeb.Post(Program.ApiMelbeTro + "Login/Login", valoresRequisicao, false);

            if (retorno.Item1 == HttpStatusCode.OK)
            {
                // Only a 200 reply changes the stored login data; any other status returns false
                // and leaves the previous values in place.
                Program.DadosLogin = JsonConvert.DeserializeObject<RetornoLogin>(retorno.Item2);
                Program.SenhaUsuario = dados["senha"].ToString();
                return true;
            }
            return false;
        }

        public Task GeraTokenAutenticacaoAsync(Dictionary<string, Object> dados)
        {

            var valoresRequisicao =
            new FormUrlEncodedContent(new Dictionary<string, string>()
            {
                {"email", dados["email"].ToString()},
                {"senha", dados["senha"].ToString()}
            });

            // Because the login data is cleared before the request, it stays null afterwards
            // unless the reply was 200 and parsed.
            Program.DadosLogin = null;
            Task<Tuple<HttpStatusCode, String>> retorno = new Http().PostAsync(Program.ApiMelbeTro + "Login/Login", valoresRequisicao, false);
            // The returned task is the continuation, so awaiting it also waits for the stored
            // login data and the company check.
            return retorno.ContinueWith(x =>
            {
                if (retorno.IsCompleted)
                {
                    // Any exception here, from a faulted request read through Result or from
                    // parsing, is caught, so the task still completes normally.
                    try
                    {
                        if (retorno.Result.Item1 == HttpStatusCode.OK)
                        {
                            Program.DadosLogin = JsonConvert.DeserializeObject<RetornoLogin>(retorno.Result.Item2);
                            Program.SenhaUsuario = dados["senha"].ToString();
                            new EmpresaAppService().VerificarDadosEmpresa();
                        }
                    }
                    catch { }
                }
            });
        }

        public String listaEmpresasUsuario()
        {
            Http requisitaWeb = new Http();
            Tuple<HttpStatusCode, String> retorno = requisitaWeb.Get(Program.ApiMelbeTro + "Empresa/ListarEmpresaUsuario", true);

            if (retorno.Item1 == HttpStatusCode.OK)
            {
                return retorno.Item2;
            }
            return "";
        }

        public String listaLocaisUsuario(int codigoEmpresa)
        {
            Http requisitaWeb = new Http();
            // The company code goes straight into the query string, so 5 requests
            // Local/ListarLocalUsuario?codigoEmpresa=5.
            Tuple<HttpStatusCode, String> retorno = requisitaWeb.Get(Program.ApiMelbeTro + $"Local/ListarLocalUsuario?codigoEmpresa={codigoEmpresa}", true);

            if (retorno.Item1 == HttpStatusCode.OK)
            {
                return retorno.Item2;
            }
            return "";
        }
        public String verificaAcessoUsuario(int codigoUsuario)
        {
            RepositorioBase<MelbeTro.Data.Local.Entidades.Usuario> repositorioUsuario = new RepositorioBase<MelbeTro.Data.Local.Entidades.Usuario>(new BancoDados());
            var usuario = repositorioUsuario.Buscar(usu => usu.usu_id == codigoUsuario);
            Http requisitaWeb = new Http();
            String retorno = "";

            // Program.CodigoEmpresa and Program.CodigoLocal must already be set. Only an
            // Unauthorized status produces a message; every other status yields the empty string.
            var resposta = requisitaWeb.Get(Program.ApiMelbeTro + $"Usuario/VerificarAcessoLocalHorarioPDV?codigoEmpresa={Program.CodigoEmpresa}&&codigoLocal={Program.CodigoLocal}&&idUsuarioLogado={codigoUsuario}", false).Item1;
            if (resposta == HttpStatusCode.Unauthorized)
            {
                retorno = "Você está fora do horário autorizado para realizar vendas!";
            }


            return retorno;
        }
    }
}
