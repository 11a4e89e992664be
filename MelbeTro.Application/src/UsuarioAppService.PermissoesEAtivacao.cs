/*
 * Builds per-page permission records for a user and handles account activation and password
 * checks. MontarListaPermissoesUsuario turns the payload's listaPermissoesPaginas into one
 * PermissaoUsuario per page, each carrying a JSON string with an api view and a sistema view of
 * the same controller and method flags; Editar and Incluir pass that list to
 * PermissaoUsuarioAppService. AtivarNovoUsuario and ValidaSenhaAtual use the same password form as
 * the rest of the class: a value decoded by Base64Helper and hashed with CriptografiaHelper.Sha1.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using MelbeTro.Data.Context;
using MelbeTro.Domain.ValueObjects;
using Newtonsoft.Json;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        /// <summary>
        /// Each page in the payload needs a pagina name and a permissoes array whose elements carry
        /// controller, metodo and acesso. The objects returned here are built in memory only;
        /// nothing is saved.
        /// </summary>
        List<PermissaoUsuario> MontarListaPermissoesUsuario(int codigoEmpresa, long codigoUsuario, dynamic dadosUsuario)
        {
            List<PermissaoUsuario> ListaPermissaoUsuario = new List<PermissaoUsuario>();
            PermissaoUsuario PermissaoUsuario;
            List<PermissoesUsuario> ListaPermissoesUsuario;
            PermissoesUsuario PermissoesUsuario;
            List<PermissoesUsuarioApi> ListaPermissoesUsuarioApi;
            PermissoesUsuarioApi PermissoesUsuarioApi;
            List<MetodosPermissaoUsuarioApi> ListaMetodosPermissaoUsuarioApi;
            List<PermissoesUsuarioSistema> ListaPermissoesUsuarioSistema;
            PermissoesUsuarioSistema PermissoesUsuarioSistema;
            List<ElementosPermissaoUsuarioSistema> ListaElementosPermissaoUsuarioSistema;

            // A payload without listaPermissoesPaginas yields an empty list, which callers still
            // pass on to be assigned.
            if (dadosUsuario.listaPermissoesPaginas == null) { return ListaPermissaoUsuario; }

            foreach (var pagina in dadosUsuario.listaPermissoesPaginas)
            {
                PermissaoUsuario = new PermissaoUsuario();
                PermissaoUsuario.usu_id = codigoUsuario;
                PermissaoUsuario.emp_id = codigoEmpresa;
                PermissaoUsuario.pru_nome = (string)pagina.pagina;
                ListaPermissoesUsuario = new List<PermissoesUsuario>();
                PermissoesUsuario = new PermissoesUsuario();
                ListaPermissoesUsuarioApi = new List<PermissoesUsuarioApi>();

                PermissoesUsuarioApi = new PermissoesUsuarioApi();
                ListaMetodosPermissaoUsuarioApi = new List<MetodosPermissaoUsuarioApi>();

                ListaPermissoesUsuarioSistema = new List<PermissoesUsuarioSistema>();
                PermissoesUsuarioSistema = new PermissoesUsuarioSistema();
                // A missing page-level acesso is read as false. Element-level acesso has no such
                // default, and the bool cast needs it present.
                PermissoesUsuarioSistema.acesso = pagina.acesso == null ? false : (bool)pagina.acesso;
                ListaElementosPermissaoUsuarioSistema = new List<ElementosPermissaoUsuarioSistema>();
                foreach (var elemento in pagina.permissoes)
                {
                    // rota and controller are overwritten on every element, so the controller of
                    // the last element in permissoes is the one stored for the page.
                    PermissoesUsuarioSistema.rota = (string)elemento.controller;
                    PermissoesUsuarioApi.controller = (string)elemento.controller;
                    MetodosPermissaoUsuarioApi MetodosPermissaoUsuarioApi = new MetodosPermissaoUsuarioApi();
                    MetodosPermissaoUsuarioApi.nome = (string)elemento.metodo;
                    MetodosPermissaoUsuarioApi.acesso = (bool)elemento.acesso;
                    ListaMetodosPermissaoUsuarioApi.Add(MetodosPermissaoUsuarioApi);
                    // metodos and elementos are reassigned on each pass, but always to the same
                    // growing lists. When permissoes is empty they are never assigned.
                    PermissoesUsuarioApi.metodos = ListaMetodosPermissaoUsuarioApi;
                    ElementosPermissaoUsuarioSistema ElementosPermissaoUsuarioSistema = new ElementosPermissaoUsuarioSistema();
                    ElementosPermissaoUsuarioSistema.metodo = (string)elemento.metodo;
                    ElementosPermissaoUsuarioSistema.acesso = (bool)elemento.acesso;
                    ListaElementosPermissaoUsuarioSistema.Add(ElementosPermissaoUsuarioSistema);
                    PermissoesUsuarioSistema.elementos = ListaElementosPermissaoUsuarioSistema;
                }
                ListaPermissoesUsuarioApi.Add(PermissoesUsuarioApi);
                PermissoesUsuario.api = ListaPermissoesUsuarioApi;
                ListaPermissoesUsuarioSistema.Add(PermissoesUsuarioSistema);
                PermissoesUsuario.sistema = ListaPermissoesUsuarioSistema;
                ListaPermissoesUsuario.Add(PermissoesUsuario);
                // Worked example: page 'vendas' with one element {controller 'venda', metodo
                // 'listar', acesso true} gives pru_nome 'vendas'. Its JSON holds one object whose
                // api list has controller 'venda' with method listar true, and whose sistema list
                // has rota 'venda', the page acesso, and element listar true.
                PermissaoUsuario.pru_permissoes = Newtonsoft.Json.JsonConvert.SerializeObject(ListaPermissoesUsuario);
                ListaPermissaoUsuario.Add(PermissaoUsuario);
            }

            return ListaPermissaoUsuario;
        }

        /// <summary>
        /// Activates an account found by email and sets its password in one commit. Both arguments
        /// arrive encoded and are decoded with Base64Helper.
        /// </summary>
        public bool AtivarNovoUsuario(string emailUsuario, string senhaUsuario)
        {
            var _usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());

            // A null or empty argument returns false without touching the database. Otherwise the
            // method returns true after the commit.
            if(!string.IsNullOrEmpty(emailUsuario) && !string.IsNullOrEmpty(senhaUsuario))
            {
                _usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());

                var email = Base64Helper.DecodeFrom64(emailUsuario);
                var senha = Base64Helper.DecodeFrom64(senhaUsuario);

                // The decoded email must match the stored address exactly. ValidaSenhaAtual, by
                // contrast, lowercases both sides.
                var usuario = _usuarioRepositorio.Buscar(u => u.usu_email.Endereco == email);
                usuario.SetUsu_Ativo(true);
                usuario.SetUsu_Senha(CriptografiaHelper.Sha1(senha));

                _usuarioRepositorio.Editar(usuario);
                _usuarioRepositorio.Commit();
                return true;
            }
            return false;
        }

        public bool ValidaSenhaAtual(string email, string senhaAtual)
        {
            var _usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());
            // The plain password is decoded and hashed the same way AtivarNovoUsuario and Editar
            // store it, so the query compares digests, not plain text.
            senhaAtual = CriptografiaHelper.Sha1(Base64Helper.DecodeFrom64(senhaAtual));
            // True only when one user has this email, compared in lowercase, together with this
            // password digest.
            var usuario = _usuarioRepositorio.Buscar(u => u.usu_email.Endereco.ToLower() == email.ToLower() && u.usu_senha == senhaAtual);
            return usuario != null;

        }

        public Usuario RetornaUsuario(string email)
        {
            var _usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());
            // Exact match on the stored address, as in AtivarNovoUsuario.
            return _usuarioRepositorio.Buscar(u => u.usu_email.Endereco == email);
        }
    }
}
