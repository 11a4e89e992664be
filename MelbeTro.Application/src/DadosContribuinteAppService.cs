/*
 * Reads the tax-registration data for one company and one of its locations. It runs a single SQL
 * query and returns each row as a DadosContribuinteDTO through the generic repository's raw-SQL
 * call. The query joins the location's street/city link through CEP and city up to the state.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;
using System.Collections.Generic;
using MelbeTro.Data.Repositories;
using System;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Application
{
    public class DadosContribuinteAppService : IDadosContribuinteAppService
    {
        public IEnumerable<DadosContribuinteDTO> Buscar(int codigoEmpresa, long codigoLocal)
        {
            RepositoryBase<DadosContribuinteDTO> repDadosContribuinte = new RepositoryBase<DadosContribuinteDTO>(new MelbeTroContext());
            // The list order has to match the placeholders: the company code fills {0} and the
            // location code fills {1}.
            List<Object> parametros = new List<Object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            // Because of the filter on local.loc_id in the WHERE clause, companies without a
            // matching location drop out even though the join is a LEFT JOIN.
            string cSql = @"SELECT empresa.emp_id, empresa.emp_regimetributario, empresa.emp_enquadramentofiscal, local.loc_id, local.loc_tipocontribuinte, local.loc_percaliquotaissqn,
                        local.lcd_id, cep.cep_cep, estado.est_sigla
                        FROM Empresa 
                        LEFT JOIN Local ON(empresa.emp_id = local.emp_id) 
                        LEFT JOIN logradourocidade ON(logradourocidade.lcd_id = local.lcd_id)
                        LEFT JOIN cep ON(cep.cep_id = logradourocidade.cep_id) 
                        LEFT JOIN cidade ON(cidade.cid_id = cep.cid_id) 
                        LEFT JOIN estado ON(cidade.est_id = estado.est_id) 
                        WHERE empresa.emp_id = {0} AND local.loc_id = {1}";

            return repDadosContribuinte.ComandoSql(cSql, parametros);
        }

    }
}
