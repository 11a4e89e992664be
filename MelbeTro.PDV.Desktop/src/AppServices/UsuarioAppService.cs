/*
 * Bridges the logged-in session held in Program and the local Usuario table. Incluir copies the
 * session's code, name and email, plus a SHA-1 hash of the session password, into an active,
 * non-support user and inserts or updates it. The profile methods then load that same record by
 * the session code. RetornarAvatar returns the name and the avatar as JSON, with the image in
 * Base64. EditarProfile deserializes JSON from the caller, writes the email, name and decoded
 * avatar back to the record, and saves it.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class UsuarioAppService
    {
        private RepositorioBase<Usuario> _repositorioUsuario = new RepositorioBase<Usuario>(new Data.Local.BancoDados());

        #region Usuario Front
        public Usuario Incluir()
        {
            Usuario usuario = new Usuario();
            usuario.usu_id = Program.DadosLogin.codigo;
            usuario.usu_nome = Program.DadosLogin.nome;
            usuario.usu_email = Program.DadosLogin.email;
            usuario.usu_senha = CriptografiaHelper.Sha1(Program.SenhaUsuario);
            usuario.usu_ativo = true;
            usuario.usu_suporte = false;

            return _repositorioUsuario.IncluirOuEditar(usuario);
        }

		public string dadosUsuarioLogado()
		{
            return JsonConvert.SerializeObject(Program.DadosLogin);
		}
		#endregion

		#region Profile
		public string RetornarAvatar()
        {
            var usuario = _repositorioUsuario.BuscarPorId(Program.DadosLogin.codigo);
            // The empty string is kept when the stored avatar is null or zero-length, so the JSON
            // always has a data field.
            string image = "";
            if (usuario.usu_avatar != null && usuario.usu_avatar.Length > 0)
            {
                image = ImagemHelper.converteByteToBase64(usuario.usu_avatar);
            }
            UsuarioProfileDTO retorno = new UsuarioProfileDTO
            {
                usu_nome = usuario.usu_nome,
                usu_avatar = new Avatar { data = image },
            };

            return JsonConvert.SerializeObject(retorno);
        }

        public bool EditarProfile(dynamic dadosUsuario)
        {
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            UsuarioProfileDTO usuarioProfileDTO = serializer.Deserialize<UsuarioProfileDTO>(dadosUsuario);
            // The avatar starts empty, so a missing or undecodable image is saved as an empty
            // array and replaces any earlier avatar.
            byte[] bitmap = new byte[] { };

            if (!string.IsNullOrEmpty(usuarioProfileDTO.usu_avatar.data))
            {
                try
                {
                    bitmap = ImagemHelper.converteBase64ToByte(usuarioProfileDTO.usu_avatar.data, usuarioProfileDTO.usu_avatar.type);
                }
                catch (System.Exception)
                {
                    bitmap = new byte[] { };
                }
            }

            var usuario = _repositorioUsuario.BuscarPorId(Program.DadosLogin.codigo);
            usuario.usu_email = usuarioProfileDTO.usu_email;
            usuario.usu_nome = usuarioProfileDTO.usu_nome;
            usuario.usu_avatar = bitmap;
            _repositorioUsuario.Editar(usuario);

            // Always returns true, because errors from the lookup or the save are not caught here
            // and surface as exceptions.
            return true;
		}
		#endregion
	}
}
