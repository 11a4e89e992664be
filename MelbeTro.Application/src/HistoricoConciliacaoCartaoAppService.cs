/*
 * Reads and records card reconciliation history for a location, always limiting rows through the
 * BandeiraCartaoEmpresa join so that only brand links whose loc_id equals the given location are
 * seen. Each method builds its own repository over a new MelbeTroContext and passes a SQL string
 * with positional placeholders to ComandoSql. Values are added to the parameter list in the order
 * the placeholders are numbered, so {0} is always the location and {1} the second value added. The
 * paged Listar and TotalRegistros use the same joins and text filter, so a page and its count line
 * up. Incluir checks that the brand belongs to the location before it writes.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelbeTro.Application
{
    public class HistoricoConciliacaoCartaoAppService : IHistoricoConciliacaoCartaoAppService
    {
        /// <summary>
        /// Returns the history row for the given brand link only when that link belongs to
        /// codigoLocal.
        /// </summary>
        public HistoricoConciliacaoCartao Buscar(long codigoLocal, long codigoBandeiraCartaoEmpresa)
        {
            var source = new RepositoryBase<HistoricoConciliacaoCartao>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            parametros.Add(codigoLocal);
            parametros.Add(codigoBandeiraCartaoEmpresa);

            var queryString = @"select HistoricoConciliacaoCartao.* from HistoricoConciliacaoCartao inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = HistoricoConciliacaoCartao.bce_id) where BandeiraCartaoEmpresa.loc_id = {0} and HistoricoConciliacaoCartao.bce_id = {1}";

            // DefaultIfEmpty(null) followed by FirstOrDefault gives null when nothing matches.
            // When several rows match, whichever the database returns first is taken, because the
            // query has no ORDER BY.
            return source.ComandoSql(queryString, parametros).DefaultIfEmpty(null).FirstOrDefault();
        }

        public HistoricoConciliacaoCartao Incluir(long codigoLocal, HistoricoConciliacaoCartao dados)
        {
            var BandeiraCartaoEmpresaAppService = new BandeiraCartaoEmpresaAppService();
            var rps = new HistoricoConciliacaoCartaoRepository(new MelbeTroContext());

            // This lookup by location and bce_id acts as the ownership check. A null result means
            // the brand is not linked to this location, and the exception stops the method before
            // anything is inserted.
            var resultado = BandeiraCartaoEmpresaAppService.Buscar(codigoLocal, dados.bce_id);

            if(resultado == null)
            {
                throw new Exception("A bandeira de cartão informada não pertence a este local.");
            }

            // Inserir and Commit run on the same repository, and dados is then returned as it was
            // passed in.
            rps.Inserir(dados);
            rps.Commit();

            return dados;
        }

        /// <summary>
        /// Unlike the paged overload, this query has no Usuario join. History rows whose usu_id has
        /// no matching Usuario are therefore kept here but dropped there.
        /// </summary>
        public IQueryable<HistoricoConciliacaoCartaoDTO> Listar(long codigoLocal, bool apenasAtivos = true)
        {
            var source = new RepositoryBase<HistoricoConciliacaoCartaoDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            parametros.Add(codigoLocal);

            var queryString = @"select HistoricoConciliacaoCartao.*, BandeiraCartaoEmpresa.bce_nomecredenciadora, BandeiraCartaoEmpresa.bnd_id, BandeiraCartao.bnd_nome from HistoricoConciliacaoCartao
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = HistoricoConciliacaoCartao.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";

            if (apenasAtivos)
            {
                // The active flag checked is the brand link's bce_ativo, not a flag on the history
                // row.
                queryString += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }

            return source.ComandoSql(queryString, parametros);
        }

        public IQueryable<HistoricoConciliacaoCartaoDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true)
        {
            var source = new RepositoryBase<HistoricoConciliacaoCartaoDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            parametros.Add(codigoLocal);

            var queryString = @"select HistoricoConciliacaoCartao.*, BandeiraCartaoEmpresa.bce_nomecredenciadora, BandeiraCartaoEmpresa.bnd_id, BandeiraCartao.bnd_nome from HistoricoConciliacaoCartao
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = HistoricoConciliacaoCartao.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            inner join Usuario on (Usuario.usu_id = HistoricoConciliacaoCartao.usu_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";

            if (apenasAtivos)
            {
                queryString += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // The filter is passed as parameter {1} wrapped in percent signs, so ilike matches
                // it anywhere and ignores case; "visa" becomes "%visa%".
                parametros.Add("%" + filtro + "%");
                queryString += " AND (BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {1} or BandeiraCartao.bnd_nome ilike {1} or Usuario.usu_nome ilike {1} or HistoricoConciliacaoCartao.hcc_observacao ilike {1})";
            }

            if (!string.IsNullOrEmpty(ordem))
            {
                // The first character of ordem picks the direction and the rest names the column.
                // "-hcc_id" gives ORDER BY hcc_id DESC, and any first character other than '+'
                // also gives DESC. Characters outside letters, digits, underscore and dot are
                // removed from the column name.
                queryString += " ORDER BY " + Regex.Replace(ordem.Substring(1, ordem.Length - 1), "[^A-Za-z0-9_.]", "") + " " + (ordem[0] == '+' ? "ASC" : "DESC");
                // Paging applies only when ordem is given and both pagina and nroRegistros are
                // set. pagina counts from 1, so pagina 3 with nroRegistros 20 gives OFFSET 40 ROWS
                // FETCH NEXT 20 ROWS ONLY.
                if (pagina != null && nroRegistros != null)
                {
                    queryString += " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }

            return source.ComandoSql(queryString, parametros);
        }

        public IQueryable<RecebimentoCartaoDTO> ListarRecebimentosConciliados(long codigoLocal, long historicoConciliacaoId)
        {
            var source = new RepositoryBase<RecebimentoCartaoDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            parametros.Add(codigoLocal);
            parametros.Add(historicoConciliacaoId);

            // The hcc_id condition sits in the join to recebimentocartao_historico. Only
            // conciliated receipts of the location that have a link row to this history entry are
            // returned.
            var queryString = @"select RecebimentoCartao.*, BandeiraCartao.bnd_id, BandeiraCartao.bnd_nome from RecebimentoCartao
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = RecebimentoCartao.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            inner join recebimentocartao_historico on (recebimentocartao_historico.rcc_id = RecebimentoCartao.rcc_id and recebimentocartao_historico.hcc_id = {1})
                            where RecebimentoCartao.loc_id = {0} and RecebimentoCartao.rcc_conciliado = true";

            return source.ComandoSql(queryString, parametros);
        }

        public int TotalRegistros(long codigoLocal, string filtro = null)
        {
            var rps = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            parametros.Add(codigoLocal);

            // Counts with the same joins and text filter as the paged Listar, and adds the filter
            // as parameter {1} in the same way.
            var queryString = @"select count(HistoricoConciliacaoCartao.hcc_id) as TotalRegistros from HistoricoConciliacaoCartao
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = HistoricoConciliacaoCartao.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            inner join Usuario on (Usuario.usu_id = HistoricoConciliacaoCartao.usu_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                queryString += " AND (BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {1} or BandeiraCartao.bnd_nome ilike {1} or Usuario.usu_nome ilike {1} or HistoricoConciliacaoCartao.hcc_observacao ilike {1})";
            }

            // First() is used because a count query always returns exactly one row, which holds
            // zero when nothing matches.
            return rps.ComandoSql(queryString, parametros).First().TotalRegistros;
        }
    }
}
