/*
 * Keeps one ICMS taxation link per product and state (UF). Incluir and IncluirAlterar look up the
 * row for a product and UF, create it when absent or repoint its icm_id when present, then save,
 * so repeated calls update rather than duplicate. Incluir first turns a local's id into its UF
 * through LocalAppService. Excluir deletes a row by id, and DownloadDados returns a company's rows
 * for synchronisation. Every method except Excluir works on the single context held in _contexto.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq.Expressions;

namespace MelbeTro.Application
{
    public class IcmsUfProdutoAppService : EntidadeDownloadAppService, IIcmsUfProdutoAppService
    {
        /// <summary>
        /// Shared by each repository built in this class; passing an existing context, such as a
        /// unit of work's, lets that context carry these changes.
        /// </summary>
        private MelbeTroContext _contexto;

        public IcmsUfProdutoAppService(MelbeTroContext contexto = null)
        {
            _contexto = (contexto != null ? contexto : new MelbeTroContext());
        }
        public IcmsUfProduto Incluir(long pro_id, Domain.DTO.API.IcmsUfProduto icmsUfProdutoObject)
        {
            IcmsUfProdutoRepository repositorio = new IcmsUfProdutoRepository(_contexto);
            LocalAppService appLocal = new LocalAppService(_contexto);

            // The UF comes from the local, not from the DTO, so the same product gets a separate
            // row for each state of the locals it is sent for.
            string ufLocal = appLocal.RetornaUfLocal(icmsUfProdutoObject.loc_id);

            IcmsUfProduto icmsUfProduto = repositorio.Buscar(o => o.pro_id == pro_id && o.iup_uf == ufLocal);

            if (icmsUfProduto == null)
            {
                icmsUfProduto = new IcmsUfProduto(icmsUfProdutoObject.icm_id.icm_id, pro_id, ufLocal);
                repositorio.Inserir(icmsUfProduto);
            }
            else if (icmsUfProduto != null)
            {
                icmsUfProduto.SetIcm_id(icmsUfProdutoObject.icm_id.icm_id);
                repositorio.Editar(icmsUfProduto);
            }
            repositorio.Salvar();
            return icmsUfProduto;
        }

        public void IncluirAlterar(long IdProduto, string UfLocal, long IdIcms)
        {
            IcmsUfProdutoRepository repositorio = new IcmsUfProdutoRepository(_contexto);

            IcmsUfProduto icmsUfProduto = repositorio.Buscar(o => o.pro_id == IdProduto && o.iup_uf == UfLocal);

            if (icmsUfProduto == null)
            {
                icmsUfProduto = new IcmsUfProduto(IdIcms, IdProduto, UfLocal);
                repositorio.Inserir(icmsUfProduto);
            }
            else if (icmsUfProduto != null)
            {
                icmsUfProduto.SetIcm_id(IdIcms);
                repositorio.Editar(icmsUfProduto);
            }
            repositorio.Salvar();
        }

        public void Excluir(long iup_id)
        {
            // Runs on a fresh context rather than _contexto, so its Commit does not carry pending
            // changes from the shared context.
            IcmsUfProdutoRepository _icmsUfProdutoRepository = new IcmsUfProdutoRepository(new MelbeTroContext());
            var icmsUfProduto = _icmsUfProdutoRepository.BuscarPorId(iup_id);
            _icmsUfProdutoRepository.Deletar(icmsUfProduto);
            _icmsUfProdutoRepository.Commit();
        }

        public override RetornoSincroDTO DownloadDados(
            int codigoEmpresa,
            long codigoLocal,
            DateTime? dataSincro = null,
            int pagina = 0,
            int nroRegistros = 0)
        {

            var retornoSincroDTO = new RetornoSincroDTO();

            IcmsUfProdutoRepository repositorio = new IcmsUfProdutoRepository(_contexto);

            // Without a sync date all of the company's rows are returned; with one, only rows
            // whose data_sincro is later than that date are returned.
            if (!dataSincro.HasValue)
            {
              
                    retornoSincroDTO.dados = repositorio.Consultar(i => i.TributacaoIcms.emp_id == codigoEmpresa);
              
            }
            else
            {
               
                    retornoSincroDTO.dados = repositorio.Consultar(i => i.TributacaoIcms.emp_id == codigoEmpresa && i.data_sincro > dataSincro);
                
            }

            retornoSincroDTO.total = 1;

            return retornoSincroDTO;
        }
    }
}
