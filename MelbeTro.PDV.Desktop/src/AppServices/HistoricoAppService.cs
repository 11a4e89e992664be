/*
 * Serves the local history table to the desktop front end as JSON strings. It offers a paged,
 * optionally filtered list of active entries with their total count, and a flag saying whether the
 * table holds any row at all. Both methods read through the one repository created with the
 * service.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class HistoricoAppService
    {
        /// <summary>
        /// One repository and database object per service instance, shared by both methods.
        /// </summary>
        RepositorioBase<Historico> _repositorio = new RepositorioBase<Historico>(new BancoDados());

        public HistoricoAppService() { }

        /// <summary>
        /// Returns JSON of a RetornoPaginacao. Its dados holds the requested page sorted by
        /// his_descricao, and its total counts every matching row so the caller can size its pager.
        /// </summary>
        public string ListaHistoricoPaginacao(int pagina, int nroRegistros, string ordem, string filtro = null)
        {

            IQueryable<Historico> lstHistorico;


            if (!string.IsNullOrEmpty(filtro))
            {
                // With a filter, only active entries whose description matches are returned.
                lstHistorico = _repositorio.ConsultarComPaginacao<Historico>(pagina, nroRegistros,
                            h => h.his_descricao.Contains(filtro) && h.his_ativo == true,
                            h => h.his_descricao);
            }
            else
            {
                lstHistorico = _repositorio.ConsultarComPaginacao<Historico>(pagina, nroRegistros,
                    h => h.his_ativo == true,
                    h => h.his_descricao);
            }


            // The total counts the active rows that match the filter, when one is given.
            var semFiltro = string.IsNullOrEmpty(filtro);
            var retorno = new RetornoPaginacao<Historico>()
            {
                dados = lstHistorico,
                total = _repositorio.TotalRegistros(h => (semFiltro || h.his_descricao.Contains(filtro)) && h.his_ativo == true)
            };

            return JsonConvert.SerializeObject(retorno);

        }

        /// <summary>
        /// Counts every row, inactive ones included, and returns the JSON literal true or false.
        /// </summary>
        public string PossuiHistorico()
        {
            if (_repositorio.ListarTodos().Count() > 0)
            {
                return JsonConvert.SerializeObject(true);
            }
            else
            {
                return JsonConvert.SerializeObject(false);
            }
        }
    }
}
