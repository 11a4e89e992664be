/*
 * Saves the fields a user edits on their own profile: an optional avatar, email, name and the
 * active flag. The user is loaded by usu_id and saved with one Editar and Commit. Admin, PDV and
 * password values are left as stored.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using System.IO.Compression;
using System.Net.Mail;
using System.Net.Mime;
using System;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        public Usuario EditarProfile(int codigoEmpresa, dynamic dadosUsuario)
        {
            UsuarioRepository _Usuariorep = new UsuarioRepository(new MelbeTroContext());

            var usuario = _Usuariorep.BuscarPorId((long) dadosUsuario.usu_id);

            // The avatar is replaced only when usu_avatar.data is non-empty. compactaImagem
            // receives the data, its type and 800; any exception there stores an empty byte array
            // instead of failing the edit.
            if (!string.IsNullOrEmpty((string)dadosUsuario.usu_avatar.data))
			{
				byte[] bytes = new byte[0];
				try {
					bytes = ImagemHelper.compactaImagem((string)dadosUsuario.usu_avatar.data, (string)dadosUsuario.usu_avatar.type, 800);	
				} catch (Exception) {
					bytes = new byte[0];
				}

				usuario.SetUsu_Avatar(bytes);
			}   
            var email = new Email((string)dadosUsuario.usu_email.endereco);
            usuario.SetUsu_Email(email);

			usuario.SetUsu_Nome((string)dadosUsuario.usu_nome);
			usuario.SetUsu_Ativo((bool)dadosUsuario.usu_ativo);
            _Usuariorep.Editar(usuario);
            _Usuariorep.Commit();

            return usuario;

        }
    }
}
