/*
 * Reads management-account categories scoped to one company. Screen lookups can add an optional
 * text filter, and sync downloads can be made incremental by sync date. Each call opens its own
 * context.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    public class CategoriaContaGerencialAppService : EntidadeDownloadAppService, ICategoriaContaGerencialAppService
    {
        public IQueryable<CategoriaContaGerencial> ListarTodas(int codigoEmpresa,string filtro = null)
        {
            var categoriaContaGerencialRepositorio = new CategoriaContaGerencialRepository(new MelbeTroContext());
            if (!string.IsNullOrEmpty(filtro))
            {
                // Both sides are lowered so the substring match ignores case. For example, filtro
                // "VEN" matches a description "Vendas".
                return categoriaContaGerencialRepositorio.Consultar(c => c.emp_id == codigoEmpresa && c.ctc_descricao.ToLower().Contains(filtro.ToLower()));
            }
            return categoriaContaGerencialRepositorio.Consultar(c => c.emp_id == codigoEmpresa);
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retornoSincro = new RetornoSincroDTO();
            var repCategoriaContaGerencial = new CategoriaContaGerencialRepository(new MelbeTroContext());
            if (!dataSincro.HasValue)
            {
                retornoSincro.dados = repCategoriaContaGerencial.Consultar(c => c.emp_id == codigoEmpresa);
            }
            else
            {
                // Only rows whose data_sincro is strictly after the last sync date are sent;
                // without a date, the company's whole set goes out.
                retornoSincro.dados = repCategoriaContaGerencial.Consultar(c => c.emp_id == codigoEmpresa && c.data_sincro > dataSincro);
            }
            retornoSincro.total = 1;

            return retornoSincro;
        }
    }
}
