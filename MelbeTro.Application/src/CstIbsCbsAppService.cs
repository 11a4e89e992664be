/*
 * Serves CstIbsCbs rows for download. With no sync date it returns the full list, otherwise only
 * rows whose data_sincro is later than that date, and in both cases the rows go into a
 * RetornoSincroDTO with total set to 1.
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
    public class CstIbsCbsAppService : EntidadeDownloadAppService, ICstIbsCbsAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retSincro = new RetornoSincroDTO();
            var repository = new CstIbsCbsRepository(new MelbeTroContext());
            // The comparison is strict, so a row stamped exactly at dataSincro is not sent again.
            if (dataSincro == null)
                retSincro.dados = repository.ListarTodos();
            else
                retSincro.dados = repository.Consultar(c => c.data_sincro > dataSincro);
            
            retSincro.total = 1;

            return retSincro;
        }
    }
}
