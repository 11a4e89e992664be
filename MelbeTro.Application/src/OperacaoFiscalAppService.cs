/*
 * Reads and maintains tax operations (OperacaoFiscal) together with their CFOP links
 * (OperacaoCfop). The two listing methods run one raw SQL query per call for the operation rows.
 * For each row they then load its links and the matching Cfop records through separate
 * repositories and copy everything into DTOs. Incluir and Editar take a dynamic payload, write and
 * commit the operation first, then write each CFOP link in its own context; Editar first deletes
 * every existing link, so the payload's cfop list replaces them. RetornaOperacaoNotaFiscal is the
 * only method that reads through the shared _contexto, deriving a note type from the operation's
 * tip_id.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using Categoria = MelbeTro.Domain.Enuns.Categoria;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service for tax operations. Most methods open a new MelbeTroContext for each
    /// repository, so their changes are committed independently of the injected _contexto.
    /// </summary>
    public class OperacaoFiscalAppService : IOperacaoFiscalAppService
    {
        /// <summary>
        /// Held for the instance's lifetime and used only by RetornaOperacaoNotaFiscal; every other
        /// method builds its repositories on fresh contexts.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// When no context is passed, or null is passed, a new MelbeTroContext is created, so
        /// _contexto is never null after construction.
        /// </summary>
        public OperacaoFiscalAppService(MelbeTroContext contexto = null)
        {
            this._contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Lists the operations of one location, optionally only active ones and optionally
        /// filtered by CFOP code or description text. Results are materialised into a List before
        /// returning, so any further operators on the returned IQueryable run in memory, not in the
        /// database.
        /// </summary>
        public IQueryable<OperacaoFiscalDTO> ListarOperacaoFiscal(long codigoLocal, string filtro = null, bool somenteAtivo = false)
        {
            RepositoryBase<OperacaoFiscalDTO> _repOpFiscal = new RepositoryBase<OperacaoFiscalDTO>(new MelbeTroContext());

            // The {n} markers in the SQL refer to this list by position: {0} is filtro for an
            // exact CFOP match, {1} is filtro wrapped in % for a substring match, {2} is
            // codigoLocal. All three are added even when filtro is null or empty; the markers that
            // use the first two are then simply not appended.
            List<dynamic> objList = new List<dynamic>();
            objList.Add(filtro);
            objList.Add("%" + filtro + "%");
            objList.Add(codigoLocal);

            // The joins to OperacaoCfop and Cfop let the filter test cfo_cfop. They yield one row
            // per linked CFOP, and the group by below folds those back to one row per operation.
            // Operations with no link still appear because every join is a left join.
            string query = @"select OperacaoFiscal.ope_id,OperacaoFiscal.loc_id,OperacaoFiscal.tip_id,OperacaoFiscal.ctg_id, OperacaoFiscal.ope_descricao,
                                OperacaoFiscal.ope_ativo,OperacaoFiscal.ope_calculaicms,OperacaoFiscal.ope_calculaissqn,OperacaoFiscal.ope_calculapiscofins,OperacaoFiscal.ope_calculaipi,
                                OperacaoFiscal.ope_calculaicmsst,OperacaoFiscal.ope_indicadorpresenca,OperacaoFiscal.ope_alteracontagerencial,OperacaoFiscal.ope_calculacomissao,
                                OperacaoFiscal.ope_tipoprecoutilizar, TipoOperacao.tip_descricao, TipoOperacao.tip_entradasaida, ContaGerencial.ctg_descricao, TributacaoPisCofins.pis_id,
                                TributacaoPisCofins.pis_descricao, TributacaoIcms.icm_id, TributacaoIcms.icm_descricao
                                from OperacaoFiscal
                                left join TipoOperacao on (OperacaoFiscal.tip_id = TipoOperacao.tip_id)
                                left join ContaGerencial on (OperacaoFiscal.ctg_id = ContaGerencial.ctg_id)
                                left join TributacaoPisCofins on(TributacaoPisCofins.pis_id = OperacaoFiscal.pis_id)
                                left join TributacaoIcms on(TributacaoIcms.icm_id = OperacaoFiscal.icm_id)
                                left join OperacaoCfop on (OperacaoCfop.ope_id = OperacaoFiscal.ope_id)
                                left join Cfop on (OperacaoCfop.cfo_id = Cfop.cfo_id)       
                                where OperacaoFiscal.loc_id = {2}";

            // Appended as a literal condition, so it needs no parameter slot.
            if (somenteAtivo)
            {
                query = query + " and OperacaoFiscal.ope_ativo = true";
            }

            // Example: filtro "venda" keeps an operation if any linked CFOP code equals "venda" or
            // its description contains "venda" in any letter case, since ilike is PostgreSQL's
            // case-insensitive pattern match.
            if (!String.IsNullOrEmpty(filtro))
            {
                query = query + " and (Cfop.cfo_cfop = {0} or OperacaoFiscal.ope_descricao ilike {1})";
            }

            // The group by repeats the select list so that the duplicate rows produced by the CFOP
            // joins collapse to one per operation; keep the two column lists in step when changing
            // either.
            query = query + @" group by OperacaoFiscal.ope_id,OperacaoFiscal.loc_id,OperacaoFiscal.tip_id,OperacaoFiscal.ctg_id, OperacaoFiscal.ope_descricao,
                                OperacaoFiscal.ope_ativo,OperacaoFiscal.ope_calculaicms,OperacaoFiscal.ope_calculaissqn,OperacaoFiscal.ope_calculapiscofins,OperacaoFiscal.ope_calculaipi,
                                OperacaoFiscal.ope_calculaicmsst,OperacaoFiscal.ope_indicadorpresenca,OperacaoFiscal.ope_alteracontagerencial,OperacaoFiscal.ope_calculacomissao,
                                OperacaoFiscal.ope_tipoprecoutilizar, TipoOperacao.tip_descricao, TipoOperacao.tip_entradasaida, ContaGerencial.ctg_descricao, TributacaoPisCofins.pis_id,
                                TributacaoPisCofins.pis_descricao, TributacaoIcms.icm_id, TributacaoIcms.icm_descricao ";

            var ope_opfis = _repOpFiscal.ComandoSql(query, objList);
            List<OperacaoFiscalDTO> lstconsulta = new List<OperacaoFiscalDTO>();

            // Each repository gets its own context, and both are reused for every row of the loop
            // below.
            OperacaoCfopRepository _repOperacaoCfop = new OperacaoCfopRepository(new MelbeTroContext());
            CfopRepository _repCfop = new CfopRepository(new MelbeTroContext());

            // Each operation costs one Consultar for its links plus one BuscarPorId per link. A
            // result of 20 operations with 3 CFOPs each therefore makes 20 + 60 = 80 lookups after
            // the main query.
            foreach (var consulta in ope_opfis)
            {
                OperacaoFiscalDTO result = new OperacaoFiscalDTO();
                result.ope_id = consulta.ope_id;
                result.loc_id = consulta.loc_id;
                result.ope_descricao = consulta.ope_descricao;
                result.ope_calculaicms = consulta.ope_calculaicms;
                result.ope_calculaipi = consulta.ope_calculaipi;
                result.ope_calculaicmsst = consulta.ope_calculaicmsst;
                result.ope_calculapiscofins = consulta.ope_calculapiscofins;
                result.ope_calculaissqn = consulta.ope_calculaissqn;
                result.ope_ativo = consulta.ope_ativo;
                result.ope_alteracontagerencial = consulta.ope_alteracontagerencial;
                result.tip_id = consulta.tip_id;
                result.tip_descricao = consulta.tip_descricao;
                result.tip_entradasaida = consulta.tip_entradasaida;
                result.ctg_id = consulta.ctg_id;
                result.ctg_descricao = consulta.ctg_descricao;
                result.ope_indicadorpresenca = consulta.ope_indicadorpresenca;
                result.ope_calculacomissao = consulta.ope_calculacomissao;
                result.ope_tipoprecoutilizar = consulta.ope_tipoprecoutilizar;
                result.pis_id = consulta.pis_id;
                result.pis_descricao = consulta.pis_descricao;
                result.icm_id = consulta.icm_id;
                result.icm_descricao = consulta.icm_descricao;

                // The links are fetched again here without the filter, so result.Cfop holds all of
                // the operation's CFOPs, active or not, and not only the one that matched filtro.
                var opecfop = _repOperacaoCfop.Consultar(o => o.ope_id == consulta.ope_id);
                foreach (var operacaoCfop in opecfop)
                {
                    // cfopn supplies the code and descriptions, while operacaoCfop supplies the
                    // per-link category, destination and active flag; the DTO merges both.
                    var cfopn = _repCfop.BuscarPorId(operacaoCfop.cfo_id);

                    CfopDTO cfopdto = new CfopDTO();
                    cfopdto.cfo_id = cfopn.cfo_id;
                    cfopdto.cfo_descricao = cfopn.cfo_descricao;
                    cfopdto.cfo_cfop = cfopn.cfo_cfop;
                    cfopdto.cfo_subcfop = cfopn.cfo_subcfop;
                    cfopdto.opc_categoria = operacaoCfop.opc_categoria;
                    cfopdto.opc_destinooperacao = operacaoCfop.opc_destinooperacao;
                    cfopdto.opc_ativo = operacaoCfop.opc_ativo;

                    result.Cfop.Add(cfopdto);
                }
                lstconsulta.Add(result);
            }
            return lstconsulta.AsQueryable();
        }
  
        /// <summary>
        /// Same shape as ListarOperacaoFiscal, but restricted to one tip_entradasaida value and
        /// with no active-only option. The tip_entradasaida condition also drops operations whose
        /// tip_id matches no TipoOperacao row, because the left-joined column is then null and the
        /// equality is not true.
        /// </summary>
        public IQueryable<OperacaoFiscalDTO> ListarOperacoesCompraOuVenda(long codigoLocal, int tipoEntradaSaida = 0, string filtro = null)
        {
            RepositoryBase<OperacaoFiscalDTO> _repOpFiscal = new RepositoryBase<OperacaoFiscalDTO>(new MelbeTroContext());

            // The slot order differs from ListarOperacaoFiscal: {0} is the %-wrapped filtro, {1}
            // codigoLocal, {2} tipoEntradaSaida and {3} the raw filtro.
            List<dynamic> objList = new List<dynamic>();
            objList.Add("%" + filtro + "%");
            objList.Add(codigoLocal);
            objList.Add(tipoEntradaSaida);
            objList.Add(filtro);

            string query = @"select OperacaoFiscal.ope_id,OperacaoFiscal.loc_id,OperacaoFiscal.tip_id,OperacaoFiscal.ctg_id, OperacaoFiscal.ope_descricao,
                                OperacaoFiscal.ope_ativo,OperacaoFiscal.ope_calculaicms,OperacaoFiscal.ope_calculaissqn,OperacaoFiscal.ope_calculapiscofins,OperacaoFiscal.ope_calculaipi,
                                OperacaoFiscal.ope_calculaicmsst,OperacaoFiscal.ope_indicadorpresenca,OperacaoFiscal.ope_alteracontagerencial,OperacaoFiscal.ope_calculacomissao,
                                OperacaoFiscal.ope_tipoprecoutilizar, TipoOperacao.tip_descricao, TipoOperacao.tip_entradasaida, ContaGerencial.ctg_descricao, TributacaoPisCofins.pis_id,
                                TributacaoPisCofins.pis_descricao, TributacaoIcms.icm_id, TributacaoIcms.icm_descricao
                                from OperacaoFiscal
                                left join TipoOperacao on (OperacaoFiscal.tip_id = TipoOperacao.tip_id)
                                left join ContaGerencial on (OperacaoFiscal.ctg_id = ContaGerencial.ctg_id)
                                left join TributacaoPisCofins on(TributacaoPisCofins.pis_id = OperacaoFiscal.pis_id)
                                left join TributacaoIcms on(TributacaoIcms.icm_id = OperacaoFiscal.icm_id)
                                left join OperacaoCfop on (OperacaoCfop.ope_id = OperacaoFiscal.ope_id)
                                left join Cfop on (OperacaoCfop.cfo_id = Cfop.cfo_id)
                                where OperacaoFiscal.loc_id = {1} and TipoOperacao.tip_entradasaida = {2}";



            // Same CFOP-or-description test as in ListarOperacaoFiscal, here using slots {3} and
            // {0}.
            if (!String.IsNullOrEmpty(filtro))
            {
                query = query + " and (Cfop.cfo_cfop = {3} or OperacaoFiscal.ope_descricao ilike {0})";
            }

            query = query + @" group by OperacaoFiscal.ope_id,OperacaoFiscal.loc_id,OperacaoFiscal.tip_id,OperacaoFiscal.ctg_id, OperacaoFiscal.ope_descricao,
                                OperacaoFiscal.ope_ativo,OperacaoFiscal.ope_calculaicms,OperacaoFiscal.ope_calculaissqn,OperacaoFiscal.ope_calculapiscofins,OperacaoFiscal.ope_calculaipi,
                                OperacaoFiscal.ope_calculaicmsst,OperacaoFiscal.ope_indicadorpresenca,OperacaoFiscal.ope_alteracontagerencial,OperacaoFiscal.ope_calculacomissao,
                                OperacaoFiscal.ope_tipoprecoutilizar, TipoOperacao.tip_descricao, TipoOperacao.tip_entradasaida, ContaGerencial.ctg_descricao, TributacaoPisCofins.pis_id,
                                TributacaoPisCofins.pis_descricao, TributacaoIcms.icm_id, TributacaoIcms.icm_descricao ";


            var ope_opfis = _repOpFiscal.ComandoSql(query, objList);
            List<OperacaoFiscalDTO> lstconsulta = new List<OperacaoFiscalDTO>();

            OperacaoCfopRepository _repOperacaoCfop = new OperacaoCfopRepository(new MelbeTroContext());
            CfopRepository _repCfop = new CfopRepository(new MelbeTroContext());

            foreach (var consulta in ope_opfis)
            {
                OperacaoFiscalDTO result = new OperacaoFiscalDTO();
                result.ope_id = consulta.ope_id;
                result.loc_id = consulta.loc_id;
                result.ope_descricao = consulta.ope_descricao;
                result.ope_calculaicms = consulta.ope_calculaicms;
                result.ope_calculaipi = consulta.ope_calculaipi;
                result.ope_calculaicmsst = consulta.ope_calculaicmsst;
                result.ope_calculapiscofins = consulta.ope_calculapiscofins;
                result.ope_calculaissqn = consulta.ope_calculaissqn;
                result.ope_ativo = consulta.ope_ativo;
                result.ope_alteracontagerencial = consulta.ope_alteracontagerencial;
                result.tip_id = consulta.tip_id;
                result.tip_descricao = consulta.tip_descricao;
                result.ctg_id = consulta.ctg_id;
                result.ctg_descricao = consulta.ctg_descricao;
                result.ope_indicadorpresenca = consulta.ope_indicadorpresenca;
                result.ope_calculacomissao = consulta.ope_calculacomissao;
                result.ope_tipoprecoutilizar = consulta.ope_tipoprecoutilizar;
                result.pis_id = consulta.pis_id;
                result.pis_descricao = consulta.pis_descricao;
                result.icm_id = consulta.icm_id;
                result.icm_descricao = consulta.icm_descricao;

                // As in ListarOperacaoFiscal, each operation's full set of links is reloaded
                // regardless of filtro.
                var opecfop = _repOperacaoCfop.Consultar(o => o.ope_id == consulta.ope_id);
                foreach (var operacaoCfop in opecfop)
                {
                    var cfopn = _repCfop.BuscarPorId(operacaoCfop.cfo_id);

                    CfopDTO cfopdto = new CfopDTO();
                    cfopdto.cfo_id = cfopn.cfo_id;
                    cfopdto.cfo_descricao = cfopn.cfo_descricao;
                    cfopdto.cfo_cfop = cfopn.cfo_cfop;
                    cfopdto.cfo_subcfop = cfopn.cfo_subcfop;
                    cfopdto.opc_categoria = operacaoCfop.opc_categoria;
                    cfopdto.opc_destinooperacao = operacaoCfop.opc_destinooperacao;
                    cfopdto.opc_ativo = operacaoCfop.opc_ativo;

                    result.Cfop.Add(cfopdto);
                }
                lstconsulta.Add(result);
            }
            return lstconsulta.AsQueryable();
        }
        /// <summary>
        /// Creates an operation for codigoLocal from a dynamic payload and then writes its CFOP
        /// links. The payload must carry tip_id, ctg_id, ope_descricao, the boolean flags and a
        /// cfop collection; the explicit casts fail at run time if a required member is absent or
        /// null.
        /// </summary>
        public OperacaoFiscal Incluir(long codigoLocal, dynamic operacaoFiscal)
        {
            OperacaoFiscalRepository _repOpFiscal = new OperacaoFiscalRepository(new MelbeTroContext());

            // Nested enum values are read from their key member. When ope_indicadorpresenca or
            // ope_tipoprecoutilizar is null, the enum falls back to 0. pis and icm are optional
            // and become null ids when absent.
            IndicadorPresenca indicadorpresenca = operacaoFiscal.ope_indicadorpresenca != null ? (IndicadorPresenca)operacaoFiscal.ope_indicadorpresenca.key : 0; ;
            TipoPrecoUtilizar tipoprecoutilizar = operacaoFiscal.ope_tipoprecoutilizar != null ? (TipoPrecoUtilizar)operacaoFiscal.ope_tipoprecoutilizar.key : 0;
            long? pis_id = operacaoFiscal.pis == null ? (long?)null : (long?)operacaoFiscal.pis.pis_id;
            long? icm_id = operacaoFiscal.icm == null ? (long?)null : (long?)operacaoFiscal.icm.icm_id;

            OperacaoFiscal opfis = new OperacaoFiscal(codigoLocal, (int)operacaoFiscal.tip_id, (int)operacaoFiscal.ctg_id, (string)operacaoFiscal.ope_descricao, (bool)operacaoFiscal.ope_ativo,
                                        (bool)operacaoFiscal.ope_calculaicms, (bool)operacaoFiscal.ope_calculaissqn, (bool)operacaoFiscal.ope_calculapiscofins, (bool)operacaoFiscal.ope_calculaipi,
                                        (bool)operacaoFiscal.ope_calculaicmsst, indicadorpresenca, (bool)operacaoFiscal.ope_alteracontagerencial, (bool)operacaoFiscal.ope_calculacomissao,
                                        pis_id, tipoprecoutilizar, icm_id, false);

            // Committed before the links are written, so the opfis.ope_id read inside the loop
            // refers to a stored operation row.
            _repOpFiscal.Inserir(opfis);
            _repOpFiscal.Commit();

            // Each link is inserted and committed through its own new context. If a later item
            // throws, the links already saved and the operation row all stay committed.
            foreach (var item in operacaoFiscal.cfop)
            {
                long _ope_id = opfis.ope_id;
                int _cfo_id = (int)item.cfo_id;
                int _opc_destinooperacao = (int)item.opc_destinooperacao;
                // Cast directly to the Categoria enum, so the payload must send a numeric category
                // value.
                Categoria _opc_categoria = (Categoria)item.opc_categoria;
                bool _opc_ativo = (bool)item.opc_ativo;

                OperacaoCfop operacaoCfop = new OperacaoCfop(_ope_id, _cfo_id, _opc_destinooperacao, _opc_categoria, _opc_ativo);

                OperacaoCfopRepository _repOperacaoCfop = new OperacaoCfopRepository(new MelbeTroContext());
                _repOperacaoCfop.Inserir(operacaoCfop);
                _repOperacaoCfop.Commit();

            }

            return opfis;
        }
        /// <summary>
        /// Updates the existing operation named by the payload's ope_id, then replaces its CFOP
        /// links with the payload's cfop list.
        /// </summary>
        public OperacaoFiscal Editar(long codigoLocal, dynamic operacaoFiscal)
        {
            OperacaoFiscalRepository _repOpFiscal = new OperacaoFiscalRepository(new MelbeTroContext());


            long? pis_id = operacaoFiscal.pis == null ? (long?)null : (long?)operacaoFiscal.pis.pis_id;
            long? icm_id = operacaoFiscal.icm == null ? (long?)null : (long?)operacaoFiscal.icm.icm_id;
            // Only the price type falls back to 0 when absent. Unlike in Incluir,
            // ope_indicadorpresenca.key is read directly at its setter below, so that member must
            // be present in the payload.
            TipoPrecoUtilizar tipoprecoutilizar = operacaoFiscal.ope_tipoprecoutilizar != null ? (TipoPrecoUtilizar)operacaoFiscal.ope_tipoprecoutilizar.key : 0;

            // The payload's ope_id must name an existing operation, because the result is used
            // directly by the setters.
            OperacaoFiscal operacao = _repOpFiscal.BuscarPorId((long)operacaoFiscal.ope_id);
            // operacaofiscal is the same object as operacao, so the setters below change the
            // instance later passed to Editar.
            var operacaofiscal = operacao;

            operacaofiscal.SetTip_id((int)operacaoFiscal.tip_id);
            operacaofiscal.SetCtg_id((long)operacaoFiscal.ctg_id);
            operacaofiscal.SetOpe_descricao((string)operacaoFiscal.ope_descricao);
            operacaofiscal.SetOpe_ativo((bool)operacaoFiscal.ope_ativo);
            operacaofiscal.SetOpe_calculaIcms((bool)operacaoFiscal.ope_calculaicms);
            operacaofiscal.SetOpe_calculaIssqn((bool)operacaoFiscal.ope_calculaissqn);
            operacaofiscal.SetOpe_calculaPisCofins((bool)operacaoFiscal.ope_calculapiscofins);
            operacaofiscal.SetOpe_calculaIpi((bool)operacaoFiscal.ope_calculaipi);
            operacaofiscal.SetOpe_calculaIcmsSt((bool)operacaoFiscal.ope_calculaicmsst);
            operacaofiscal.SetOpe_indicadorpresenca((int)operacaoFiscal.ope_indicadorpresenca.key);
            operacaofiscal.SetOpe_alteracontagerencial((bool)operacaoFiscal.ope_alteracontagerencial);
            operacaofiscal.SetOpe_calculaComissao((bool)operacaoFiscal.ope_calculacomissao);
            operacaofiscal.SetOpe_tipoPrecoUtilizar((int)tipoprecoutilizar);
            operacaofiscal.SetPis_Id(pis_id);
            operacaofiscal.SetIcm_id(icm_id);
            // Committed before the links are touched, so a failure in the link steps below still
            // leaves the updated operation saved.
            _repOpFiscal.Editar(operacao);
            _repOpFiscal.Commit();

            OperacaoCfopRepository _repOperacaoCfop = new OperacaoCfopRepository(new MelbeTroContext());
            var operacaocfop = _repOperacaoCfop.Consultar(o => o.ope_id == operacao.ope_id);

            // All existing links are deleted and committed as one batch, and the commit is skipped
            // when there are none. New links are then written from the payload, so an empty cfop
            // list leaves the operation with no links.
            if (operacaocfop.Count() > 0)
            {
                foreach (var op in operacaocfop)
                {
                    _repOperacaoCfop.Deletar(op);
                }
                _repOperacaoCfop.Commit();
            }


            // As in Incluir, each new link gets its own context and its own commit.
            foreach (var item in operacaoFiscal.cfop)
            {
                long _ope_id = operacao.ope_id;
                int _cfo_id = (int)item.cfo_id;
                int _opc_destinooperacao = (int)item.opc_destinooperacao;
                Categoria _opc_categoria = (Categoria)item.opc_categoria;
                bool _opc_ativo = (bool)item.opc_ativo;

                OperacaoCfop operacaoCfop = new OperacaoCfop(_ope_id, _cfo_id, _opc_destinooperacao, _opc_categoria, _opc_ativo);

                OperacaoCfopRepository _repOperacaoCfops = new OperacaoCfopRepository(new MelbeTroContext());
                _repOperacaoCfops.Inserir(operacaoCfop);
                _repOperacaoCfops.Commit();

            }

            return operacao;
        }

        /// <summary>
        /// Deactivates instead of deleting. Only the ope_ativo flag changes; the CFOP links are
        /// left as they are.
        /// </summary>
        public OperacaoFiscal Inativar(long codigoOperacao)
        {
            OperacaoFiscalRepository _repOpFiscal = new OperacaoFiscalRepository(new MelbeTroContext());

            OperacaoFiscal operacao = _repOpFiscal.BuscarPorId(codigoOperacao);

            operacao.SetOpe_ativo(false);

            _repOpFiscal.Editar(operacao);
            _repOpFiscal.Commit();

            return operacao;
        }
        /// <summary>
        /// Deletes the operation row; this method does not touch OperacaoCfop rows itself. It
        /// returns true whenever Deletar and Commit return without throwing.
        /// </summary>
        public bool Excluir(long codigoOperacao)
        {
            OperacaoFiscalRepository _repOpFiscal = new OperacaoFiscalRepository(new MelbeTroContext());

            OperacaoFiscal operacao = _repOpFiscal.BuscarPorId(codigoOperacao);

            _repOpFiscal.Deletar(operacao);
            _repOpFiscal.Commit();

            return true;

        }

        /// <summary>
        /// Builds the data a nota fiscal needs from an operation and its TipoOperacao, reading both
        /// through the shared _contexto. OperacaoId must exist, and so must the operation's tip_id
        /// in TipoOperacao, since both results are used without checks.
        /// </summary>
        public OperacaoNotaFiscalDTO RetornaOperacaoNotaFiscal(long OperacaoId)
        {
            OperacaoFiscalRepository _repOpFiscal = new OperacaoFiscalRepository(_contexto);
            TipoOperacaoRepository _repTipoOperacao = new TipoOperacaoRepository(_contexto);

            var operacao = _repOpFiscal.BuscarPorId(OperacaoId);
            var tipoDeOperacao = _repTipoOperacao.BuscarPorId(operacao.tip_id);

            OperacaoNotaFiscalDTO retorno = new OperacaoNotaFiscalDTO();
            retorno.ope_id = operacao.ope_id;
            retorno.tip_id = operacao.tip_id;
            // The stored integer codes are cast straight to their enums, with no range check.
            retorno.ope_indicadorpresenca = (IndicadorPresenca)operacao.ope_indicadorpresenca;
            retorno.tip_finalidadenfe = (FinalidadeNfe)tipoDeOperacao.tip_finalidadenfe;
            retorno.tip_entradasaida = (TipoOperacaoNotaFiscal)tipoDeOperacao.tip_entradasaida;
            retorno.ctg_id = operacao.ctg_id;

            // The note type is chosen from the operation's tip_id, not from the TipoOperacao
            // fields: 1 and 2 give Venda, 3 and 4 give Devolucao, and 5 to 10 give Outros. For
            // example, tip_id 4 yields Devolucao, while tip_id 11 matches no case and ntf_tiponota
            // keeps whatever value the new DTO started with.
            switch (retorno.tip_id)
            {
                case 1: retorno.ntf_tiponota = MelbeTro.Domain.Enuns.TipoNota.Venda;
                    break;
                case 2: retorno.ntf_tiponota = MelbeTro.Domain.Enuns.TipoNota.Venda;
                    break;
                case 3:
                case 4: retorno.ntf_tiponota = MelbeTro.Domain.Enuns.TipoNota.Devolucao;
                    break;
                case 5:
                case 6:
                case 9:
                case 10: retorno.ntf_tiponota = MelbeTro.Domain.Enuns.TipoNota.Outros;
                    break;
                case 7:
                case 8: retorno.ntf_tiponota = MelbeTro.Domain.Enuns.TipoNota.Outros;
                    break;
            }

            return retorno;
        }
    }
}
