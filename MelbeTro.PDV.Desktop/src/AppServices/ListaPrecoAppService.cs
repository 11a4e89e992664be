/*
 * Returns price lists as JSON: the main list, all lists, or one page of lists ordered by name. The
 * page comes wrapped with a total count, so the caller can work out how many pages exist.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ListaPrecoAppService
    {

        /// <summary>
        /// Used by ListaPrecoPrincipal and ListarTodas; ListarPrecoComPaginacao builds its own
        /// repository instead.
        /// </summary>
        private RepositorioBase<ListaPreco> _repositorioListaPreco = new RepositorioBase<ListaPreco>(new BancoDados());


        public string ListaPrecoPrincipal()
        {
            return JsonConvert.SerializeObject(_repositorioListaPreco.Buscar(l => l.ltp_principal == true));

        }

        public string ListarTodas()
        {
            return JsonConvert.SerializeObject(_repositorioListaPreco.ListarTodos());
        }

        public string ListarPrecoComPaginacao(int pagina, int nroRegistros, string order, string filtro = null)
        {
            IQueryable<ListaPreco> lista;
            var repositorioListaPreco = new RepositorioBase<ListaPreco>(new BancoDados());
            var retorno = new RetornoPaginacao<ListaPreco>();

            // A null or empty filter returns every list. Otherwise the page and the total use the
            // same name-contains predicate, so the total matches the filtered set.
            if (!string.IsNullOrEmpty(filtro))
            {
                lista = repositorioListaPreco.ConsultarComPaginacao<Vendedor>(pagina, nroRegistros, v => v.ltp_nome.Contains(filtro), c => c.ltp_nome);
                retorno.dados = lista;
                retorno.total = repositorioListaPreco.TotalRegistros(v => v.ltp_nome.Contains(filtro));
            }
            else
            {
                lista = repositorioListaPreco.ConsultarComPaginacao<Vendedor>(pagina, nroRegistros, null, c => c.ltp_nome);
                retorno.dados = lista;
                // The total counts every list, not only the rows on the returned page.
                retorno.total = repositorioListaPreco.ListarTodos().Count();
            }

            return JsonConvert.SerializeObject(retorno);
        }

    }
}
