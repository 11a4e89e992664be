/*
 * Reads Cbo records through a CboRepository built over a new MelbeTroContext on each call.
 * ListarTodos returns every record or a text-filtered query. DownloadDados builds a sync payload
 * of active records, optionally only those changed after a given date.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class CboAppService : EntidadeDownloadAppService, ICboAppService
    {
        public IQueryable<Cbo> ListarTodos(string filtro = null)
        {
            CboRepository cboRepository = new CboRepository(new MelbeTroContext());

            // Null or empty filtro skips all filtering and falls through to the full listing.
            if (!string.IsNullOrEmpty(filtro))
            {
                var filtroNumeros = TextoHelper.RetornaNumeros(filtro);
                // When RetornaNumeros gives a non-empty string, it is converted to an int and also
                // compared with cbo_id, so a match on either the description or the id is
                // returned.
                if (!string.IsNullOrEmpty(filtroNumeros))
                {
                    // Lowering both sides makes the description match case-insensitive.
                    return cboRepository.Consultar(c => c.cbo_descricao.ToLower().Contains(filtro.ToLower()) || c.cbo_id == Convert.ToInt32(filtroNumeros));
                }
                else
                    return cboRepository.Consultar(c => c.cbo_descricao.ToLower().Contains(filtro.ToLower()));              
            }

            return cboRepository.ListarTodos();
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retorno = new RetornoSincroDTO();
            CboRepository cboRepository = new CboRepository(new MelbeTroContext());

            if (!dataSincro.HasValue)
            {
                retorno.dados = cboRepository.Consultar(c => c.cbo_ativo == true);
            }
            else
            {
                // The comparison is strictly later than dataSincro, so a record stamped exactly at
                // that time is not sent again.
                retorno.dados = cboRepository.Consultar(c => c.cbo_ativo == true && c.data_sincro > dataSincro);
            }
            // total is set to 1 whatever number of records dados holds.
            retorno.total = 1;
            return retorno;
        }
    }
}
