/*
 * Updates an existing user from a dynamic payload. It loads the record by usu_id, overwrites
 * email, name and flags, and replaces the password only when a new one is sent, then commits.
 * After that it refreshes the user's locations, access hours and per-page permissions through
 * helpers shared with the other UsuarioAppService parts.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System.Collections.Generic;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        public Usuario Editar(int codigoEmpresa, dynamic dadosUsuario)
        {
            var repositoryUsuario = new UsuarioRepository(new MelbeTroContext());
            // The address is read from the nested usu_email.endereco field, the same shape Incluir
            // and EditarProfile expect.
            var email = new Email((string)dadosUsuario.usu_email.endereco);
            Usuario usuario;
            usuario = repositoryUsuario.BuscarPorId((long)dadosUsuario.usu_id);

            // An empty or missing usu_senha keeps the stored password. A non-empty one is decoded
            // with Base64Helper and stored as its CriptografiaHelper.Sha1 digest, the form
            // ValidaSenhaAtual compares against.
            if (!string.IsNullOrEmpty((string)dadosUsuario.usu_senha))
            {
                string senha = Base64Helper.DecodeFrom64((string)dadosUsuario.usu_senha);
                usuario.SetUsu_Senha(CriptografiaHelper.Sha1(senha));
            }
            usuario.SetUsu_Email(email);
            usuario.SetUsu_Nome((string)dadosUsuario.usu_nome);
            usuario.SetUsu_Ativo((bool)dadosUsuario.usu_ativo);
            usuario.SetUsu_Admin((bool)dadosUsuario.usu_admin);
            usuario.SetUsu_UsuarioPdv((bool)dadosUsuario.usu_usuariopdv);

            repositoryUsuario.Editar(usuario);
            // The user row is committed before the locations, hours and permissions are written,
            // so an error in those later steps leaves the user fields already saved.
            repositoryUsuario.Commit();
            relacionaUsuarioLocais(dadosUsuario, codigoEmpresa);
            AdicionarHorariosAcesso(codigoEmpresa, dadosUsuario);

            var appPermissoes = new PermissaoUsuarioAppService();

            // The list is rebuilt from dadosUsuario.listaPermissoesPaginas for the stored usu_id
            // and handed over whole to PermissaoUsuarioAppService.
            List<PermissaoUsuario> permissoesUsuario = MontarListaPermissoesUsuario(codigoEmpresa, usuario.usu_id, dadosUsuario);

            appPermissoes.AtribuirPermissoesParaUsuario(codigoEmpresa, usuario.usu_id, permissoesUsuario);

            return usuario;
        }
    }
}
