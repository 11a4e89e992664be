/*
 * Lists TipoProdutoSped rows, optionally filtered by the given text.
 */
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class TipoProdutoSpedAppService : ITipoProdutoSpedAppService
    {

        public IQueryable<TipoProdutoSped> ListarTodos(string filtro = null)
        {
            var repository = new TipoProdutoSpedRepository(new MelbeTroContext());
            if (!string.IsNullOrEmpty(filtro))
            {
                // tpi_id is compared with the whole filter string, so the id must match it
                // exactly, while the description matches any case-insensitive substring.
                return repository.Consultar(
                    p => p.tpi_descricao.ToLower().Contains(filtro.ToLower()) || p.tpi_id == filtro);
            }

            return repository.ListarTodos();
        }
    }
}
