/*
 * Manages ICMS rates by origin and destination state, where each row belongs to an ICMS taxation
 * record through icm_id. Listar, Incluir and Excluir work through the context held by the
 * instance. The lookup, Editar and DownloadDados methods each open a new context of their own.
 * DownloadDados overrides the base download step and returns one company's rows, either all of
 * them or only those changed after a given sync date.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq; using System.Linq.Expressions;

namespace MelbeTro.Application
{
	public class IcmsOrigemDestinoAppService : EntidadeDownloadAppService, IIcmsOrigemDestinoAppService
	{
		/// <summary>
		/// A caller can pass a context here so that listing, inserting and deleting share it;
		/// without one, the service creates its own context.
		/// </summary>
		private MelbeTroContext _contexto;

		public IcmsOrigemDestinoAppService(MelbeTroContext contexto = null)
		{
			_contexto = contexto ?? new MelbeTroContext();
		}

		public IQueryable<IcmsOrigemDestino> Listar(string filtro = null)
		{
			IcmsOrigemDestinoRepository rep = new IcmsOrigemDestinoRepository(_contexto);
			if (!string.IsNullOrEmpty(filtro))
			{
				// The filter text is lower-cased and matched against lower-cased state codes.
				filtro = filtro.ToLower();
				// A row matches when either state code contains the text, so the filter "s"
				// matches both "SP" and "RS".
				return rep.Consultar(n => n.iod_uforigem.ToLower().Contains(filtro) || n.iod_ufdestino.ToLower().Contains(filtro));
			}
			return rep.ListarTodos();
		}

		public IQueryable<IcmsOrigemDestino> BuscarOrigemDestinoIcms(long codigoLocal, long icm_id) {
			IcmsOrigemDestinoRepository icmsOrigemDestinoRep = new IcmsOrigemDestinoRepository(new MelbeTroContext());
			LocalRepository localRep = new LocalRepository(new MelbeTroContext());

			// The origin state comes from UfEstado on this local's state registration.
			Local local = localRep.BuscarPorId(codigoLocal);

			// Returns the rows of this ICMS record whose origin is the local's state, for every
			// destination.
			return icmsOrigemDestinoRep.Consultar(c => c.icm_id == icm_id && c.iod_uforigem == local.loc_inscricaoestadual.UfEstado);
		}

		public IQueryable<IcmsOrigemDestino> ListarOrigemDestinoIcms(long icm_id) {
			IcmsOrigemDestinoRepository icmsOrigemDestinoRep = new IcmsOrigemDestinoRepository(new MelbeTroContext());

			return icmsOrigemDestinoRep.Consultar(c => c.icm_id == icm_id);
		}

		public IcmsOrigemDestino Editar(dynamic icmsOrigemDestinoObject) {
			IcmsOrigemDestinoRepository rep = new IcmsOrigemDestinoRepository(new MelbeTroContext());

			// Each listed field below is overwritten from the dynamic object, so the caller must
			// send every one of them and not only the changed values.
			IcmsOrigemDestino objEnt = rep.BuscarPorId((int)icmsOrigemDestinoObject.iod_id);

			objEnt.SetIcm_id((long)(int)icmsOrigemDestinoObject.icm_id);
			objEnt.SetCst_id((string)icmsOrigemDestinoObject.cst_id);
			objEnt.SetCso_id((string)icmsOrigemDestinoObject.cso_id);
			objEnt.SetIdo_ufOrigem((string)icmsOrigemDestinoObject.iod_uforigem);
			objEnt.SetIdo_ufDestino((string)icmsOrigemDestinoObject.iod_ufdestino);
			objEnt.SetIod_percIcms((decimal)icmsOrigemDestinoObject.iod_percicms);
			objEnt.SetIod_percicmsreducaobc((decimal)icmsOrigemDestinoObject.iod_percicmsreducaobc);
			objEnt.SetIod_percdiferimentoicms((decimal)icmsOrigemDestinoObject.iod_percdiferimentoicms);
			objEnt.SetIod_observacao((string)icmsOrigemDestinoObject.iod_observacao);

			// Editar saves through its own new context rather than the instance's _contexto.
			rep.Editar(objEnt);
			rep.Commit();

			return objEnt;
		}

		public bool Excluir(long codigoIcmsOrigemDestino) {
			IcmsOrigemDestinoRepository rep = new IcmsOrigemDestinoRepository(_contexto);

			IcmsOrigemDestino objOrigemDestino = rep.BuscarPorId(codigoIcmsOrigemDestino);
			// The method returns true whenever Salvar completes; a failed lookup, delete or save
			// ends in an exception, never in false.
			rep.Deletar(objOrigemDestino);
			rep.Salvar();

			return true;
		}

		public IcmsOrigemDestino Incluir(long icm_id, dynamic icmsOrigemDestinoObject) {
			IcmsOrigemDestinoRepository rep = new IcmsOrigemDestinoRepository(_contexto);

			// The ICMS record id comes from the parameter, not from the dynamic object.
			IcmsOrigemDestino objEnt = new IcmsOrigemDestino(
																icm_id,
																(string)icmsOrigemDestinoObject.cst_id,
																(string)icmsOrigemDestinoObject.cso_id,
																(string)icmsOrigemDestinoObject.iod_uforigem,
																(string)icmsOrigemDestinoObject.iod_ufdestino,
																(decimal)icmsOrigemDestinoObject.iod_percicms,
																(decimal)icmsOrigemDestinoObject.iod_percicmsreducaobc,
																(decimal)icmsOrigemDestinoObject.iod_percdiferimentoicms,
																(string)icmsOrigemDestinoObject.iod_observacao
														);

			rep.Inserir(objEnt);
			rep.Salvar();

			return objEnt;
		}

		public IcmsOrigemDestino RetornaICMSOrigemDestino(long icm_id, string ufOrigem, string ufDestino) {
			IcmsOrigemDestinoRepository icmsOrigemDestinoRep = new IcmsOrigemDestinoRepository(new MelbeTroContext());
			// Uses equality on both state codes, unlike the substring match in Listar, and returns
			// a single row.
			return icmsOrigemDestinoRep.Buscar(icms => icms.icm_id == icm_id && icms.iod_uforigem == ufOrigem && icms.iod_ufdestino == ufDestino);
		}

		public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default, int pagina = 0, int nroRegistros = 0) {
			RetornoSincroDTO retorno = new RetornoSincroDTO();
			IcmsOrigemDestinoRepository icmsODRep = new IcmsOrigemDestinoRepository(new MelbeTroContext());

			// Without a sync date, every row of the company's ICMS records is returned; with one,
			// only rows whose data_sincro is later than that date.
			if (!dataSincro.HasValue) {
				// PESQUISA TODOS OS DADOS DE UMA EMPRESA ESPECIFICA
				retorno.dados = icmsODRep.Consultar(i => i.TributacaoIcms.emp_id == codigoEmpresa);
			} else {
				// PESQUISA DE UMA EMPRESA ESPECIFICA COM DATA MAIOR QUE A INFORMADA
				retorno.dados = icmsODRep.Consultar(l => l.TributacaoIcms.emp_id == codigoEmpresa && l.data_sincro > dataSincro);
			}

			retorno.total = 1;

			return retorno;
		}
	}
}
