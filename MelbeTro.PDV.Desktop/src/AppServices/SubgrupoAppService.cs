/*
 * Reads the active subgroups of a product group from the local database and returns them as JSON.
 * The whole set can be read with one raw SQL query, or read a page at a time. The paged path
 * combines a repository page query ordered by sgp_nome with a separate SQL count. The caller then
 * receives both the page rows and the total number of matching rows.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class SubgrupoAppService
    {
        public string ListarTodos(int codigoGrupo)
        {
            // codigoGrupo is an int, so only digits are formatted into the SQL; "active" means
            // sgp_ativo = 1.
            string sql = string.Format("select * from SubgrupoProduto where gru_id = {0} and sgp_ativo = 1", codigoGrupo);

            var repositorio = new RepositorioBase<SubgrupoProduto>(new Data.Local.BancoDados());

            return JsonConvert.SerializeObject(repositorio.ComandoSql(sql).ToList());
        }

        public string ListarTodosComPaginacao(int pagina, int nroRegistros, string order, long codigogrupo, string filtro = null)
        {
            IQueryable<SubgrupoProduto> listaSubGrupoProduto;
            RepositorioBase<SubgrupoProduto> listaSubGrupoProdutoRepositorio = new RepositorioBase<SubgrupoProduto>(new Data.Local.BancoDados());

            RetornoPaginacao<SubgrupoProduto> subgrupoProdutos = new RetornoPaginacao<SubgrupoProduto>();

            // With a filter, the page also requires sgp_nome to contain the text, and the same
            // filter is passed on to the count.
            if (!string.IsNullOrEmpty(filtro))
            {
                listaSubGrupoProduto = listaSubGrupoProdutoRepositorio.ConsultarComPaginacao(pagina, nroRegistros,
                v => v.sgp_nome.Contains(filtro) && v.gru_id == codigogrupo && v.sgp_ativo == true, p => p.sgp_nome);

                subgrupoProdutos.dados = listaSubGrupoProduto;
                subgrupoProdutos.total = TotalRegistrosGrupoRelacionadoPaginacao(codigogrupo, filtro);
            }
            else
            {
                listaSubGrupoProduto = listaSubGrupoProdutoRepositorio.ConsultarComPaginacao(pagina, nroRegistros,
                 v => v.gru_id == codigogrupo && v.sgp_ativo == true, p => p.sgp_nome);

                subgrupoProdutos.dados = listaSubGrupoProduto;
                // Here filtro is null or empty, so the count adds no name condition.
                subgrupoProdutos.total = TotalRegistrosGrupoRelacionadoPaginacao(codigogrupo, filtro);
            }


            return JsonConvert.SerializeObject(subgrupoProdutos);
        }

        /// <summary>
        /// The count joins GrupoProduto, so a subgroup whose gru_id has no matching group is left
        /// out of the total even though the page query does not use the join.
        /// </summary>
        private int TotalRegistrosGrupoRelacionadoPaginacao(long codigogrupo, string filtro = null)
        {
            var sql = @"SELECT count(SubgrupoProduto.sgp_id) as total
                            FROM SubgrupoProduto
                            INNER JOIN GrupoProduto ON(GrupoProduto.gru_id = SubgrupoProduto.gru_id)
                            WHERE SubgrupoProduto.sgp_ativo = 1 and GrupoProduto.gru_id = " + codigogrupo;

            if (!string.IsNullOrEmpty(filtro))
            {
                // Single quotes are doubled so a filter like O'Neil becomes O''Neil and stays one
                // SQL literal.
                sql += " and SubgrupoProduto.sgp_nome like '%" + filtro.Replace("'", "''") + "%'";
            }

            RepositorioBase<Desktop.DTO.TotalRegistrosDTO> repositorio = new RepositorioBase<Desktop.DTO.TotalRegistrosDTO>(new Data.Local.BancoDados());

            // The aggregate query yields exactly one row, whose total column is mapped onto
            // TotalRegistrosDTO.
            return repositorio.ComandoSql(sql).First().total;
        }
    }
}
