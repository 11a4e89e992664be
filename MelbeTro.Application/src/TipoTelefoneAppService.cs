/*
 * Manages telephone types: a filtered listing, create, edit and delete, plus the synchronization
 * download. Each method opens its own MelbeTroContext and repository, so every write is committed
 * before the method returns and nothing is shared between calls.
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
	public class TipoTelefoneAppService : EntidadeDownloadAppService, ITipoTelefoneAppService
	{
	
		public IQueryable<TipoTelefone> ListarTodos(string filtro = null)
		{
			var repository = new TipoTelefoneRepository(new MelbeTroContext());
			if(!string.IsNullOrEmpty(filtro))
			{
				// A filter whose returned text is not an integer within Int32 range makes
				// Convert.ToInt32 throw here.
				int idFiltro = Convert.ToInt32(TextoHelper.RetornaNumeros(filtro));
				return repository.Consultar(t => t.tpt_descricao.ToLower().Contains(filtro.ToLower()) ||
                                                   t.tpt_id == idFiltro);
			}

			return repository.ListarTodos();
		}

		public TipoTelefone Incluir(string descricao, bool tipoTelefoneAtivo, string icone, string corIcone)
		{

			var repository = new TipoTelefoneRepository(new MelbeTroContext());

            var entidadeRepository = new TipoTelefone(descricao, tipoTelefoneAtivo, icone, corIcone);
      
			// Inserir stages the new entity and Commit persists it; the same instance is returned
			// to the caller.
			repository.Inserir(entidadeRepository);
			repository.Commit();
			return entidadeRepository;
		}

		public TipoTelefone Editar(int idTipoTelefone, string descricao, bool tipoTelefoneAtivo, string icone, string corIcone)
		{
	
			var repository = new TipoTelefoneRepository(new MelbeTroContext());
			// Loads the stored row, then applies all four fields through its setters before
			// saving, so every field is overwritten, not only the changed ones.
			var entidade = repository.BuscarPorId(idTipoTelefone);
			entidade.SetTpt_Descricao(descricao);
			entidade.SetTpt_Ativo(tipoTelefoneAtivo);
			entidade.SetTpt_Icone(icone);
			entidade.SetTpt_IconeCor(corIcone);
			repository.Editar(entidade);
			repository.Commit();
			return entidade;
		}
		public bool Excluir(int idTipoTelefone)
		{
			var repository = new TipoTelefoneRepository(new MelbeTroContext());
			var entidade = repository.BuscarPorId(idTipoTelefone);
			// Returns true whenever Deletar and Commit complete; failures surface as exceptions,
			// not as false.
			repository.Deletar(entidade);
			repository.Commit();
			return true;
		}

	     public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO() ;
            var repository = new TipoTelefoneRepository(new MelbeTroContext());
            // In incremental mode only rows whose data_sincro is later than the given date are
            // sent.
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
