/*
 * Creates a new user from a dynamic payload and sets up everything around it. The avatar is
 * compacted, a generated password is hashed, and the Usuario is inserted and committed. The new
 * usu_id is then written back into the payload, because relacionaUsuarioLocais,
 * AdicionarHorariosAcesso and MontarListaPermissoesUsuario all read from dadosUsuario. Permissions
 * are assigned next, and an activation email goes to the new address last.
 */
using MelbeTro.Agents;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        public Usuario Incluir(int codigoEmpresa, dynamic dadosUsuario)
        {
            var usu_avatar = new byte[0];

            // Unlike EditarProfile, the avatar is always processed here. A missing usu_avatar or
            // an unreadable image throws inside the try, and the user is created with an empty
            // byte array.
            try
            {

                usu_avatar = ImagemHelper.compactaImagem((string)dadosUsuario.usu_avatar.data, (string)dadosUsuario.usu_avatar.type, 800);
            }
            catch (Exception)
            {
                usu_avatar = new byte[0];
            }
           
            var email = new Email((string)dadosUsuario.usu_email.endereco);
            // The initial password comes from TextoHelper.GerarSenha and is kept only as its Sha1
            // digest. The user's own password is set later by AtivarNovoUsuario.
            var senhaCriptografada = CriptografiaHelper.Sha1(TextoHelper.GerarSenha());

            var novoUsuario = new Usuario(
                email,
                senhaCriptografada,
                (string)dadosUsuario.usu_nome,
                DateTime.Today,
                (bool)dadosUsuario.usu_ativo,
                usu_avatar,
                (string)dadosUsuario.usu_hashalterasenha,
                DateTime.Now,
                (bool)dadosUsuario.usu_admin,
                (bool)dadosUsuario.usu_usuariopdv,
                false,
                false
            );

            var usuarioRepository = new UsuarioRepository(new MelbeTroContext());

            usuarioRepository.Inserir(novoUsuario);
            usuarioRepository.Commit();

            // usu_id is read from novoUsuario only after Commit and copied into the payload,
            // because the location and hours helpers below take dadosUsuario, not the entity.
            dadosUsuario.usu_id = novoUsuario.usu_id;

            relacionaUsuarioLocais(dadosUsuario, codigoEmpresa);

            AdicionarHorariosAcesso(codigoEmpresa, dadosUsuario);

            var servicoPermissoesUsuario = new PermissaoUsuarioAppService();

            List<PermissaoUsuario> permissoes = MontarListaPermissoesUsuario(codigoEmpresa, novoUsuario.usu_id, dadosUsuario);

            servicoPermissoesUsuario.AtribuirPermissoesParaUsuario(codigoEmpresa, novoUsuario.usu_id, permissoes);

            // Sent only after the user, locations, hours and permissions are stored, so an earlier
            // failure sends no email.
            EnviarEmailAtivacaoContaUsuarioGestorWeb(novoUsuario.usu_email.Endereco, novoUsuario.usu_nome);

            return novoUsuario;
        }
    }
}
