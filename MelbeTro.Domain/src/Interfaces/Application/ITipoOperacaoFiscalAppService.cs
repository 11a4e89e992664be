/*
 * Lists fiscal operation types as TipoOperacao entities, with an optional filter.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITipoOperacaoFiscalAppService
    {
        IQueryable<TipoOperacao> ListarTodos(string filtro = null);
    }
}
