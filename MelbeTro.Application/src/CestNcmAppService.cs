/*
 * Builds a raw SQL download of CEST–NCM pairs, optionally limited to rows changed after the last
 * sync. The repository's paging routine then splits the result by page and returns the count.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class CestNcmAppService : EntidadeDownloadAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default, int pagina = 0, int nroRegistros = 0)
        {
            var repCestNcm = new RepositoryBase<CestNcmDTO>(new MelbeTroContext());

            var parametros = new List<object>() { };
            var _sql = "SELECT cen_id, cet_id, cen_ncm FROM CestNcm";

            // Without a date, the parameter list stays empty and no WHERE is added; with one, {0}
            // is bound to that date.
            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                _sql += " WHERE data_sincro > {0}";
            }

            var retorno = repCestNcm.ComandoSqlPaginacao(_sql, parametros, pagina, nroRegistros, "+cen_id");
            return new RetornoSincroDTO() { dados = retorno.dados, total = retorno.total };
        }
    }
}
