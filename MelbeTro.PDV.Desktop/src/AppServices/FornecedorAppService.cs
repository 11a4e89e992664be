/*
 * Returns one page of suppliers as JSON, sorted by name and wrapped in a RetornoPaginacao with a
 * total. The repository field is created per service instance over a new BancoDados.
 */
using Newtonsoft.Json;
using System;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local.Entidades;
using System.Linq;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class FornecedorAppService
    {
        private RepositorioBase<Fornecedor> _repositorio = new RepositorioBase<Fornecedor>(new MelbeTro.Data.Local.BancoDados());


        #region "Listagens"

        public string ListaFornecedorPaginacao(int pagina, int nroRegistros, string ordem, string filtro = null)
        {
            IQueryable<Fornecedor> FornecedoresLista;

            if (!string.IsNullOrEmpty(filtro))
            {
                // A non-empty filtro matches a name substring or an exact CNPJ.
                FornecedoresLista = _repositorio.ConsultarComPaginacao(pagina, nroRegistros,
                f => f.pes_nome.Contains(filtro) || f.pej_cnpj == filtro,
                f => f.pes_nome
                );
            }
            else
            {
                // With no filtro, only suppliers whose pej_cnpj is not null are paged.
                FornecedoresLista = _repositorio.ConsultarComPaginacao(pagina, nroRegistros,
                f => f.pej_cnpj != null,
                f => f.pes_nome
                );
            }
            
            // total is the count of every row ListarTodos returns, with no filter applied.
            return JsonConvert.SerializeObject(new RetornoPaginacao<MelbeTro.Data.Local.Entidades.Fornecedor>
            {
                dados = FornecedoresLista,
                total = _repositorio.ListarTodos().Count()
            });

        }
        #endregion
    }
}
