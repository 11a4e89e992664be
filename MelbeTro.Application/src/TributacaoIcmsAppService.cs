/*
 * Manages ICMS taxation rules (TributacaoIcms) per company together with their origin/destination
 * rows (IcmsOrigemDestino). Listings and the download are scoped by emp_id. Incluir, Editar and
 * Excluir each run inside a UnitOfWork whose context is shared by every repository and child app
 * service they create, and any exception leads to Rollback before it is rethrown.
 * BuscarTributacaoPorCodigoDoProduto resolves a product's rule through IcmsUfProduto using the
 * context held by the instance, and two raw-SQL queries read product tax data directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class TributacaoIcmsAppService : EntidadeDownloadAppService ,ITributacaoIcmsAppService
    {
        /// <summary>
        /// Only BuscarTributacaoPorCodigoDoProduto uses this context; the other methods create a
        /// fresh context or a UnitOfWork per call.
        /// </summary>
        private MelbeTroContext _contexto;
        /// <summary>
        /// A null argument makes the service create its own context.
        /// </summary>
        public TributacaoIcmsAppService( MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        public IQueryable<TributacaoIcms> Listar(int empresaCodigo, string filtro = null)
        {
            var repository = new TributacaoIcmsRepository(new MelbeTroContext());
            if (!string.IsNullOrEmpty(filtro))
            {
                // Convert.ToInt32 throws when the text returned for the filter is not an integer
                // within Int32 range. The company condition applies in both branches.
                Int32 idTributacaoFiltro = Convert.ToInt32(TextoHelper.RetornaNumeros(filtro));
                return
                    repository.Consultar(
                        r => r.emp_id == empresaCodigo && (r.icm_descricao.ToLower().Contains(filtro.ToLower()) ||
                             r.icm_id == idTributacaoFiltro));
            }

            return repository.Consultar(r => r.emp_id == empresaCodigo);
        }

        public TributacaoIcms BuscarTributacaoPorCodigoDoProduto(long codigoLocal, long codigoProduto)
        {
            try
            {
                TributacaoIcmsRepository repositoryTributacao = new TributacaoIcmsRepository(_contexto);
                IcmsUfProdutoRepository repositoryUfProduto = new IcmsUfProdutoRepository(_contexto);
                LocalAppService localApp = new LocalAppService(null);
                
                // The lookup matches on pro_id alone; the IcmsUfProduto row found for the product
                // supplies the icm_id.
                IcmsUfProduto ufProduto = repositoryUfProduto.Buscar(uf => uf.pro_id == codigoProduto);
                
                TributacaoIcms tributacao = null;
                if (ufProduto != null)
                {
                    tributacao = repositoryTributacao.BuscarPorId(ufProduto.icm_id);
                }
                else
                {
                    // A missing product row means no rule, so the method fails rather than
                    // returning null.
                    throw new Exception("Não foi possivel localizar uma tributação icms cadastrada para esta UF e produto!");
                }
                return tributacao;
            }
            catch (Exception e)
            {
                // Every error is rethrown as a plain Exception carrying the same message, or a
                // fixed message when the original has none.
                if (string.IsNullOrEmpty(e.Message))
                {
                    throw new Exception("Tributação para UF deste local não encontrada!");
                }
                else
                {
                    throw new Exception(e.Message);
                }
            }
        }

        public TributacaoIcms Editar(MelbeTro.Domain.DTO.API.TributacaoIcms tributacaoObject)
        {
            // The using block disposes the unit of work whether the method returns or throws.
            using (var uow = new UnitOfWork())
            {
                try
                {
                    TributacaoIcmsRepository repository = new TributacaoIcmsRepository(uow.contexto);
                    IcmsOrigemDestinoRepository repositoryOrigemDestino = new IcmsOrigemDestinoRepository(uow.contexto);
                    
                    TributacaoIcms tributacao = repository.BuscarPorId(tributacaoObject.icm_id);

                    // Both branches update company, description and active flag. Only when
                    // inativar is null are the origin/destination rows also replaced.
                    if (tributacaoObject.inativar != null)
                    {
                        tributacao.SetEmp_ID(tributacaoObject.emp_id);
                        tributacao.SetIcm_Descricao(tributacaoObject.icm_descricao);
                        tributacao.SetIcm_Ativo(tributacaoObject.icm_ativo);

                        repository.Editar(tributacao);
                        repository.Salvar();
                    }
                    else
                    {
                        tributacao.SetEmp_ID(tributacaoObject.emp_id);
                        tributacao.SetIcm_Descricao(tributacaoObject.icm_descricao);
                        tributacao.SetIcm_Ativo(tributacaoObject.icm_ativo);
                        repository.Editar(tributacao);
                        repository.Salvar();

                        // Writes the id back into the caller's object.
                        tributacaoObject.icm_id = tributacao.icm_id;


                        /*Excluir todos os origem x destino da tributacao icms*/
                        IcmsOrigemDestinoRepository Origemrepository = new IcmsOrigemDestinoRepository(uow.contexto);
                        // ToList fixes the set of existing rows before any of them is deleted
                        // through IcmsOrigemDestinoAppService, which shares this unit of work's
                        // context.
                        var listIcmsOrigemDestino =
                            repositoryOrigemDestino.Consultar(o => (o.icm_id == tributacao.icm_id)).ToList();

                        if (listIcmsOrigemDestino.Count() > 0)
                        {
                            foreach (var icm in listIcmsOrigemDestino)
                            {
                                var appServiceIcmsOrigemDestino = new IcmsOrigemDestinoAppService(uow.contexto);
                                appServiceIcmsOrigemDestino.Excluir(icm.iod_id);
                            }
                            Origemrepository.Salvar();
                        }
                        
                        // The new rows are rebuilt from listaOrigemDestino. A null list throws
                        // here and reaches the catch that calls uow.Rollback.
                        foreach (var icmOrigemDestino in tributacaoObject.listaOrigemDestino)
                        {
                            IcmsOrigemDestino IcmsOrDes = new IcmsOrigemDestino(tributacao.icm_id,icmOrigemDestino.cst_id,icmOrigemDestino.cso_id,icmOrigemDestino.iod_uforigem,icmOrigemDestino.iod_ufdestino,
                            icmOrigemDestino.iod_percicms,icmOrigemDestino.iod_percicmsreducaobc,icmOrigemDestino.iod_percdiferimentoicms,icmOrigemDestino.iod_observacao);
                            IcmsOrigemDestinoRepository repo = new IcmsOrigemDestinoRepository(uow.contexto);
                            repo.Inserir(IcmsOrDes);
                            repo.Salvar();
                        }
                    }
     
                    // Commit is reached only after every step above has succeeded.
                    uow.Commit();
                    return tributacao;
                }
                catch (Exception e)
                {
                    uow.Rollback();
                    throw e;
                }
            }
        }

        public bool Excluir(long codigoTributacao)
        {
            using (var uow = new UnitOfWork())
            {
                try
                {
                    TributacaoIcmsRepository repository = new TributacaoIcmsRepository(uow.contexto);
                    // Only the TributacaoIcms row is deleted here; this method does not touch any
                    // IcmsOrigemDestino rows.
                    TributacaoIcms tributacao = repository.BuscarPorId(codigoTributacao);
                    repository.Deletar(tributacao);
                    repository.Salvar();
                    uow.Commit();
                    return true;
                }
                catch (Exception e)
                {
                    uow.Rollback();
                    throw e;
                }
            }
        }

        public TributacaoIcms Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.TributacaoIcms tributacaoObject)
        {
            using (var uow = new UnitOfWork())
            {
                try
                {
                    TributacaoIcmsRepository repository = new TributacaoIcmsRepository(uow.contexto);
                    
                    TributacaoIcms tributacao = new TributacaoIcms(codigoEmpresa, tributacaoObject.icm_descricao, tributacaoObject.icm_ativo);
                    
                    repository.Inserir(tributacao);
                    // Saving before the loop means tributacao.icm_id holds the stored key that
                    // each child row passed to IcmsOrigemDestinoAppService.Incluir refers to.
                    repository.Salvar();

                    foreach (var icmsOrigemDestino in tributacaoObject.listaOrigemDestino)
                    {
                        // Each child service gets uow.contexto, so the children share the unit of
                        // work that the catch rolls back.
                        IcmsOrigemDestinoAppService appService = new IcmsOrigemDestinoAppService(uow.contexto);
                        appService.Incluir(tributacao.icm_id, icmsOrigemDestino);
                    }
  
                    uow.Commit();
                    return tributacao;
                }
                catch (Exception e)
                {
                    uow.Rollback();
                    throw e;
                }
            }
        }

        public IEnumerable<CalculoICMSDTO> BuscarTributacaoICMSProduto(long codigoProduto)
        {
            var repository = new RepositoryBase<CalculoICMSDTO>(new MelbeTroContext());
            // Returns every icmsufproduto row for the product, mapped onto CalculoICMSDTO.
            var comando = @"SELECT * FROM icmsufproduto WHERE pro_id=" + codigoProduto;
            return repository.ComandoSql(comando);
        }

        public IEnumerable<TributacaoIcmsDTO> ListarTributacaoIcmsOrigemDestinoProduto(long codigoProduto, string ufOrigem, string ufDestino)
        {
            var repositoryBase = new RepositoryBase <TributacaoIcmsDTO> (new MelbeTroContext());


            // Order matters: ufOrigem becomes {0} and ufDestino becomes {1} in the command below.
            var parametros = new List<object>();
            parametros.Add(ufOrigem);
            parametros.Add(ufDestino);
            

            // Every TributacaoIcms row appears once per IcmsOrigemDestino row for the
            // origin/destination pair, or once with null rule columns when there is none.
            // classeProduto holds the rule's icm_id only when the product has an icmsufproduto row
            // for that rule with iup_uf equal to the origin. Example: origin SP and destination RJ
            // give each rule's SP-to-RJ percentages and flag which rule the product uses in SP.
            var comando = @" select TributacaoIcms.icm_id, TributacaoIcms.icm_descricao, 
 IcmsOrigemDestino.iod_id, IcmsOrigemDestino.cst_id, IcmsOrigemDestino.cso_id, IcmsOrigemDestino.iod_uforigem, IcmsOrigemDestino.iod_ufdestino, 
 IcmsOrigemDestino.iod_percicms, IcmsOrigemDestino.iod_percicmsreducaobc, IcmsOrigemDestino.iod_percdiferimentoicms, 
 (select Icmsufproduto.icm_id
      from Icmsufproduto
      where Icmsufproduto.icm_id = TributacaoIcms.icm_id
       and Icmsufproduto.iup_uf = {0} and Icmsufproduto.pro_id = " + codigoProduto + ") as classeProduto " +
" from TributacaoIcms " +
" left join IcmsOrigemDestino on (IcmsOrigemDestino.icm_id = TributacaoIcms.icm_id and IcmsOrigemDestino.iod_uforigem = {0} " +
"  and IcmsOrigemDestino.iod_ufdestino = {1})";
            return repositoryBase.ComandoSql(comando, parametros);
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO() ;
            var repository = new TributacaoIcmsRepository(new MelbeTroContext());
            // Rows are limited to the company; with a date, only those whose data_sincro is
            // strictly later are sent.
            if( !dataSincro.HasValue ) {
                retorno.dados = repository.Consultar(i => i.emp_id == codigoEmpresa);
            } else {
                retorno.dados = repository
                .Consultar(i => i.emp_id == codigoEmpresa && i.data_sincro > dataSincro); 
            } 
            retorno.total = 1;
            return retorno;
        }
    }
}
