/*
 * Serves state (Estado) data: description search, insertion, active states per country and a sync
 * download. Each method builds its own EstadoRepository over a new MelbeTroContext, so no context
 * or tracked entity is shared between calls. The listing methods return deferred IQueryable
 * results, which run against that method's context when enumerated.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers.FilterHelper;
using System;
using System.Data.Entity;
using System.Linq;

namespace MelbeTro.Application
{
    public class EstadoAppService : EntidadeDownloadAppService, IEstadoAppService
    {
        public IQueryable<Estado> ListarEstado(string filtro = null)
        {
            EstadoRepository rep = new EstadoRepository(new MelbeTroContext());

            // A null or empty filter skips filtering and falls through to returning every state.
            if (!String.IsNullOrEmpty(filtro))
            {
                var filtrar = new Filter<Estado>();
                string[] words = filtro.Split(' ');
                // Montando as condições: "palavra1 palavra2" por exemplo gera um filtro "LIKE '%palavra1%' OR LIKE '%palavra2%'".
                foreach (var word in words)
                {
                    // Every word adds a Contains condition on est_descricao joined with Or, so a
                    // row matching any single word is returned, not only rows matching all words.
                    filtrar.By("est_descricao", Helpers.FilterHelper.Enums.Operation.Contains, word, Helpers.FilterHelper.Enums.FilterStatementConnector.Or);
                }
                // BuildExpression turns the accumulated conditions into the predicate that
                // Consultar applies.
                return rep.Consultar(filtrar.BuildExpression());
            }
            else
            {
                return rep.ListarTodos();
            } 
        }

        /// <summary>
        /// Inclui os dados de um estado.
        /// </summary>
        public Estado Incluir(int codigoPaisEstado, string descricaoEstado, string siglaEstado, bool statusEstado,
            string codigoCnoEstado, int? relacaoIcmsEstado, string siglaNfeExteriorEstado, string formatoTelefoneEstado)
        {
            EstadoRepository rep = new EstadoRepository(new MelbeTroContext());

            Estado pse = new Estado(codigoPaisEstado, descricaoEstado, siglaEstado, statusEstado,
            codigoCnoEstado, relacaoIcmsEstado, siglaNfeExteriorEstado, formatoTelefoneEstado);

            // Inserir only stages the new entity; the Commit after it is what persists it.
            rep.Inserir(pse);
            rep.Commit();

            // The returned object is the same instance that was passed to Inserir.
            return pse;
        }

        /// <summary>
        /// The company, location, date and paging arguments are not used, so every call sends the
        /// full state list in one batch.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO dto = new RetornoSincroDTO();

            EstadoRepository rep = new EstadoRepository(new MelbeTroContext());

            dto.dados = rep.ListarTodos();
            // total is fixed at 1 whatever the number of rows in dados.
            dto.total = 1;
            return dto;
        }

        /// <summary>
        /// Listar os estados de um país.
        /// </summary>
        /// <param name="codigoPais"></param>
        /// <returns></returns>
        public IQueryable<Estado> ListarEstadoPais(int codigoPais)
        {
            EstadoRepository rep = new EstadoRepository(new MelbeTroContext());

            // Only states with est_status true and pse_id equal to codigoPais are returned, so
            // inactive states never appear here.
            return rep.Consultar(e => e.est_status == true && e.pse_id == codigoPais);
        }

    }
}
