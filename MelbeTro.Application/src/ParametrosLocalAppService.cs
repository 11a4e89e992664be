/*
 * Returns the parameter rows of one local for download. Rows are filtered by loc_id equal to
 * codigoLocal and, when a sync date is given, also by data_sincro strictly later than it. The rows
 * are wrapped in a RetornoSincroDTO with total 1.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;

namespace MelbeTro.Application
{
    public class ParametrosLocalAppService : EntidadeDownloadAppService, IParametrosLocalAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retSincro = new RetornoSincroDTO();
            var repository = new ParametrosLocalRepository(new MelbeTroContext());
            // Without a date every row of the local is sent; the local filter applies in both
            // branches.
            if (dataSincro == null)
                retSincro.dados = repository.Consultar(p => p.loc_id == codigoLocal);
            else
                retSincro.dados = repository.Consultar(p => p.loc_id == codigoLocal && p.data_sincro > dataSincro);
            
            retSincro.total = 1;

            return retSincro;
        }
    }
}
