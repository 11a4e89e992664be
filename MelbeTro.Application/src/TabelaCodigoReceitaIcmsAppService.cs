/*
 * Lists the ICMS revenue-code table for the state of a given place. The place and the table are
 * read through repositories that share one context. With a text filter, only the place's state
 * rows whose description contains the filter, ignoring case, are returned.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class TabelaCodigoReceitaIcmsAppService : ITabelaCodigoReceitaIcmsAppService
    {
        /// <summary>
        /// Listar a tabela código de receita icms
        /// </summary>
        public IQueryable<TabelaCodigoReceitaIcms> Listar(long codigoLocal, string filtro = null)
        {
            var context = new MelbeTroContext();
            var repositoryTabela = new TabelaCodigoReceitaIcmsRepository(context);
            var repositoryLocal = new LocalRepository(context);
            var dadosLocal = repositoryLocal.BuscarPorId(codigoLocal);

            if (!string.IsNullOrEmpty(filtro))
            {
                // The place's state registration must exist when a filter is given, or reading
                // UfEstado throws.
                return repositoryTabela.Consultar(tb => tb.tcr_uf == dadosLocal.loc_inscricaoestadual.UfEstado && tb.tcr_descricao.ToLower().Contains(filtro.ToLower()));
            }
            // Without a filter, a missing place, or one with no state registration, returns the
            // whole table instead of one state's rows.
            if (dadosLocal?.loc_inscricaoestadual == null)
                return repositoryTabela.ListarTodos();
            return repositoryTabela.Consultar(tb => tb.tcr_uf == dadosLocal.loc_inscricaoestadual.UfEstado);
        }
    }
}
