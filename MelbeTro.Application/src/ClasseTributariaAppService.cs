/*
 * Serves tax class records for download synchronization. It returns either all of them, or only
 * those whose sync stamp is later than a given date, and always with total set to 1.
 */
using System;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Data.SqlClient;

namespace MelbeTro.Application
{
    public class ClasseTributariaAppService : EntidadeDownloadAppService, IClasseTributariaAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            ClasseTributariaRepository repClasseTributaria = new ClasseTributariaRepository(new MelbeTroContext());
            // With no date, the whole table is sent. With a date, only rows whose data_sincro is
            // strictly later are sent, so a row stamped exactly at dataSincro is left out.
            if (!dataSincro.HasValue)
            {
                retorno.dados = repClasseTributaria.ListarTodos();
            }
            else
            {
                retorno.dados = repClasseTributaria.Consultar(c => c.data_sincro > dataSincro);
            }
            retorno.total = 1;
            return retorno;
        }
    }
}
