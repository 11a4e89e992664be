/*
 * Handles login and access checks for users. EfetuarLogin matches a hashed password and email,
 * builds the day's notifications from the previous login time, then records the new one.
 * VerificarAcesso and VerificarAcessoHorario decide access from the user's locals and per-company,
 * per-weekday time rules. VerificarAcessoLocal checks only local membership, and ListarTodos lists
 * a local's users. The methods shown load their data through a new MelbeTroContext each time.
 */
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        private MelbeTroContext _contexto;

        /// <summary>
        /// The context is optional. When it is null, a new MelbeTroContext is created, so _contexto
        /// is never null after construction.
        /// </summary>
        public UsuarioAppService(MelbeTroContext contexto = null)
        {
            _contexto = (contexto != null) ? contexto : new MelbeTroContext();
        }

        public Usuario EfetuarLogin(string email, string senha)
        {
            UsuarioRepository repositorio = new UsuarioRepository(new MelbeTroContext());
            // The stored password is compared as a SHA-1 hash, so the plain text from the caller
            // is hashed before the query.
            senha = CriptografiaHelper.Sha1(senha);

            // Email is compared case-insensitively by lowering both sides. The hashed password
            // must match exactly.
            Usuario usuario = repositorio.Buscar(u => u.usu_email.Endereco.ToLower() == email.ToLower() && u.usu_senha == senha);

            if (usuario == null)
            {
                // A failed login changes nothing, so usu_ultimologin stays as it was.
                return null;
            }

            NotificacaoAppService notificacaoAppService = new NotificacaoAppService();
            // This must run before SetUsu_UltimoLogin, because it receives the previous login time
            // and would otherwise get the current moment.
            notificacaoAppService.GerarNotificacoesDoDia(usuario.usu_id, usuario.usu_ultimologin);

            usuario.SetUsu_UltimoLogin(DateTime.Now);

            repositorio.Editar(usuario);
            // Commit saves the new last-login time. Without it, the next login would still see the
            // old value.
            repositorio.Commit();

            return usuario;
        }

        public bool VerificarAcesso(long codigoUsuario, long idEmpresaLocal, VerificarAcesso empresaLocal)
        {
            UsuarioRepository repositorio = new UsuarioRepository(new MelbeTroContext());
            Usuario usuario = repositorio.Buscar(u => u.usu_id == codigoUsuario);
            repositorio.carregarDadosRelacionados(usuario, "Locais");

            if (usuario.Locais == null)
            {
                return false;
            }

            // In Empresa mode idEmpresaLocal is a company id, cast to int, and any active local of
            // that company grants access. Time rules are not checked in this mode. In the other
            // mode it is a local id.
            if (empresaLocal == MelbeTro.Domain.Enuns.VerificarAcesso.Empresa)
            {
                int idEmpresa = (int)idEmpresaLocal;
                if (usuario.Locais.Where(l => l.emp_id == idEmpresa && l.loc_ativo).DefaultIfEmpty(null).FirstOrDefault() != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            repositorio.carregarDadosRelacionados(usuario, "UsuariosAcessos");
            Local localAcesso = usuario.Locais.Where(l => l.loc_id == idEmpresaLocal && l.loc_ativo).DefaultIfEmpty(null).FirstOrDefault();
            if (usuario.UsuariosAcessos.Count() == 0)
            {
                // A user with no time rules at all is allowed wherever they have an active local.
                return localAcesso != null;
            }

            if (localAcesso == null)
            {
                return false;
            }

            // Rules only apply to the company of the chosen local. If that company has none,
            // access is granted.
            if (usuario.UsuariosAcessos.Where(u => u.emp_id == localAcesso.emp_id).Count() == 0)
            {
                return true;
            }

            // DayOfWeek counts Sunday as 0, so uac_dia is compared on that scale.
            int diaSemanaAtual = (int)DateTime.Today.DayOfWeek;

            List<UsuarioAcesso> usuarioAcessos = usuario.UsuariosAcessos.Where(u => u.emp_id == localAcesso.emp_id && u.uac_dia == diaSemanaAtual).ToList();
            if (usuarioAcessos.Count == 0)
            {
                return true;
            }

            bool permissao = true;

            // Rules are read in list order. A blocked rule returns false and a window containing
            // now returns true, so whichever comes first decides. Rules with no start time are
            // skipped, and if all are skipped the result stays true.
            foreach (UsuarioAcesso ua in usuarioAcessos)
            {
                if (ua.uac_bloqueado)
                {
                    return false;
                }
                if (ua.uac_horainicial != null)
                {
                    DateTime horaInicial = ua.uac_horainicial.Value;
                    DateTime horaFinal = ua.uac_horafinal.Value;
                    DateTime DataInicial = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, horaInicial.Hour, horaInicial.Minute, horaInicial.Second);
                    DateTime DataFinal = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, horaFinal.Hour, horaFinal.Minute, horaFinal.Second);

                    // A start later than the end means the window crosses midnight. For 22:00 to
                    // 06:00 at 02:00, the start moves back to yesterday's 22:00. At 23:00 the end
                    // moves to tomorrow's 06:00. At 12:00 the end moves to tomorrow, but 12:00 is
                    // before today's 22:00, so this rule gives no access.
                    if (horaInicial.TimeOfDay > horaFinal.TimeOfDay)
                    {
                        if (DateTime.Now.TimeOfDay <= horaFinal.TimeOfDay)
                        {
                            DataInicial = DataInicial.AddDays(-1);
                        }
                        else
                        {
                            DataFinal = DataFinal.AddDays(1);
                        }
                    }

                    permissao = (DateTime.Now >= DataInicial && DateTime.Now <= DataFinal);

                    if (permissao)
                    {
                        return true;
                    }
                }
            }
            return permissao;
        }

        public bool VerificarAcessoLocal(long codigoLocal, long codigoUsuario)
        {
            UsuarioRepository repositorio = new UsuarioRepository(new MelbeTroContext());
            Usuario usuario = repositorio.Buscar(u => u.usu_id == codigoUsuario);
            repositorio.carregarDadosRelacionados(usuario, "Locais");

            if (usuario.Locais == null)
            {
                return false;
            }

            // Unlike VerificarAcesso, loc_ativo is not checked here, so an inactive local still
            // counts.
            if (usuario.Locais.Where(l => l.loc_id == codigoLocal).DefaultIfEmpty(null).FirstOrDefault() == null)
            {
                return false;
            }

            return true;
        }

        public bool VerificarAcessoHorario(int codigoEmpresa, long codigoUsuario)
        {
            UsuarioRepository repositorio = new UsuarioRepository(new MelbeTroContext());
            Usuario usuario = repositorio.Buscar(u => u.usu_id == codigoUsuario);
            repositorio.carregarDadosRelacionados(usuario, "UsuariosAcessos");

            // With no rules for this company, or none for today, access is granted.
            if (usuario.UsuariosAcessos.Where(u => u.emp_id == codigoEmpresa).Count() == 0)
            {
                return true;
            }

            int diaSemanaAtual = (int)DateTime.Today.DayOfWeek;

            List<UsuarioAcesso> usuarioAcessos = usuario.UsuariosAcessos.Where(u => u.emp_id == codigoEmpresa && u.uac_dia == diaSemanaAtual).ToList();
            if (usuarioAcessos.Count == 0)
            {
                return true;
            }

            bool permissao = true;

            foreach (UsuarioAcesso ua in usuarioAcessos)
            {
                if (ua == null)
                {
                    return true;
                }

                if (ua.uac_bloqueado)
                {
                    return false;
                }

                if (ua.uac_horainicial != null)
                {
                    DateTime horaInicial = ua.uac_horainicial.Value;
                    DateTime horaFinal = ua.uac_horafinal.Value;
                    DateTime DataInicial = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, horaInicial.Hour, horaInicial.Minute, horaInicial.Second);
                    DateTime DataFinal = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, horaFinal.Hour, horaFinal.Minute, horaFinal.Second);

                    // Only the end moves forward for a window that crosses midnight. For 22:00 to
                    // 06:00, the window runs from today's 22:00 to tomorrow's 06:00.
                    if (horaInicial.TimeOfDay > horaFinal.TimeOfDay)
                    {
                        DataFinal = DataFinal.AddDays(1);
                    }

                    permissao = (DateTime.Now >= DataInicial && DateTime.Now <= DataFinal);

                    if (permissao)
                    {
                        return true;
                    }
                }
            }
            return permissao;
        }

        public IQueryable<Usuario> ListarTodos(long codigoLocal, long codigoUsuario, string filtro = null)
        {
            UsuarioRepository repositorio = new UsuarioRepository(new MelbeTroContext());
            Usuario usuarioLogado = repositorio.BuscarPorId(codigoUsuario);
            LocalRepository localRepository = new LocalRepository(new MelbeTroContext());
            Local local = localRepository.Buscar(l => l.loc_id == codigoLocal);
            localRepository.carregarDadosRelacionados(local, "Usuarios");

            // Users who are not support staff never see support users in the list. Support users
            // see everyone in the local.
            if (usuarioLogado.usu_suporte.Equals(false))
            {
                if (!string.IsNullOrEmpty(filtro))
                {
                    // The name filter ignores case through ToUpper, but the email filter is
                    // case-sensitive. The filter runs over the loaded Usuarios collection, so
                    // AsQueryable wraps an in-memory sequence and does not build a database query.
                    return local.Usuarios.Where(u => !u.usu_suporte && (u.usu_nome.ToUpper().Contains(filtro.ToUpper()) || u.usu_email.Endereco.Contains(filtro))).AsQueryable();
                }
                return local.Usuarios.Where(u => !u.usu_suporte).AsQueryable();
            }
            else
            {
                if (!string.IsNullOrEmpty(filtro))
                {
                    return local.Usuarios.Where(u => u.usu_nome.ToUpper().Contains(filtro.ToUpper()) || u.usu_email.Endereco.Contains(filtro)).AsQueryable();
                }
                return local.Usuarios.AsQueryable();
            }
        }

    }
}
