/*
 * Serves card-brand integration records for download synchronization. DownloadDados builds a
 * repository on a new MelbeTroContext and returns every record with total set to 1, whatever
 * company, location, date or page values are passed.
 */
using System;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class BandeiraCartaoIntegracaoAppService : EntidadeDownloadAppService, IBandeiraCartaoIntegracaoAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            BandeiraCartaoIntegracaoRepository repAquirenteCartao = new BandeiraCartaoIntegracaoRepository(new MelbeTroContext());
            return new RetornoSincroDTO() { dados = repAquirenteCartao.ListarTodos(), total = 1 };
        }
    }
}
