using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    /// <summary>
    /// Account activation and password recovery: a new user starts inactive and activates the
    /// account through AtivarNovoUsuario with the key the activation e-mail carries; a forgotten
    /// password is changed through the hash kept in usu_hashalterasenha and sent by e-mail.
    /// </summary>
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        public Usuario Incluir(string email, string nome)
        {
            var usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());
            var usuario = new Usuario(new Email(email), CriptografiaHelper.Sha1(TextoHelper.GerarSenha()), nome, DateTime.Now, false, null, null, DateTime.Now);

            usuarioRepositorio.Inserir(usuario);
            usuarioRepositorio.Commit();

            EnviarEmailAtivacaoContaUsuarioGestorWeb(usuario.usu_email.Endereco, usuario.usu_nome);

            return usuario;
        }

        /// <summary>
        /// A new user with access to the branch (the salesperson's user, VendedorAppService).
        /// </summary>
        public Usuario Incluir(string email, string nome, long codigoLocal)
        {
            var usuario = Incluir(email, nome);
            IncluirAcessoUsuarioLocal(usuario.usu_id, codigoLocal);
            return usuario;
        }

        public void IncluirAcessoUsuarioLocal(long codigoUsuario, long codigoLocal)
        {
            MelbeTroContext ctx = new MelbeTroContext();
            UsuarioRepository usuarioRepository = new UsuarioRepository(ctx);
            Usuario usuario = usuarioRepository.BuscarPorId(codigoUsuario);
            usuarioRepository.carregarDadosRelacionados(usuario, "Locais");

            usuario.Locais.Add(new LocalRepository(ctx).BuscarPorId(codigoLocal));
            usuarioRepository.Editar(usuario);
            usuarioRepository.Commit();
        }

        /// <summary>
        /// The key is the e-mail in base 64, as AtivarNovoUsuario and RetornaUsuarioAtivarEmpresa read it.
        /// </summary>
        public void EnviarEmailAtivacaoContaUsuarioGestorWeb(string email, string nome)
        {
            var corpo = "Olá " + nome + ",<br/><br/>Sua conta no Gestor Web foi criada. Para ativá-la e definir sua senha, use a chave de ativação:<br/><br/><b>"
                        + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(email)) + "</b>";

            new EnviaEmailAppService().EnviarEmailMelbeTro("Ativação de conta", corpo, true, new List<string> { email });
        }

        public void EnviarEmailRecuperarSenha(string email)
        {
            EnviarHashAlteracaoSenha(email, "Recuperação de senha");
        }

        public void EnviarEmailRecuperarSenhaGestor(string email)
        {
            EnviarHashAlteracaoSenha(email, "Recuperação de senha - Gestor Web");
        }

        /// <summary>
        /// True when some user holds this password-change hash.
        /// </summary>
        public bool VerificarHashParaAlterarSenha(string email)
        {
            return !string.IsNullOrEmpty(email) && new UsuarioRepository(new MelbeTroContext()).Buscar(u => u.usu_hashalterasenha == email) != null;
        }

        /// <summary>
        /// dados.hash is the hash the e-mail carried and dados.senha the new password; the hash
        /// serves once.
        /// </summary>
        public bool AlterarSenha(dynamic dados)
        {
            string hash = (string)dados.hash;
            string senha = (string)dados.senha;
            var usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());
            var usuario = string.IsNullOrEmpty(hash) ? null : usuarioRepositorio.Buscar(u => u.usu_hashalterasenha == hash);

            if (usuario == null)
                return false;

            usuario.SetUsu_Senha(CriptografiaHelper.Sha1(senha));
            usuario.SetUsu_HashAlteraSenha(null);
            usuarioRepositorio.Editar(usuario);
            usuarioRepositorio.Commit();
            return true;
        }

        private void EnviarHashAlteracaoSenha(string email, string titulo)
        {
            var usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());
            var usuario = usuarioRepositorio.Buscar(u => u.usu_email.Endereco.ToLower() == email.ToLower());

            if (usuario == null)
                throw new Exception("Usuário não localizado com o e-mail informado.");

            var hash = CriptografiaHelper.Sha1(usuario.usu_email.Endereco + Guid.NewGuid());
            usuario.SetUsu_HashAlteraSenha(hash);
            usuarioRepositorio.Editar(usuario);
            usuarioRepositorio.Commit();

            var corpo = "Olá " + usuario.usu_nome + ",<br/><br/>Para cadastrar uma nova senha, use o código:<br/><br/><b>" + hash + "</b>";
            new EnviaEmailAppService().EnviarEmailMelbeTro(titulo, corpo, true, new List<string> { usuario.usu_email.Endereco });
        }
    }
}
