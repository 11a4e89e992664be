/*
 * Lists operation types, optionally narrowed to those whose description contains the filter text;
 * lowering both sides makes the match ignore case.
 */
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
	public class TipoOperacaoFiscalAppService : ITipoOperacaoFiscalAppService
	{

		public IQueryable<TipoOperacao> ListarTodos(string filtro = null)
		{
			var repository = new TipoOperacaoRepository(new MelbeTroContext());
			if(!string.IsNullOrEmpty(filtro))
			{
				return repository.Consultar(t => t.tip_descricao.ToLower().Contains(filtro.ToLower()));
			}

			return repository.ListarTodos();
		}
	}
}
