/*
 * Declares user operations. These are listings by local or company, login, and access checks by
 * local and by schedule. Password checks and changes, creation, editing, lookups, activation,
 * preferences per local and dashboard type, and recovery emails are also covered. Several methods
 * take dynamic payloads, so their shape is checked only at run time.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IUsuarioAppService
    {
        IQueryable<Usuario> ListarTodos(long codigoLocal, long codigoUsuario, string filtro = null);
        List<UsuarioAcesso> ListaHorariosAcesso(int codigoEmpresa, long codigoUsuario);
        IQueryable<ListaUsuarioDTO> ListarTodosEmpresa(int codigoEmpresa, string filtro = null);
        IQueryable<Local> ListarLocais(int codigoEmpresa);
        /// <summary>
        /// Omitting codigoEmpresa passes 0.
        /// </summary>
        IQueryable<Local> ListaUsuarioLocal(long codigoUsuario, long codigoEmpresa = 0);
        Usuario EfetuarLogin(string email, string senha);
        bool VerificarAcesso(long codigoUsuario, long idEmpresaLocal, VerificarAcesso empresaLocal);
        bool VerificarAcessoLocal(long codigoLocal, long codigoUsuario);
        bool VerificarAcessoHorario(int codigoEmpresa, long codigoUsuario);
        bool ValidaSenhaAtual(string email, string senhaAtual);
        /// <summary>
        /// This Incluir builds a user from email and name; the overload below takes a company code
        /// and a dynamic payload.
        /// </summary>
        Usuario Incluir(string email, string nome);
        Usuario Incluir(int codigoEmpresa, dynamic usuario);
        Usuario Editar(int codigoEmpresa, dynamic usuario);
        Usuario EditarProfile(int codigoEmpresa, dynamic usuario);
        Usuario RetornaUsuario(string email);
        /// <summary>
        /// Overloads the email lookup above; passing a long selects lookup by user id.
        /// </summary>
        Usuario RetornaUsuario(long usuarioId);
        void Excluir(long codigoUsuario, long codigoLocal);
        Usuario RetornaUsuarioAtivarEmpresa(string dadosChave);
        bool AtivarNovoUsuario(string emailUsuario, string senhaUsuario);
        List<EmpresaLocaisDTO> ListaEmpresasLocaisPorUsuario(long codigoUsuario);
        bool SalvarPreferencias(long localId, long usuarioId, dynamic dadosPreferencias);
        PreferenciaUsuario RetornaPreferenciasUsuario(long localId, long usuarioId, int tipoDashboard);
        /// <summary>
        /// Two recovery-email entry points exist, a general one and a Gestor one, and both take
        /// only the email.
        /// </summary>
        void EnviarEmailRecuperarSenha(string email);
        void EnviarEmailRecuperarSenhaGestor(string email);
        bool AlterarSenha(dynamic dados);
        bool VerificarHashParaAlterarSenha(string email);
        void ralacionarUsuariosSuporteAoLocal(long codigoLocal);
    }
}
