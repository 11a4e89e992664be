/*
 * Lists one company's PIS/COFINS taxation records as DTOs by building a raw SQL query and passing
 * it, with its parameter list, to a repository over a new context. The query left-joins the
 * revenue-nature table, and joins the CST table six times under distinct aliases, so each CST code
 * column comes with its description. An optional text filter narrows the rows by description,
 * record id or revenue-nature description.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelbeTro.Application
{
    public partial class TributacaoPisCofinsAppService : EntidadeDownloadAppService, ITributacaoPisCofinsAppService
    {
        /// <summary>
        /// Returns whatever the repository's ComandoSql yields; a null or empty filter returns
        /// every row of the company, active or inactive, since pis_ativo is only selected, never
        /// tested.
        /// </summary>
        public IQueryable<TributacaoPisCofinsDTO> ListarTodas(int codigoEmpresa, string filtro = null)
        {

            var parameters = new List<object>();
            // Each call builds its own repository over a new MelbeTroContext, so no context is
            // shared between calls.
            var listar = new RepositoryBase<TributacaoPisCofinsDTO>(new MelbeTroContext());

            // LEFT JOINs keep a record even when its revenue nature or a CST code has no match,
            // and the matching description columns then come back null. The aliases let the single
            // cstpiscofins table supply separate descriptions. The company id is an int and is
            // appended as text.
            string strSQL = @"SELECT tributacaopiscofins.pis_id,
                                 tributacaopiscofins.pis_descricao,
                                 naturezareceitaefd.nat_id,
                                 naturezareceitaefd.nat_descricao,
                                 tributacaopiscofins.cpc_saidacstpis,
                                 saidacstpis.cpc_descricao as cpc_descrsaidacstpis,
                                 tributacaopiscofins.cpc_saidacstcofins,
                                 saidacstcofins.cpc_descricao as cpc_descrsaidacstcofins,
                                 tributacaopiscofins.cpc_entradacstpispf,
                                 entradacstpispf.cpc_descricao as cpc_descrentradacstpispf,
                                 tributacaopiscofins.cpc_entradacstpispj,
                                 entradacstpispj.cpc_descricao as cpc_descrentradacstpispj,
                                 tributacaopiscofins.cpc_entradacstcofinspf,
                                 entradacstcofinspf.cpc_descricao as cpc_descrentradacstcofinspf,
                                 cpc_entradacstpispj,cpc_entradacstcofinspj,
                                 entradacstcofinspj.cpc_descricao as cpc_descrentradacstcofinspj,
                                 tributacaopiscofins.pis_saidaperccofins,
                                 tributacaopiscofins.pis_saidapercpis,
                                 tributacaopiscofins.pis_saidapercredbcpis,
                                 tributacaopiscofins.pis_saidapercredbccofins,
                                 tributacaopiscofins.pis_entradapercpispf,
                                 tributacaopiscofins.pis_entradapercredbcpispf,
                                 tributacaopiscofins.pis_entradapercpispj,
                                 tributacaopiscofins.pis_entradapercredbcpispj,
                                 tributacaopiscofins.pis_entradaperccofinspf,
                                 tributacaopiscofins.pis_entradapercredbccofinspf,
                                 tributacaopiscofins.pis_entradaperccofinspj,
                                 tributacaopiscofins.pis_entradapercredbccofinspj,
                                 tributacaopiscofins.pis_ativo
                                     FROM tributacaopiscofins
                                        LEFT JOIN naturezareceitaefd ON (tributacaopiscofins.nat_id = naturezareceitaefd.nat_id)

                                        LEFT JOIN cstpiscofins AS saidacstpis ON(tributacaopiscofins.cpc_saidacstpis = saidacstpis.cpc_id)
                                        LEFT JOIN cstpiscofins AS saidacstcofins ON (tributacaopiscofins.cpc_saidacstcofins = saidacstcofins.cpc_id)

                                        LEFT JOIN cstpiscofins AS entradacstpispf ON(tributacaopiscofins.cpc_entradacstpispf = entradacstpispf.cpc_id)
                                        LEFT JOIN cstpiscofins AS entradacstpispj ON(tributacaopiscofins.cpc_entradacstpispj = entradacstpispj.cpc_id)

                                        LEFT JOIN cstpiscofins AS entradacstcofinspf ON(tributacaopiscofins.cpc_entradacstcofinspf = entradacstcofinspf.cpc_id)
                                        LEFT JOIN cstpiscofins AS entradacstcofinspj ON(tributacaopiscofins.cpc_entradacstcofinspj = entradacstcofinspj.cpc_id)
                                    WHERE tributacaopiscofins.emp_id = " + codigoEmpresa;


            if (!string.IsNullOrEmpty(filtro))
            {
                // The wildcards wrap the filter so that ilike, PostgreSQL's case-insensitive LIKE,
                // matches it anywhere in either description; this value is the first parameter,
                // referenced as {0}.
                parameters.Add("%" + filtro + "%");
                // The id test uses the number that TextoHelper.RetornaNumeros extracts from the
                // filter, converted to int and concatenated into the SQL. The parentheses keep the
                // three OR branches together under the company condition.
                strSQL += " AND (tributacaopiscofins.pis_descricao ilike {0} OR tributacaopiscofins.pis_id = " + Convert.ToInt32(TextoHelper.RetornaNumeros(filtro)) + "  OR naturezareceitaefd.nat_descricao ilike {0})";
            }

            // With no filter, parameters stays empty, matching a query that has no placeholder.
            return listar.ComandoSql(strSQL, parameters);
        }
    }
}
