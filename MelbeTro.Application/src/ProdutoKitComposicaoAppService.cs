/*
 * Builds a raw SQL query for kit composition rows whose product belongs to codigoEmpresa,
 * optionally limited to rows changed after dataSincro. It hands the query and its parameters to
 * the repository's paged command and returns the paged data and total as received.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class ProdutoKitComposicaoAppService : EntidadeDownloadAppService, IProdutoKitComposicaoAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {

            MelbeTroContext _contexto = new MelbeTroContext();

            var repo = new ProdutoKitComposicaoRepository(_contexto);
            // Placeholders are positional: {0} is the first list item (codigoEmpresa) and {1} the
            // second. The date must therefore be added after the company.
            var parametros = new List<Object>();
            parametros.Add(codigoEmpresa);
            string sql = ("select pk.* from produtokitcomposicao pk inner join produto p on(p.pro_id = pk.pro_id) where p.emp_id = {0}");

            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                sql += " AND pk.data_sincro > {1}";
                
            }

            // pagina and nroRegistros pass through unchanged, and total comes from the repository
            // result.
            var retHttp = repo.ComandoSqlPaginacao(sql, parametros, pagina, nroRegistros, "+PRO_ID");

            return new RetornoSincroDTO
            {
                dados = retHttp.dados,
                total = retHttp.total
            };
        }
    }
}
