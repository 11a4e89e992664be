/*
 * Lists fiscal document models, with an optional text filter, and supplies the active ones to PDV
 * synchronisation. The sync feed is global: it ignores the company and location it receives.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class ModeloDocFiscalAppService : EntidadeDownloadAppService, IModeloDocFiscalAppService
    {
        public IQueryable<ModeloDocFiscal> ListarTodos(string filtro = null)
        {
            //repositorio de modelo documento fiscal
            ModeloDocFiscalRepository modeloDocFiscalRepository = new ModeloDocFiscalRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
            {
                // The filter matches the description case-insensitively, or the id exactly; mdf_id
                // is compared with the filter string directly.
                return modeloDocFiscalRepository.Consultar(m => m.mdf_descricao.ToLower().Contains(filtro.ToLower())
                                            || m.mdf_id == filtro);
            }
            else
            {
                return modeloDocFiscalRepository.ListarTodos();
            }
        }

        /// <summary>
        /// Full download when dataSincro is null; otherwise only active models changed after that
        /// date. total is set to 1 and paging arguments are unused.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retornoSincroDTO = new RetornoSincroDTO();
            ModeloDocFiscalRepository modeloDocFiscalRepository = new ModeloDocFiscalRepository(new MelbeTroContext());
            if (!dataSincro.HasValue)
                retornoSincroDTO.dados = modeloDocFiscalRepository.Consultar(f => f.mdf_ativa == true);
            else
                retornoSincroDTO.dados = modeloDocFiscalRepository.Consultar(f => f.mdf_ativa == true && f.data_sincro > dataSincro);

            retornoSincroDTO.total = 1;

            return retornoSincroDTO;
        }
    }
}
