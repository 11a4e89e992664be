/*
 * Reads and maintains product groups (Grupo), each scoped to a company through emp_id. Every
 * method creates its own MelbeTroContext and repository. The writing methods load or build the
 * entity and Commit in that same context, while the listing methods return queries or raw SQL
 * results built over it. ListarAtivos and TotalRegistros apply the same active-and-name
 * conditions, so a page and its total agree. DownloadDados feeds synchronization with active
 * groups, optionally only those changed after a given date.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelbeTro.Application
{
    public class GrupoProdutoAppService : EntidadeDownloadAppService, IGrupoProdutoAppService
    {
        public IQueryable<Grupo> ListarTodas(int codigoEmpresa, string filtro = null, bool apenasAtivos = false)
        {
            MelbeTroContext _Context = new MelbeTroContext();
            GrupoRepository _GrupoRepository = new GrupoRepository(_Context);

            if (!string.IsNullOrEmpty(filtro))
            {
                // With a filter, a group matches when its lowercased name contains the lowercased
                // filter or when its gru_id equals the number Convert.ToInt32 gets from
                // TextoHelper.RetornaNumeros(filtro); apenasAtivos then also requires gru_ativo.
                int codigoGrupo = Convert.ToInt32(TextoHelper.RetornaNumeros(filtro));

                if (apenasAtivos)
                {
                    return _GrupoRepository.Consultar(g => g.emp_id == codigoEmpresa && (g.gru_nome.ToLower().Contains(filtro.ToLower()) || g.gru_id == codigoGrupo) && g.gru_ativo == true);
                }
                else
                {
                    return _GrupoRepository.Consultar(g => g.emp_id == codigoEmpresa && (g.gru_nome.ToLower().Contains(filtro.ToLower()) || g.gru_id == codigoGrupo));
                }
                
            }

            if (apenasAtivos)
            {
                return _GrupoRepository.Consultar(g => g.emp_id == codigoEmpresa && g.gru_ativo == true);
            }
            else
            {
                return _GrupoRepository.Consultar(g => g.emp_id == codigoEmpresa);
            }
        }

        public Grupo Incluir(int codigoEmpresa, string nomeGrupo, bool grupoAtivo)
        {
            MelbeTroContext _Context = new MelbeTroContext();
            GrupoRepository _GrupoRepository = new GrupoRepository(_Context);
            Grupo novoGrupo = new Grupo(codigoEmpresa, nomeGrupo, grupoAtivo);
            _GrupoRepository.Inserir(novoGrupo);
            _GrupoRepository.Commit();
            return novoGrupo;
        }

        public Grupo Editar(long codigoGrupo, int codigoEmpresa, string nomeGrupo, bool grupoAtivo)
        {
            MelbeTroContext _Context = new MelbeTroContext();
            GrupoRepository _GrupoRepository = new GrupoRepository(_Context);
            Grupo grupoAlterado = _GrupoRepository.BuscarPorId(codigoGrupo);
            // Company, name and active flag are all overwritten, so a caller must pass the current
            // values of any field it does not mean to change.
            grupoAlterado.SetEmp_id(codigoEmpresa);
            grupoAlterado.SetGru_nome(nomeGrupo);
            grupoAlterado.SetGru_ativo(grupoAtivo);
            _GrupoRepository.Editar(grupoAlterado);
            _GrupoRepository.Commit();
            return grupoAlterado;
        }

        public bool Excluir(long codigoGrupo)
        {
            MelbeTroContext _Context = new MelbeTroContext();
            GrupoRepository _GrupoRepository = new GrupoRepository(_Context);
            Grupo grupoDeletado = _GrupoRepository.BuscarPorId(codigoGrupo);
            _GrupoRepository.Deletar(grupoDeletado);
            _GrupoRepository.Commit();
            // True is returned whenever Deletar and Commit complete; a failure surfaces only as an
            // exception.
            return true;
        }

        public Grupo Buscar(int codigoEmpresa, long codigoGrupo)
        {
            MelbeTroContext _Context = new MelbeTroContext();
            GrupoRepository _GrupoRepository = new GrupoRepository(_Context);
            // Matching both emp_id and gru_id means a group of another company is not returned
            // even when its id is valid.
            return _GrupoRepository.Buscar(g => g.emp_id == codigoEmpresa && g.gru_id == codigoGrupo);
        }

        public IEnumerable<Grupo> BuscarGrupo(int codigoEmpresa, string nomeGrupo){
            MelbeTroContext _Context = new MelbeTroContext();

            var repo = new RepositoryBase<Grupo>(_Context);
            var parameters = new List<object>();
            parameters.Add(codigoEmpresa);
            // {0} and {1} are bound from this list in order. Wrapping the name in % makes ilike a
            // case-insensitive substring match, and a null name becomes "%%", matching every named
            // group of the company.
            parameters.Add("%"+nomeGrupo+"%");
            string sql = @"SELECT * FROM GRUPO WHERE emp_id = {0} and gru_nome ilike {1}" ;
            return repo.ComandoSql(sql,parameters);
        }

        public IQueryable<Grupo> ListarAtivos(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            MelbeTroContext _Context = new MelbeTroContext();
            var repo = new RepositoryBase<Grupo>(_Context);
            var parameters = new List<object>();

            parameters.Add(codigoEmpresa);
            string sql = @" SELECT * from Grupo WHERE emp_id = {0} and gru_ativo = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                parameters.Add("%" + filtro + "%");
                sql += " and gru_nome ilike {1} ";
            }

            // ordem is a direction sign followed by a column name. The part after the first
            // character must match the identifier pattern, otherwise the default gru_id ordering
            // is used. Example: "+gru_nome" gives ORDER BY gru_nome ASC, while "-gru_nome" or any
            // other first character gives DESC.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z_][A-Za-z0-9_\.]*$"))
            {
                sql += " ORDER BY " + ordem.Substring(1, ordem.Length - 1)  + " " + (ordem[0] == '+' ? "ASC" : "DESC");

                // Paging applies only with a valid ordem and both values set, and pages count from
                // 1. Example: pagina 3 and nroRegistros 20 give OFFSET 40 ROWS FETCH NEXT 20 ROWS
                // ONLY.
                if (pagina.HasValue && nroRegistros.HasValue)
                {
                    sql += " OFFSET " + (pagina - 1) * nroRegistros + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }
            else
            {
                sql += " order by Grupo.gru_id";
            }

            return repo.ComandoSql(sql, parameters);
        }

        public int TotalRegistros(int codigoEmpresa, string filtro = null)
        {
            var parameters = new List<object>();
            parameters.Add(codigoEmpresa);
            MelbeTroContext _Context = new MelbeTroContext();
            var repo = new RepositoryBase<NroRegistrosDTO>(_Context);
            // Counts with the same company, active and name conditions as ListarAtivos, so it
            // gives the row total behind its pages; the alias TotalRegistros maps onto
            // NroRegistrosDTO.
            string sql = @"SELECT count(gru_id) as TotalRegistros from Grupo WHERE emp_id = {0} and gru_ativo = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                parameters.Add("%"+ filtro + "%");
                sql += " and gru_nome ilike {1} ";
            }

            var resultado = repo.ComandoSql(sql, parameters);
            // A count query always returns exactly one row, so First finds it.
            return resultado.First().TotalRegistros;
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retorno = new RetornoSincroDTO();
            MelbeTroContext _Context = new MelbeTroContext();
            GrupoRepository _GrupoRepository = new GrupoRepository(_Context);

            // Without dataSincro every active group of the company is sent; with it, only active
            // groups whose data_sincro is later than that date.
            if (!dataSincro.HasValue)
            {
                retorno.dados = _GrupoRepository.Consultar(g => g.emp_id == codigoEmpresa && g.gru_ativo == true);
            }
            else
            {
                retorno.dados = _GrupoRepository.Consultar(g => g.emp_id == codigoEmpresa && g.gru_ativo == true && g.data_sincro > dataSincro);
            }

            retorno.total = 1;
            return retorno;
        }
    }
}
