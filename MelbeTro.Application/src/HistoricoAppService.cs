/*
 * Manages a company's Historico records. Each method builds its own repository over a new
 * MelbeTroContext, so no state is shared between calls, and every write is persisted by the Commit
 * that follows it. Lookups use either LINQ predicates through HistoricoRepository or raw SQL
 * through RepositoryBase.ComandoSql. In the raw SQL, each {n} placeholder refers to the item at
 * that index in the parameter list. DownloadDados overrides the base download to supply the active
 * records for synchronisation.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Helpers;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public class HistoricoAppService : EntidadeDownloadAppService, IHistoricoAppService
    {
        public IQueryable<Historico> ListarTodas(int codigoEmpresa, string filtro = null)
        {
            var rps = new HistoricoRepository(new MelbeTroContext());
            // With a filter, a record matches on a case-insensitive description substring or on an
            // id equal to the filter's digits. For example, "ab12" matches a description
            // containing "ab12" or his_id 12.
            if (!string.IsNullOrEmpty(filtro))
            {
                // Stays 0 when the filter has no digits or they overflow a long, so the id test
                // then compares against 0.
                long idHistoricoFiltro = 0;

                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)))
                    long.TryParse(TextoHelper.RetornaNumeros(filtro), out idHistoricoFiltro);

                return rps.Consultar(m => m.emp_id == codigoEmpresa && (m.his_descricao.ToLower().Contains(filtro.ToLower()) || m.his_id == idHistoricoFiltro));
            }
            else
                return rps.Consultar(m => m.emp_id == codigoEmpresa);
        }


        public Historico Incluir(int codigoEmpresa, string nomeHistorico, int tipoHistorico, bool historicoAtivo)
        {
            var rps = new HistoricoRepository(new MelbeTroContext());
            Historico Historico = new Historico(codigoEmpresa, nomeHistorico, tipoHistorico, historicoAtivo);

            rps.Inserir(Historico);
            rps.Commit();

            return Historico;
        }

        public Historico Editar(long codigoHistorico, int codigoEmpresa, string descricaoHistorico, int tipoHistorico, bool historicoAtivo)
        {
            var rps = new HistoricoRepository(new MelbeTroContext());
            // Overwrites company, description, entry type and active flag with the given values,
            // then saves them.
            Historico Historico = rps.BuscarPorId(codigoHistorico);

            Historico.SetEmp_Id(codigoEmpresa);
            Historico.SetHis_Descricao(descricaoHistorico);
            Historico.SetHis_TipoLancamento(tipoHistorico);
            Historico.SetHis_Ativo(historicoAtivo);

            rps.Editar(Historico);
            rps.Commit();

            return Historico;
        }

        public bool Excluir(long codigoHistorico)
        {
            var rps = new HistoricoRepository(new MelbeTroContext());

            var Historico = rps.BuscarPorId(codigoHistorico);
            rps.Deletar(Historico);
            rps.Commit();
            return true;
        }

        public IEnumerable<Historico> BuscarHistorico(int codigoEmpresa, string nomeHistorico)
        {
            var rps = new RepositoryBase<Historico>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            // Wrapping the name in % lets ilike find it anywhere in the description, ignoring
            // case; inactive records are included.
            parametros.Add("%" + nomeHistorico + "%");
            parametros.Add(codigoEmpresa);

            var queryString = @" SELECT * from Historico WHERE his_descricao ilike {0} and emp_id = {1}";

            return rps.ComandoSql(queryString, parametros);
        }

        public IQueryable<Historico> ListarAtivos(int codigoEmpresa, int? tipoHistorico, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            var rps = new RepositoryBase<Historico>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            parametros.Add(codigoEmpresa);
            // Added even when null so that the filter text always sits at index 2, matching the
            // {2} placeholder below.
            parametros.Add(tipoHistorico);

            var queryString = @" SELECT * from Historico WHERE emp_id = {0} and his_ativo = true";

            if (tipoHistorico.HasValue)
            { 
                queryString += " and  his_tipolancamento = {1} ";
            }
            

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                queryString += " and his_descricao ilike {2} ";
            }

            if (!string.IsNullOrEmpty(ordem))
            {
                // The first character gives the direction ('+' ascending, anything else
                // descending). The rest is reduced to letters, digits, underscores and dots, so
                // "-his_descricao" sorts by his_descricao descending.
                queryString += " ORDER BY " + Regex.Replace(ordem.Substring(1, ordem.Length - 1), "[^A-Za-z0-9_.]", "") + " " + (ordem[0] == '+' ? "ASC" : "DESC");
                // Paging applies only together with an explicit order. Page 2 with 10 rows skips
                // 10 and fetches the next 10.
                if (pagina.HasValue && nroRegistros.HasValue)
                {
                    queryString += " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }
            else
            {
                queryString += @" order by historico.his_id";
            }

            return rps.ComandoSql(queryString, parametros);
        }

        public int TotalRegistros(int codigoEmpresa, string filtro = null)
        {
            List<object> parametros = new List<object>();

            parametros.Add(codigoEmpresa);

            var rps = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            // Counts active records with the same filter text as ListarAtivos, but with no
            // entry-type condition, so the filter sits at {1} here.
            var queryString = @" SELECT count(his_id) as TotalRegistros from Historico WHERE emp_id = {0} and his_ativo = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                queryString += " and his_descricao ilike {1} ";
            }

            return rps.ComandoSql(queryString, parametros).First().TotalRegistros;
        }


        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            var rps = new HistoricoRepository(new MelbeTroContext());
            // Both branches run the same query, returning every active record of the company
            // whatever dataSincro holds.
            if (!dataSincro.HasValue)
            {
                retorno.dados = rps.Consultar(a => a.emp_id == codigoEmpresa && a.his_ativo == true);
            }
            else
            {
                retorno.dados = rps.Consultar(a => a.emp_id == codigoEmpresa && a.his_ativo == true);
            }
            // The result is always reported as a single batch, and pagina and nroRegistros do not
            // limit the rows returned.
            retorno.total = 1;
            return retorno;
        }
    }
}
