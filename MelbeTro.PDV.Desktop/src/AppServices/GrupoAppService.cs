/*
 * Lists active product groups as JSON, either all at once through a raw SQL query or one page at a
 * time sorted by name with a count. Each method builds its own repository over a new BancoDados,
 * so calls share no state.
 */
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System.Linq;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class GrupoAppService
    {
        public string ListarTodos()
        {
            // gru_ativo = 1 is the SQL form of the gru_ativo == true test used by the paged
            // method, so both lists agree on which groups are active.
            string query = "select * from GrupoProduto where gru_ativo = 1";

            RepositorioBase<GrupoProduto> _repositorioGrupo = new RepositorioBase<GrupoProduto>(new MelbeTro.Data.Local.BancoDados());
            return JsonConvert.SerializeObject(_repositorioGrupo.ComandoSql(query).ToList());
        }
        /// <summary>
        /// Each branch passes the same predicate to ConsultarComPaginacao and to TotalRegistros, so
        /// total matches the rows the pages can reach. A non-empty filtro adds a name substring
        /// test.
        /// </summary>
        public string ListarTodosComPaginacao(int pagina, int nroRegistros, string order, string filtro = null)
        {
            IQueryable<GrupoProduto> SubGrupoProdutoLista;
            RepositorioBase<GrupoProduto> _repositorioGrupo = new RepositorioBase<GrupoProduto>(new MelbeTro.Data.Local.BancoDados());
            RetornoPaginacao<GrupoProduto> retorno = new RetornoPaginacao<GrupoProduto>();

            if (!string.IsNullOrEmpty(filtro))
            {
                SubGrupoProdutoLista = _repositorioGrupo.ConsultarComPaginacao(pagina, nroRegistros,
                v => v.gru_nome.Contains(filtro) && v.gru_ativo == true,
                v => v.gru_nome
                );
                retorno.dados = SubGrupoProdutoLista;
                // total counts the active groups that match the filter, the rows paging can reach.
                retorno.total = _repositorioGrupo.TotalRegistros(v => v.gru_nome.Contains(filtro) && v.gru_ativo == true);
            }
            else
            {
                SubGrupoProdutoLista = _repositorioGrupo.ConsultarComPaginacao(pagina, nroRegistros,
                v => v.gru_ativo == true,
                v => v.gru_nome
                );
                retorno.dados = SubGrupoProdutoLista;
                // With no filtro, total is the number of all active groups.
                retorno.total = _repositorioGrupo.TotalRegistros(v => v.gru_ativo == true);
            }

            return JsonConvert.SerializeObject(retorno);
        }
    }
}
