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
            var email = new Email((string)dadosUsuario.usu_email.endereco);
            Usuario novoUsuario;
            novoUsuario = repositoryUsuario.BuscarPorId((long)dadosUsuario.usu_id);

            if (!string.IsNullOrEmpty((string)dadosUsuario.usu_senha))
            {
                string str = Base64Helper.DecodeFrom64((string)dadosUsuario.usu_senha);
                novoUsuario.SetUsu_Senha(CriptografiaHelper.Sha1(str));
            }
            novoUsuario.SetUsu_Email(email);
            novoUsuario.SetUsu_Nome((string)dadosUsuario.usu_nome);
            novoUsuario.SetUsu_Ativo((bool)dadosUsuario.usu_ativo);
            novoUsuario.SetUsu_Admin((bool)dadosUsuario.usu_admin);
            novoUsuario.SetUsu_UsuarioPdv((bool)dadosUsuario.usu_usuariopdv);

            repositoryUsuario.Editar(novoUsuario);
            repositoryUsuario.Commit();
            relacionaUsuarioLocais(dadosUsuario, codigoEmpresa);
            AdicionarHorariosAcesso(codigoEmpresa, dadosUsuario);

            var appPermissoes = new PermissaoUsuarioAppService();

            List<PermissaoUsuario> permissoesUsuario = MontarListaPermissoesUsuario(codigoEmpresa, novoUsuario.usu_id, dadosUsuario);

            appPermissoes.AtribuirPermissoesParaUsuario(codigoEmpresa, novoUsuario.usu_id, permissoesUsuario);

            return novoUsuario;
        }
    }
}
