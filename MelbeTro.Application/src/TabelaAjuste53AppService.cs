/*
 * Lists SPED adjustment table 53 entries for the state of a given local, optionally narrowed by a
 * text filter on the description.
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
    public class TabelaAjuste53AppService : ITabelaAjuste53AppService
    {
        /// <summary>
        /// Listar tabela ajuste 53
        /// </summary>
        public IQueryable<TabelaAjuste53> ListarPorUf(Int64 codigoLocal, string filtro = null)
        {
            var context = new MelbeTroContext();
            var repositoryTabelaAjuste53 = new TabelaAjuste53Repository(context);
            var repositoryLocal = new LocalRepository(context);
            // The state comes from the local's state registration, so the local must exist and
            // have one.
            var dadosLocal = repositoryLocal.BuscarPorId(codigoLocal);

            if (!string.IsNullOrEmpty(filtro))
            {
                // Both sides are lowered, so "Credito" matches "crédito presumido" only when the
                // accents match. The match itself ignores case.
                return repositoryTabelaAjuste53.Consultar(tb => tb.taj_uf == dadosLocal.loc_inscricaoestadual.UfEstado && tb.taj_descricao.ToLower().Contains(filtro.ToLower()));
            }
            // With a null or empty filter, every entry of that state is returned.
            return repositoryTabelaAjuste53.Consultar(tb => tb.taj_uf == dadosLocal.loc_inscricaoestadual.UfEstado);
        }
    }
}
