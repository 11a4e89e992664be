/*
 * Returns, for synchronization, the formapgto_condicaopgto rows whose payment form belongs to the
 * given company, found by joining to formapagamento on fpg_id. The company code is the only value
 * bound into the query. The local code, sync date and paging arguments are not used, so each call
 * returns the full matching set.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using System;
using System.Collections.Generic;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class FormaPgtoCondicaoPgtoAppService : EntidadeDownloadAppService, IFormaPgtoCondicaoPgtoAppService
    {

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<FormaPgtoCondicaoPgtoDTO> formapgto_condicaopgto = new RepositoryBase<FormaPgtoCondicaoPgtoDTO>(new MelbeTroContext());

            // {0} refers to the first entry added to parametros, so the order of the list must
            // follow the placeholder numbers.
            string consulta = " SELECT formapgto_condicaopgto.* " +
                               "  FROM formapgto_condicaopgto, formapagamento " +
                               "  WHERE formapgto_condicaopgto.fpg_id = formapagamento.fpg_id " +
                               "  AND formapagamento.emp_id = {0}";

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            // total is set to 1 whatever the number of rows returned.
            return new RetornoSincroDTO { dados = formapgto_condicaopgto.ComandoSql(consulta, parametros), total = 1 };
        }
    }
}
