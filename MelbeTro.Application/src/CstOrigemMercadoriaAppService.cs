/*
 * Lists CstOrigemMercadoria records from a repository over a new MelbeTroContext, optionally
 * narrowed by a text filter.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class CstOrigemMercadoriaAppService : ICstOrigemMercadoriaAppService
    {
        public IQueryable<CstOrigemMercadoria> ListarTodos(string filtro = null)
        {
            CstOrigemMercadoriaRepository cstOrigemMercadoriaRepository = new CstOrigemMercadoriaRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
            {
                // The description is matched case-insensitively as a substring, while orm_id must
                // equal filtro exactly. For example, filtro "1" finds id "1" plus any description
                // containing "1".
                return cstOrigemMercadoriaRepository.Consultar(c => c.orm_descricao.ToLower().Contains(filtro.ToLower()) || c.orm_id == filtro);
            }

            return cstOrigemMercadoriaRepository.ListarTodos();
        }
    }
}
