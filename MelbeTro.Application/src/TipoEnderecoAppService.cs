/*
 * Provides address types in two ways: for lookups, filtered by description or id, and as
 * synchronization download data, either all rows or those changed after a date.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
namespace MelbeTro.Application
{
	public class TipoEnderecoAppService : EntidadeDownloadAppService, ITipoEnderecoAppService
	{
	
		public IQueryable<TipoEndereco> ListarTipoEndereco(String filtro = null)
		{
			var repository = new TipoEnderecoRepository(new MelbeTroContext());
			if(!string.IsNullOrEmpty(filtro))
			{
				int idFiltro;
				// TryParse keeps a filter with no usable number from throwing. temId then switches
				// the id clause off, so a filter like "casa" matches by description alone.
				bool temId = int.TryParse(TextoHelper.RetornaNumeros(filtro), out idFiltro);
				return repository.Consultar(t => t.tpe_descricao.ToLower().Contains(filtro.ToLower()) ||
                                                   (temId && t.tpe_id == idFiltro));
			}

			return repository.ListarTodos();
		}

	     public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO() ;
            var repository = new TipoEnderecoRepository(new MelbeTroContext());
            // With no date every row is sent; otherwise only rows whose data_sincro is strictly
            // later than the given date are sent.
            if( !dataSincro.HasValue ) {
                retorno.dados = repository.ListarTodos();
            } else {
                retorno.dados = repository
                .Consultar(f => f.data_sincro > dataSincro); 
            } 
            retorno.total = 1;
            return retorno;
        }
    }
}
