/*
 * Supplies the RecebimentoCartaoParcela rows of a location for download: a raw SQL query joins
 * each row to its recebimentocartao to filter by loc_id, and the repository pages the result with
 * pagina and nroRegistros.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class RecebimentoCartaoParcelaAppService : EntidadeDownloadAppService, IRecebimentoCartaoParcelaAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<RecebimentoCartaoParcelaDTO> repositoryBase = new RepositoryBase<RecebimentoCartaoParcelaDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);

            // Only rcp_id, rcc_id, prc_id and rcp_valor are selected; loc_id lives on
            // recebimentocartao, hence the join.
            string Sql = @" select RecebimentoCartaoParcela.rcp_id,
                                             RecebimentoCartaoParcela.rcc_id, 
                                             RecebimentoCartaoParcela.prc_id,
                                             RecebimentoCartaoParcela.rcp_valor
                                             from RecebimentoCartaoParcela 
                                             inner join recebimentocartao on (RecebimentoCartaoParcela.rcc_id = recebimentocartao.rcc_id)
                                             where recebimentocartao.loc_id = {0}";
            // A fixed "+rcp_id" ordering keeps page boundaries stable between requests, and the
            // paged dados and total are copied into a RetornoSincroDTO.
            var retorno = repositoryBase.ComandoSqlPaginacao(Sql, parametros, pagina, nroRegistros, "+rcp_id");
            return new RetornoSincroDTO()
            {
                dados = (IQueryable)(object)retorno.dados,
                total = retorno.total
            };
        }
    }
}
