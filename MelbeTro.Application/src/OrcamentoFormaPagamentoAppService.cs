/*
 * Returns, for a sync download, the quote payment-method rows of one location, optionally only
 * those changed after a given sync time.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using System;

namespace MelbeTro.Application
{
    public class OrcamentoFormaPagamentoAppService : EntidadeDownloadAppService
    {        
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0) 
        {
            var retornoSincro = new RetornoSincroDTO();
            var repo = new RepositoryBase<OrcamentoFormaPagamento>(new MelbeTroContext());            
            // Without a date every row of the location comes back; with one, only rows whose
            // data_sincro is strictly later.
            if (!dataSincro.HasValue)
            {
                retornoSincro.dados = repo.Consultar(o => o.Orcamento.loc_id == codigoLocal);
            }
            else
            {
                retornoSincro.dados = repo.Consultar(o => o.Orcamento.loc_id == codigoLocal && o.data_sincro > dataSincro);
            }

            // Set to 1 whatever the query returns.
            retornoSincro.total = 1;

            return retornoSincro;            
        }
    }
}
