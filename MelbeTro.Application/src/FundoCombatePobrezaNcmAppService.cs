/*
 * Returns FundoCombatePobrezaNcm rows for synchronization. With no sync date it returns the whole
 * table. With a date it returns only rows whose data_sincro is later than that date. codigoEmpresa
 * is added first, and no placeholder refers to it.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    public class FundoCombatePobrezaNcmAppService : EntidadeDownloadAppService
    {

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<FundoCombatePobrezaNcm> fundoCombatePobrezaNcm = new RepositoryBase<FundoCombatePobrezaNcm>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            string consulta = "SELECT * FROM FundoCombatePobrezaNcm";

            // Example: with dataSincro set, parametros becomes [codigoEmpresa, dataSincro], so {1}
            // in the appended WHERE clause binds the date and not the company.
            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                consulta += " WHERE data_sincro > {1}";
            }

            // total is set to 1, not to the row count.
            return new RetornoSincroDTO { dados = fundoCombatePobrezaNcm.ComandoSql(consulta, parametros), total = 1 };
        }

    }
}
