/*
 * Authenticates a PDV user against the local database and, when needed, against the API, then
 * records the session in Program's static fields. EfetuarLogin hashes the password with SHA-1 and
 * looks the user up locally. If the user is absent and the API is reachable, it generates a token,
 * has UsuarioAppService include the user, and repeats the lookup. After a successful login it
 * requests a token with the stored credentials and then runs the data synchronization, in that
 * order. Results reach the page as serialized LoginDTO objects.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class LoginAppService
    {
        /// <summary>
        /// Each repository gets its own BancoDados instance.
        /// </summary>
        private RepositorioBase<Usuario> _repositorioUsuario = new RepositorioBase<Usuario>(new BancoDados());
        private RepositorioBase<Vendedor> _repositorioVendedor = new RepositorioBase<Vendedor>(new BancoDados());
        private RepositorioBase<FormaPagamento> _repositorioFpg = new RepositorioBase<FormaPagamento>(new BancoDados());

        public string ErrorFunction()
        {
            return null;
        }

        public string Listar()
        {
            return JsonConvert.SerializeObject(_repositorioUsuario.ListarTodos());
        }

        public string EfetuarLogin(string emailUsuario, string senhaUsuario)
        {
            var novoObj = new RetornoLogin();
            novoObj.email = emailUsuario;

            // Only the SHA-1 hash is compared, so a local record matches only if it holds the
            // password in that same hashed form.
            var senha = CriptografiaHelper.Sha1(senhaUsuario);

            var usuario = _repositorioUsuario.Buscar(u => u.usu_email == emailUsuario && u.usu_senha == senha);
            Vendedor vendedor;
            if (usuario == null)
            {
                //Validar na API caso exista com senha alterada
                if (Internet.Conectado())
                {
                    // With internet available but the API flagged as down, the login is refused
                    // with a retry message instead of falling through.
                    if (!Program.connectionApi)
                    {
                        return JsonConvert.SerializeObject(new LoginDTO(false, "Não foi possível validar seu login, API encontra-se instável  no momento . Tente Novamente dentro de alguns instantes!"));
                    }if (Program.connectionApi)
                    {
                        LoginMelbeTroService api = new LoginMelbeTroService();
                        Dictionary<string, object> dadosLogin = new Dictionary<string, object>
                        {
                            { "email",  emailUsuario},
                            { "senha", senhaUsuario },
                        };

                        // The session fields are set before the API call and the user inclusion
                        // that follow.
                        Program.DadosLogin = novoObj;
                        Program.SenhaUsuario = senhaUsuario;


                        if (api.GeraTokenAutenticacao(dadosLogin))
                        {
                            UsuarioAppService usuarioAppService = new UsuarioAppService();
                            usuarioAppService.Incluir();

                            // This is the same email-and-hash lookup as before, so it succeeds
                            // only if the included record matches the typed password's hash.
                            usuario = _repositorioUsuario.Buscar(u => u.usu_email == emailUsuario && u.usu_senha == senha);
                        }
                        else
                            return JsonConvert.SerializeObject(new LoginDTO(false, "Usuário ou Senha Incorretos. Tente Novamente!"));
                    }
                }
                else
                {
                    // Without internet, an unknown user gets the same message as a password
                    // rejected by the API.
                    return JsonConvert.SerializeObject(new LoginDTO(false, "Usuário ou Senha Incorretos. Tente Novamente!"));
                }
            }

            // A blocked user is refused even after a successful API check.
            if (!usuario.usu_ativo)
            {
                return JsonConvert.SerializeObject(new LoginDTO(false, "Usuário bloqueado!"));
            }            
            
            vendedor = _repositorioVendedor.Buscar(v => v.usu_id == usuario.usu_id);
            // Program.VendedorUsuario is assigned only when a seller is linked to this user.
            if (vendedor != null)
            {
                Program.VendedorUsuario = vendedor.ven_id;
            }
            
            novoObj.codigo = usuario.usu_id;
            novoObj.nome = usuario.usu_nome;
            Program.DadosLogin = novoObj;
            Program.SenhaUsuario = senhaUsuario;
            // Read later by AplicacaoService.RetornaUserIsSuporte.
            Program.usuarioSuporte = usuario.usu_suporte;

            if (usuario != null)
            {
                // ObterToken reads Program.DadosLogin.email and Program.SenhaUsuario, so the
                // assignments above must come first. If ObterToken leaves DadosLogin null, novoObj
                // is put back.
                ObterToken();
                if (Program.DadosLogin == null)
                {
                    Program.DadosLogin = novoObj;
                }
            }

            // Synchronization runs after the token request, still inside the login call.
            verificaAtualizacaoDados();

            return JsonConvert.SerializeObject(new LoginDTO(true, "Ok"));
        }

        private void ObterToken()
        {
            // Se tiver conexão, obtem usuário e token de conexão para sincronização via REST 
            if (Internet.Conectado() && Program.connectionApi)
            {
                LoginMelbeTroService api = new LoginMelbeTroService();
                Dictionary<string, object> dadosLogin = new Dictionary<string, object>
                {
                    { "email",  Program.DadosLogin.email},
                    { "senha", Program.SenhaUsuario },
                };

                // O download do login que segue precisa do token: espera a resposta.
                api.GeraTokenAutenticacaoAsync(dadosLogin).Wait();
            }
        }


        public string RetornaAcesso()
        {
            string retorno = "";

            // Returns an empty string when offline or when the API is down. Otherwise the
            // logged-in user's code, cast to int, is checked by the API.
            if (Internet.Conectado() && Program.connectionApi)
            {
                LoginMelbeTroService api = new LoginMelbeTroService();
                retorno = api.verificaAcessoUsuario((int)Program.DadosLogin.codigo);
            }

            return retorno;

        }

        private void verificaAtualizacaoDados()
        {
            SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();
         
            sincronizaDadosAppService.AtualizarDadosNoLogin();
        }
    }
}
