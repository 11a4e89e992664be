/*
 * Checks the credentials sent with REST server calls. AutenticaUsuario unpacks the Authorization
 * header and looks for an active local user with that e-mail and password hash, returning false on
 * any mismatch. RetornaErroAutenticacao writes a JSON 401 reply and returns the same context.
 */
using System;
using System.Text;
using Grapevine.Interfaces.Server;
using Grapevine.Shared;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using Newtonsoft.Json;

namespace MelbeTro.PDV.Desktop.RestServer
{
    /// <summary>
    /// Confere o cabeçalho Authorization que o aplicativo manda em cada chamada: o mesmo que /login recebe,
    /// base64 do inverso de "base64(email)|base64(senha)", checado contra o usuário ativo do banco local.
    /// </summary>
    public static class Autenticacao
    {
        public static bool AutenticaUsuario(IHttpContext context)
        {
            var authHeader = context.Request.Headers.Get("Authorization");

            if (string.IsNullOrEmpty(authHeader))
                return false;

            try
            {
                var token = TextoHelper.ReverseString(Base64Helper.DecodeFrom64(authHeader));
                var partes = token.Split('|');

                // Base64 never contains "|", so any count other than one separator means a
                // malformed header.
                if (partes.Length != 2)
                    return false;

                var emailUsuario = Base64Helper.DecodeFrom64(partes[0]);
                // Only the hash is compared with usu_senha, so stored passwords must come from
                // this same CriptografiaHelper.Sha1.
                var senhaUsuario = CriptografiaHelper.Sha1(Base64Helper.DecodeFrom64(partes[1]));

                var usuario = new RepositorioBase<Usuario>(new BancoDados())
                    .Buscar(u => u.usu_email == emailUsuario && u.usu_senha == senhaUsuario && u.usu_ativo == true);

                return usuario != null;
            }
            catch (FormatException)
            {
                // A FormatException from any decode counts as a failed login; other exceptions are
                // not caught here.
                return false;
            }
        }

        public static IHttpContext RetornaErroAutenticacao(IHttpContext context)
        {
            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.SendResponse(HttpStatusCode.Unauthorized, JsonConvert.SerializeObject("Erro de autenticacao. Usuário ou senha inválidos..."));
            return context;
        }
    }
}
