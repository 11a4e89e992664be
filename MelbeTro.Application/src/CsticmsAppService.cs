/*
 * Lists CstIcms records from a repository over a new MelbeTroContext, optionally filtered by text.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class CsticmsAppService : ICstIcmsAppService
    {
        public IQueryable<CstIcms> Listar(string filtro = null)
        {
            CstIcmsRepository cstIcmsRepository = new CstIcmsRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
            {
                // Both the description and cst_id are matched as case-insensitive substrings, so
                // filtro "0" returns every id containing a 0.
                return cstIcmsRepository.Consultar(c => c.cst_descricao.ToLower().Contains(filtro.ToLower()) || c.cst_id.ToLower().Contains(filtro.ToLower()));
            }

            return cstIcmsRepository.ListarTodos();
        }
    }
}
