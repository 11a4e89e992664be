/*
 * Provides unit-of-measure records for a filtered list and for the sync download inherited from
 * EntidadeDownloadAppService. Each method opens its own context and repository, and units are not
 * scoped by company.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class UnidadeMedidaAppService : EntidadeDownloadAppService, IUnidadeMedidaAppService
    {
        public IQueryable<UnidadeMedida> Listar(string filtro = null)
        {
            var data = new Data.Repositories.UnidadeMedidaRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
            {
                // Both sides are lowercased so that the match ignores case, and a hit on either
                // the description or ump_id keeps the row.
                return data.Consultar(u => u.ump_descricao.ToLower().Contains(filtro.ToLower()) || u.ump_id.ToLower().Contains(filtro.ToLower()));
            }

            return data.ListarTodos();

        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retorno = new RetornoSincroDTO();
            var data = new Data.Repositories.UnidadeMedidaRepository(new MelbeTroContext());

            // Without dataSincro every unit is returned; with it, only rows whose data_sincro is
            // later. The company, local and paging arguments are ignored, and total is always 1.
            if (dataSincro == null)
            {
                retorno.dados = data.ListarTodos();
            }
            else
            {
                retorno.dados = data.Consultar(f => f.data_sincro > dataSincro);
            }

            retorno.total = 1;

            return retorno;
        }
    }
}
