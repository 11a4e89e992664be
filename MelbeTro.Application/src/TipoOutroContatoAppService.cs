/*
 * Lists other-contact types, optionally filtered by description or by id.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
	public class TipoOutroContatoAppService : ITipoOutroContatoAppService
    {
		public IQueryable<TipoOutroContato> ListarTodos(string filtro = null)
		{
			var repository = new TipoOutroContatoRepository(new MelbeTroContext());
			if(!string.IsNullOrEmpty(filtro))
			{
				// Convert.ToInt32 throws if the text returned for the filter is not an integer
				// within Int32 range, so such a filter fails instead of falling back to a
				// description-only search.
				int idFiltro = Convert.ToInt32(TextoHelper.RetornaNumeros(filtro));
				return repository.Consultar(o => o.toc_descricao.ToLower().Contains(filtro.ToLower()) ||
				                                 o.toc_id == idFiltro);
			}

			return repository.ListarTodos();
		}
	}
}
