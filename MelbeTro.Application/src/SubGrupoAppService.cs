/*
 * Manages subgroups, which belong to a company only through their group: listing, searching,
 * creating, editing, deleting, and supplying rows for sync download. Each method builds its own
 * repository on a new MelbeTroContext, so calls share no state and each write commits on its own.
 * Reads return IQueryable results, built either from raw SQL with positional {n} placeholders or
 * from predicates passed to Consultar. DownloadDados overrides the base download to select a
 * company's subgroups, optionally only those changed since a given time.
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
using System.Linq;

namespace MelbeTro.Application
{
    public class SubGrupoAppService : EntidadeDownloadAppService, ISubGrupoAppService
    {
        public IQueryable<SubGrupoDTO> Listar(int codigoEmpresa, string filtro = null)
        {
            List<object> param = new List<object>();

            RepositoryBase<SubGrupoDTO> data = new RepositoryBase<SubGrupoDTO>(new MelbeTroContext());
            // The join to grupo is what limits rows to the company, since subgroup rows carry only
            // gru_id.
            string comandoSql = "SELECT subgrupo.sgp_id, subgrupo.sgp_nome, grupo.gru_id, grupo.gru_nome, subgrupo.sgp_ativo FROM subgrupo " +
                                "INNER JOIN grupo ON (subgrupo.gru_id = grupo.gru_id) WHERE grupo.emp_id = " + codigoEmpresa.ToString();

            if (!string.IsNullOrEmpty(filtro))
            {
                // Wrapping in % makes ilike match anywhere in the text, e.g. "beb" becomes "%beb%"
                // bound to {0}, which both name comparisons reuse.
                param.Add("%" + filtro + "%");

                // The same filter is also turned into a number via TextoHelper.RetornaNumeros and
                // compared with sgp_id, so one search term can hit subgroup name, id or group
                // name.
                comandoSql += " AND (subgrupo.sgp_nome ilike {0} OR subgrupo.sgp_id = " + Convert.ToInt32(TextoHelper.RetornaNumeros(filtro)) + "  OR grupo.gru_nome ilike {0} )";
            }

            return data.ComandoSql(comandoSql, param);
        }
        public IQueryable<Subgrupo> ListarAtivos(int codigoEmpresa, long? grupo, string filtro = null)
        {
            var data = new Data.Repositories.SubgrupoRepository(new MelbeTroContext());

            // A filter narrows the active subgroups of the group further by name substring.
            if (!String.IsNullOrEmpty(filtro))
            {
                return data.Consultar(s => s.sgp_ativo == true && s.gru_id == grupo && s.sgp_nome.Contains(filtro));
            }
            return data.Consultar(s => s.sgp_ativo == true && s.gru_id == grupo);
        }
        public Subgrupo Incluir(int codigoEmpresa, long codigoGrupo, string nomeSubGrupo, bool subGrupoAtivo)
        {
            var data = new Data.Repositories.SubgrupoRepository(new MelbeTroContext());

            Subgrupo novoSubGrupo = new Subgrupo(codigoGrupo, nomeSubGrupo, subGrupoAtivo);
            data.Inserir(novoSubGrupo);
            data.Commit();
            return novoSubGrupo;
        }
        public Subgrupo Editar(int codigoEmpresa, long codigoSubGrupo, long codigoGrupo, string nomeSubGrupo, bool subGrupoAtivo)
        {
            var data = new SubgrupoRepository(new MelbeTroContext());
            // The row is loaded first so the setters change the fetched entity before Editar and
            // Commit persist it.
            var subGrupo = data.BuscarPorId(codigoSubGrupo);

            subGrupo.SetGru_Id(codigoGrupo);
            subGrupo.SetSgp_Nome(nomeSubGrupo);
            subGrupo.SetSgp_Ativo(subGrupoAtivo);

            data.Editar(subGrupo);
            data.Commit();

            return subGrupo;
        }
        public bool Excluir(long codigoSubGrupo)
        {
            var data = new SubgrupoRepository(new MelbeTroContext());
            var subGrupo = data.BuscarPorId(codigoSubGrupo);

            data.Deletar(subGrupo);
            data.Commit();

            return true;
        }
        public IQueryable<Subgrupo> BuscarSubGrupo(int codigoEmpresa, string nomeSubGrupo)
        {
            List<object> param = new List<object>();
            param.Add("%" + nomeSubGrupo + "%");
            // {1} binds the company id for the subquery over grupo, since subgroups reach the
            // company only through their group.
            param.Add(codigoEmpresa);

            RepositoryBase<Subgrupo> data = new RepositoryBase<Subgrupo>(new MelbeTroContext());
            string comandoSql = "SELECT DISTINCT * FROM SUBGRUPO " +
                                "WHERE sgp_nome ilike {0} " +
                                "AND gru_id in (SELECT gru_id FROM GRUPO WHERE emp_id = {1}) ";

            return data.ComandoSql(comandoSql, param);
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retorno = new RetornoSincroDTO();
            var data = new SubgrupoRepository(new MelbeTroContext());

            // With no dataSincro every subgroup of the company is returned; otherwise only rows
            // whose data_sincro is later than it.
            if (dataSincro == null)
            {
                retorno.dados = data.Consultar(s => s.Grupo.emp_id == codigoEmpresa);
            }
            else
            {
                retorno.dados = data.Consultar(s => s.Grupo.emp_id == codigoEmpresa && s.data_sincro > dataSincro);
            }

            // total is set to 1 whatever the number of rows returned.
            retorno.total = 1;

            return retorno;
        }
    }
}
