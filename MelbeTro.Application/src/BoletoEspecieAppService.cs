/*
 * Supplies boleto especie records for sync download: DownloadDados builds a repository over a new
 * context and returns the full list with total set to 1, without reading its company, local, date
 * or paging arguments.
 */
using System;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class BoletoEspecieAppService : EntidadeDownloadAppService, IBoletoEspecieAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            BoletoEspecieRepository especieRepository = new BoletoEspecieRepository(new MelbeTroContext());

            return new RetornoSincroDTO
            {
                dados = especieRepository.ListarTodos(),
                total = 1
            };
        }
    }
}
