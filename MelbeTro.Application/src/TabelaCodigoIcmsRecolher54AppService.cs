/*
 * Lists the ICMS collection code table 54, either whole or narrowed by a text in its description.
 */
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class TabelaCodigoIcmsRecolher54AppService : ITabelaCodigoIcmsRecolher54AppService
    {
        /// <summary>
        /// Listar a tabela código de recolhimento do icms
        /// </summary>
        public IQueryable<TabelaCodigoIcmsRecolher54> Listar(string filtro = null)
        {
            var repository = new TabelaCodigoIcmsRecolher54Repository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
            {
                // The search ignores case by lowering both the description and the filter, so
                // "Icms" and "ICMS" find the same rows.
                return repository.Consultar(tb => tb.tir_descricao.ToLower().Contains(filtro.ToLower()));
            }
            // A null or empty filter returns every row through ListarTodos instead of Consultar.
            return repository.ListarTodos();
        }

    }
}
