/*
 * Reads and maintains users, their places and their dashboard preferences. Users and places come
 * from the relational context, mostly through a new context per call. Preferences live in a
 * MongoDB collection. ralacionarUsuariosSuporteAoLocal instead works on the shared _contexto.
 * Several methods load a related collection by name and then filter it in memory. The sync
 * download returns active users linked to a place through parameterized SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO;
using System.Data.SqlClient;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        public Usuario RetornaUsuario(long usuarioId)
        {
            UsuarioRepository usuRep = new UsuarioRepository(new MelbeTroContext());
            return usuRep.BuscarPorId(usuarioId);
        }
        /// <summary>
        /// The company id is an int written straight into the SQL. The filter travels as parameter
        /// {0} wrapped in %, so "ana" matches any name or e-mail containing it, ignoring case.
        /// DISTINCT keeps a user linked to several places of the same company to a single row.
        /// </summary>
        public IQueryable<ListaUsuarioDTO> ListarTodosEmpresa(int codigoEmpresa, string filtro = null)
        {
            var valoresFiltro = new List<object>();
            var rep = new RepositoryBase<ListaUsuarioDTO>(new MelbeTroContext());

            var comandoSql = @"SELECT DISTINCT Usuario.usu_id, Usuario.usu_email, Usuario.usu_nome from Usuario 
                                   INNER JOIN usuario_local ON usuario_local.usu_id = Usuario.usu_id 
                                   INNER JOIN Local ON (Local.loc_id = usuario_local.loc_id AND Local.emp_id = " + codigoEmpresa.ToString() + ") WHERE Usuario.usu_ativo = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                valoresFiltro.Add("%" + filtro + "%");

                comandoSql = comandoSql + " AND (Usuario.usu_nome ilike {0} OR Usuario.usu_email ilike {0})";
            }
            return rep.ComandoSql(comandoSql, valoresFiltro);
        }

        /// <summary>
        /// Removes only the link between the user and the place, not the user. Nothing is committed
        /// when no such link exists.
        /// </summary>
        public void Excluir(long codigoUsuario, long codigoLocal){

            UsuarioRepository usuRep = new UsuarioRepository(new MelbeTroContext());
            var usuario = usuRep.BuscarPorId(codigoUsuario);
            usuRep.carregarDadosRelacionados(usuario, "Locais");
            var local=usuario.Locais.Where(l=>l.loc_id== codigoLocal).FirstOrDefault();
            if (local != null)
            {
                usuario.Locais.Remove(local);
                usuRep.Commit();
            }
        }

        /// <summary>
        /// Inactive places are filtered out in memory after the whole Locais collection is loaded.
        /// </summary>
        public IQueryable<Local> ListarLocais(int codigoEmpresa) {

            var empresaService = new EmpresaRepository(new MelbeTroContext());
            var empresa = empresaService.BuscarPorId(codigoEmpresa);
            empresaService.carregarDadosRelacionados(empresa, "Locais");


            return (empresa.Locais.Where(l => l.loc_ativo).AsQueryable());

        }

        /// <summary>
        /// The default codigoEmpresa of 0 returns every place of the user, whatever its company.
        /// </summary>
        public IQueryable<Local> ListaUsuarioLocal(long codigoUsuario, long codigoEmpresa = 0)
        {
            var usuRep = new UsuarioRepository(new MelbeTroContext());
            var usuario = usuRep.BuscarPorId(codigoUsuario);
            usuRep.carregarDadosRelacionados(usuario, "Locais");

            if (codigoEmpresa > 0)
                return usuario.Locais.Where(x => x.emp_id == codigoEmpresa).AsQueryable();
            else
                return usuario.Locais.AsQueryable();
        }

        /// <summary>
        /// The key is Base64 text whose first '|'-separated part is the e-mail address looked up.
        /// Any other parts are ignored.
        /// </summary>
        public Usuario RetornaUsuarioAtivarEmpresa(string dadosChave)
        {
            var usuRep = new UsuarioRepository(new MelbeTroContext());
            var dadosSenha = Base64Helper.DecodeFrom64(dadosChave).Split('|');
            var email = dadosSenha[0];
            return usuRep.Buscar(u=>u.usu_email.Endereco==email);

        }

        /// <summary>
        /// Returns an empty list when the user does not exist, and otherwise only the access-hour
        /// rows for the given company.
        /// </summary>
        public List<UsuarioAcesso> ListaHorariosAcesso(int codigoEmpresa, long codigoUsuario)
        {
            UsuarioRepository usuarioDao = new UsuarioRepository(new MelbeTroContext());
            var usuario = usuarioDao.BuscarPorId(codigoUsuario);
            if (usuario != null)
            {
                usuarioDao.carregarDadosRelacionados(usuario, "UsuariosAcessos");

                return usuario.UsuariosAcessos.Where(u => u.emp_id == codigoEmpresa).ToList();
            }
            else
                return new List<UsuarioAcesso>();
        }

        /// <summary>
        /// Groups the user's places by company. The first place of a company creates its DTO from
        /// the Empresa record, and later places are appended to that same DTO. Example: places A
        /// and C of company 1 and B of company 2 give two entries, company 1 with A and C and
        /// company 2 with B. The adicionar flag makes sure each company DTO is added to the list
        /// only once.
        /// </summary>
        public List<EmpresaLocaisDTO> ListaEmpresasLocaisPorUsuario(long codigoUsuario)
        {
            MelbeTroContext ct = new MelbeTroContext();
            var usuarioDao = new UsuarioRepository(ct);
            var empresaDao = new EmpresaRepository(ct);
            var usuario = usuarioDao.Buscar(u => u.usu_id == codigoUsuario);
            usuarioDao.carregarDadosRelacionados(usuario, "Locais");

            List<EmpresaLocaisDTO> empresas = new List<EmpresaLocaisDTO>();
            foreach (var local in usuario.Locais)
            {
                bool adicionar = false;
                var empLocal = empresas != null ? empresas.Where(e => e.emp_id == local.emp_id).DefaultIfEmpty(null).FirstOrDefault() : null;
                if (empLocal == null)
                {
                    var empresa = empresaDao.BuscarPorId(local.emp_id);
                    empLocal = new EmpresaLocaisDTO();
                    empLocal.emp_id = empresa.emp_id;
                    empLocal.emp_nomefantasia = empresa.emp_nomefantasia;
                    empLocal.emp_razaosocial = empresa.emp_razaosocial;
                    empLocal.emp_ativa = empresa.emp_ativa;
                    adicionar = true;
                }
                var loc = new LocaisDTO();
                loc.emp_id = local.emp_id;
                loc.loc_cnpj = local.loc_cnpj.Numero;
                loc.loc_codigo = local.loc_codigo;
                loc.loc_descricao = local.loc_descricao;
                loc.loc_id = local.loc_id;
                loc.loc_ativo = local.loc_ativo;
                loc.loc_centrodistribuicao = local.loc_centrodistribuicao;
                empLocal.Locais.Add(loc);
                if (adicionar)
                {
                    empresas.Add(empLocal);
                }
            }
            return empresas;
        }

        /// <summary>
        /// Links every active support user to the place. All the edits are saved by a single Commit
        /// after the loop.
        /// </summary>
        public void ralacionarUsuariosSuporteAoLocal(long codigoLocal)
        {
            var usuarioDao = new UsuarioRepository(_contexto);
            var localDao = new LocalRepository(_contexto);

            var local = localDao.BuscarPorId(codigoLocal);
            localDao.carregarDadosRelacionados(local, "Usuarios");

            foreach (var usuario in usuarioDao.Consultar(u => u.usu_ativo == true && u.usu_suporte == true).ToList())
            {
                local.Usuarios.Add(usuario);
                localDao.Editar(local);
            }

            localDao.Commit();
        }

        /// <summary>
        /// Replaces the preference by deleting and inserting. An existing entry for the same place,
        /// user and dashboard type is deleted before the new one is inserted, so this path leaves
        /// one entry for that trio. The dashboard payload is stored as its string form, and the
        /// result of Incluir is returned.
        /// </summary>
        public bool SalvarPreferencias(long localId, long usuarioId, dynamic dadosPreferencias)
        {
            Domain.Enuns.TipoDashboard tipo = dadosPreferencias.pru_tipodashboard;
            var dao = new MongoDbRepository<PreferenciaUsuario>();
            var pref = dao.BuscarPor(p => p.loc_id == localId && p.usu_id == usuarioId && p.pru_tipodashboard == tipo).DefaultIfEmpty(null).FirstOrDefault();
            if (pref != null)
            {
                dao.Excluir(pref);
            }
            pref = new PreferenciaUsuario();
            pref.loc_id = localId;
            pref.usu_id = usuarioId;
            pref.pru_tipodashboard = tipo;
            pref.pru_dashboardgerencial = Convert.ToString(dadosPreferencias.pru_dashboardgerencial);

            return dao.Incluir(pref);
        }

        /// <summary>
        /// Returns null when no preference exists for that place, user and dashboard type.
        /// </summary>
        public PreferenciaUsuario RetornaPreferenciasUsuario(long localId, long usuarioId, int tipoDashboard)
        {
            var dao = new MongoDbRepository<PreferenciaUsuario>();
            return dao.BuscarPor(p => p.loc_id == localId && p.usu_id == usuarioId && p.pru_tipodashboard == (TipoDashboard)tipoDashboard).DefaultIfEmpty(null).FirstOrDefault();
        }
        #region Sincronização - Download (Mesclagem padrão)
        /// <summary>
        /// Returns the active users linked to the place. When dataSincro is given, only users whose
        /// data_sincro is later than it are returned. Both values are passed as parameters {0} and
        /// {1}. total is fixed at 1 and is not a row count.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var EntityDao = new RepositoryBase<UsuarioDTO>(new MelbeTroContext());
            List<object> valores = new List<object>();
            valores.Add(codigoLocal);
            var sql = @"SELECT Usuario.usu_id, Usuario.usu_email, Usuario.usu_senha, Usuario.usu_nome, Usuario.usu_ativo, Usuario.usu_avatar, Usuario.usu_suporte FROM Usuario INNER JOIN usuario_local ON (usuario_local.usu_id = Usuario.usu_id AND usuario_local.loc_id = {0})where Usuario.usu_ativo = true";
            if (dataSincro != null)
            {
                valores.Add(dataSincro);
                sql = sql + " and Usuario.data_sincro > {1}";
            }
            var entitys = EntityDao.ComandoSql(sql, valores);
            return new RetornoSincroDTO() { dados = entitys, total = 1 };
        }
        #endregion

    }
}
