/*
 * Lists countries and supplies them to the download/sync flow inherited from
 * EntidadeDownloadAppService. Each method builds its own PaisRepository over a new
 * MelbeTroContext, so no context is shared between calls. ListarPais returns a query that has not
 * run yet, so the caller decides when it executes.
 */
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers.FilterHelper;
using MelbeTro.Helpers.FilterHelper.Enums;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.PdvSincro;
using System;

namespace MelbeTro.Application
{
    public class PaisAppService : EntidadeDownloadAppService, IPaisAppService
    {
        public IQueryable<Pais> ListarPais(string filtro = null)
        {
            var queryablePais = new PaisRepository(new MelbeTroContext());

            // Without a filter the full country list is returned.
            if (!string.IsNullOrEmpty(filtro))
            {
                var filter = new Filter<Pais>();
                // Each space-separated word becomes its own condition. All conditions are joined
                // with And, so "nova ze" only matches a pse_nome that contains both "nova" and
                // "ze", in any position.
                var arrayFiltro = filtro.Split(' ');

                //filtro pais
                foreach (var item in arrayFiltro)
                {
                    filter.By("pse_nome", Operation.Contains, item, FilterStatementConnector.And);
                }

                return queryablePais.Consultar(filter.BuildExpression());
            }

            return queryablePais.ListarTodos();
        }

        /// <summary>
        /// Overrides the base download hook by wrapping all countries in the sync result DTO, with
        /// total set to 1.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var pais = new PaisRepository(new MelbeTroContext());

            return new RetornoSincroDTO()
            {
                dados = pais.ListarTodos(),
                total = 1
            };
        }
    }
}
