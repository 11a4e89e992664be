/*
 * Manages the boleto definitions tied to a payment form. It can create one from API DTOs,
 * overwrite all its fields, delete it by payment form, list definitions with their wallet
 * description through raw SQL, change only the final nosso número, and return them for sync
 * download. Each method builds its own repository over a new MelbeTroContext and commits before
 * returning, so calls share no tracked entities or pending changes. On insert and edit, the
 * remittance file name and extension come from the payment-form DTO; every other field comes from
 * the boleto-definition DTO, with lookup fields reduced to their key or id.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;


namespace MelbeTro.Application
{
    /// <summary>
    /// Overrides DownloadDados from EntidadeDownloadAppService, so boleto definitions can be served
    /// through the same sync download path as the other entities.
    /// </summary>
    public class DefinicaoBoletoAppService : EntidadeDownloadAppService, IDefinicaoBoletoAppService
    {

        /// <summary>
        /// Maps the two DTOs onto a new entity and persists it. The print model is fixed to
        /// Horizontal here, while Editar reads it from the DTO.
        /// </summary>
        public DefinicaoBoleto Incluir(MelbeTro.Domain.DTO.API.FormaPagamento formaPagamento, MelbeTro.Domain.DTO.API.DefinicaoBoleto definicaoBoleto)
        {

            // A new context per call means the entity is tracked only by this repository and is
            // not shared with other calls.
            DefinicaoBoletoRepository repositoryDefinicaoBoleto = new DefinicaoBoletoRepository(new MelbeTroContext());

            // Arguments are positional and many are strings or numbers of the same type, so
            // reordering them compiles but stores values in the wrong columns.
            DefinicaoBoleto entityDefinicaoBoleto = new DefinicaoBoleto(definicaoBoleto.fpg_id,
                                                                            definicaoBoleto.dbl_mensagem1,
                                                                            definicaoBoleto.dbl_mensagem2,
                                                                            definicaoBoleto.dbl_mensagem3,
                                                                            definicaoBoleto.dbl_mensagemmora,
                                                                            definicaoBoleto.dbl_tipojuromora.key,
                                                                            definicaoBoleto.dbl_percjuromora,
                                                                            definicaoBoleto.dbl_formatonossonumero.cvn_id,
                                                                            definicaoBoleto.dbl_numeroconvenio,
                                                                            definicaoBoleto.dbl_numerocontrato,
                                                                            definicaoBoleto.dbl_formaemissao.key,
                                                                            definicaoBoleto.dbl_distribuicao.key,
                                                                            definicaoBoleto.dbl_aceite.key,
                                                                            definicaoBoleto.dbl_codigoprotesto.key,
                                                                            definicaoBoleto.dbl_diasparaprotestar,
                                                                            definicaoBoleto.dbl_valorminimoprotesto,
                                                                            definicaoBoleto.dbl_codigomulta.key,
                                                                            definicaoBoleto.dbl_diasaplicarmulta,
                                                                            definicaoBoleto.dbl_valormulta,
                                                                            definicaoBoleto.dbl_codigobaixa.key,
                                                                            definicaoBoleto.dbl_diasbaixa,
                                                                            definicaoBoleto.dbl_msglocalpagamento,
                                                                            definicaoBoleto.dbl_nossonumeroinicial,
                                                                            definicaoBoleto.dbl_nossonumerofinal,
                                                                            definicaoBoleto.dbl_boletosfaltantes,

                                                                            formaPagamento.dbl_nomearquivoremessa,
                                                                            formaPagamento.dbl_extensaoarquivoremessa,
                                                                            (PadraoArquivoRemessa)definicaoBoleto.dbl_padraoarquivoremessa.key,
                                                                            definicaoBoleto.carteira.crt_id,
                                                                            BoletoModeloImpressao.Horizontal);

            // Inserir only stages the entity; nothing reaches the database until Commit runs on
            // the same repository.
            repositoryDefinicaoBoleto.Inserir(entityDefinicaoBoleto);
            repositoryDefinicaoBoleto.Commit();

            return entityDefinicaoBoleto;
        }

        /// <summary>
        /// Loads the stored definition by dbl_id and overwrites every editable field from the DTOs,
        /// then saves. Fields not set below keep their stored values.
        /// </summary>
        public DefinicaoBoleto Editar(MelbeTro.Domain.DTO.API.FormaPagamento formaPagamento, MelbeTro.Domain.DTO.API.DefinicaoBoleto definicaoBoleto)
        {
            DefinicaoBoletoRepository repositoryDefinicaoBoleto = new DefinicaoBoletoRepository(new MelbeTroContext());
            /** buscar boleto **/
            DefinicaoBoleto entityDefinicaoBoleto = repositoryDefinicaoBoleto.BuscarPorId(definicaoBoleto.dbl_id);

            /** Set informações da definição **/
            entityDefinicaoBoleto.SetDbl_numeroConvenio(definicaoBoleto.dbl_numeroconvenio);
            entityDefinicaoBoleto.SetDbl_numeroContrato(definicaoBoleto.dbl_numerocontrato);
            // Setting fpg_id from the DTO allows the definition to move to a different payment
            // form.
            entityDefinicaoBoleto.SetFpg_Id(definicaoBoleto.fpg_id);
            entityDefinicaoBoleto.SetDbl_Mensagem1(definicaoBoleto.dbl_mensagem1);
            entityDefinicaoBoleto.SetDbl_Mensagem2(definicaoBoleto.dbl_mensagem2);
            entityDefinicaoBoleto.SetDbl_Mensagem3(definicaoBoleto.dbl_mensagem3);
            entityDefinicaoBoleto.SetDbl_mensagemMora(definicaoBoleto.dbl_mensagemmora);
            entityDefinicaoBoleto.SetDbl_TipoJuroMora(definicaoBoleto.dbl_tipojuromora.key);
            entityDefinicaoBoleto.SetDbl_percJurMora(definicaoBoleto.dbl_percjuromora);
            entityDefinicaoBoleto.SetDbl_formatonossoNumero(definicaoBoleto.dbl_formatonossonumero.cvn_id);
            entityDefinicaoBoleto.SetDbl_formaEmissao(definicaoBoleto.dbl_formaemissao.key);
            entityDefinicaoBoleto.SetDbl_distribuicao(definicaoBoleto.dbl_distribuicao.key);
            entityDefinicaoBoleto.SetDbl_aceite(definicaoBoleto.dbl_aceite.key);
            entityDefinicaoBoleto.SetDbl_codigoProtesto(definicaoBoleto.dbl_codigoprotesto.key);
            entityDefinicaoBoleto.SetDbl_diasParaProtestar(definicaoBoleto.dbl_diasparaprotestar);
            entityDefinicaoBoleto.SetDbl_valorMinimoProtesto(definicaoBoleto.dbl_valorminimoprotesto);
            entityDefinicaoBoleto.SetDbl_codigoMulta(definicaoBoleto.dbl_codigomulta.key);
            entityDefinicaoBoleto.SetDbl_diasAplicarMulta(definicaoBoleto.dbl_diasaplicarmulta);
            entityDefinicaoBoleto.SetDbl_valorMulta(definicaoBoleto.dbl_valormulta);
            entityDefinicaoBoleto.SetDbl_codigoBaixa(definicaoBoleto.dbl_codigobaixa.key);
            entityDefinicaoBoleto.SetDbl_diasBaixa(definicaoBoleto.dbl_diasbaixa);
            entityDefinicaoBoleto.SetDbl_msgLocalPagamento(definicaoBoleto.dbl_msglocalpagamento);
            entityDefinicaoBoleto.SetDbl_nossoNumeroInicial(definicaoBoleto.dbl_nossonumeroinicial);
            entityDefinicaoBoleto.SetDbl_nossoNumeroFinal(definicaoBoleto.dbl_nossonumerofinal);
            entityDefinicaoBoleto.SetDbl_boletosFaltantes(definicaoBoleto.dbl_boletosfaltantes);

            /** aruivo remessa **/
            entityDefinicaoBoleto.SetDbl_nomeArquivoRemessa(formaPagamento.dbl_nomearquivoremessa);
            entityDefinicaoBoleto.SetDbl_extensaoArquivoRemessa(formaPagamento.dbl_extensaoarquivoremessa);
            // Casting an integer key to an enum does not check that the value is defined, so an
            // unknown key is stored as that raw number.
            entityDefinicaoBoleto.SetDbl_padraoArquivoRemessa((PadraoArquivoRemessa)definicaoBoleto.dbl_padraoarquivoremessa.key);

            /** carteira **/
            entityDefinicaoBoleto.SetCrt_Id(definicaoBoleto.carteira.crt_id);
            // Unlike Incluir, the print model comes from the DTO, so an edit can change it away
            // from Horizontal.
            entityDefinicaoBoleto.SetDbl_modeloImpressao((BoletoModeloImpressao)definicaoBoleto.dbl_modeloimpressao);

            // Editar marks the entity as changed, and Commit writes the change; both use the same
            // repository and context that loaded it.
            repositoryDefinicaoBoleto.Editar(entityDefinicaoBoleto);
            repositoryDefinicaoBoleto.Commit();
            return entityDefinicaoBoleto;
        }

        /// <summary>
        /// Finds the definition by its payment form id rather than by its own id. If none exists,
        /// nothing is deleted and no commit happens.
        /// </summary>
        public void Excluir(long codigoFormaPagamento)
        {
            DefinicaoBoletoRepository repositoryDefinicaoBoleto = new DefinicaoBoletoRepository(new MelbeTroContext());

            var definicaoBoleto = repositoryDefinicaoBoleto.Buscar(x => x.fpg_id == codigoFormaPagamento);
            if(definicaoBoleto != null)
            {
                // The entity handed to Deletar is the one fetched again by id through the same
                // repository.
                DefinicaoBoleto definicaoBoletoAux = repositoryDefinicaoBoleto.BuscarPorId(definicaoBoleto.dbl_id);
                repositoryDefinicaoBoleto.Deletar(definicaoBoletoAux);
                repositoryDefinicaoBoleto.Commit();
            }
        }

        /// <summary>
        /// Returns DTO rows built from every DefinicaoBoleto column plus crt_descricao from
        /// BoletoCarteira. Because of the inner join, a definition with no matching BoletoCarteira
        /// row is left out.
        /// </summary>
        public IEnumerable<DefinicaoBoletoDTO> Listar(long codigoFormaPagamento)
        {
            RepositoryBase<DefinicaoBoletoDTO> repositoryBase = new RepositoryBase<DefinicaoBoletoDTO>(new MelbeTroContext());
            // codigoFormaPagamento is a long, so it is inserted as plain digits; for example, 42
            // gives "where DefinicaoBoleto.fpg_id = 42".
            string sql = $@"select DefinicaoBoleto.*, BoletoCarteira.crt_descricao 
                            from DefinicaoBoleto
                            inner join BoletoCarteira on (BoletoCarteira.crt_id = DefinicaoBoleto.crt_id)
                            where DefinicaoBoleto.fpg_id = {codigoFormaPagamento.ToString()}";
            return repositoryBase.ComandoSql(sql);
        }

        /// <summary>
        /// Replaces only the final nosso número. If the id is not found, it returns null and writes
        /// nothing.
        /// </summary>
        public DefinicaoBoleto EditarNossoNumero(long codigoDefinicao, string nossoNumeroEditado)
        {
            DefinicaoBoletoRepository repositoryDefinicaoBoleto = new DefinicaoBoletoRepository(new MelbeTroContext());

            var definicaoBoleto = repositoryDefinicaoBoleto.BuscarPorId(codigoDefinicao);
            if (definicaoBoleto != null)
            {
                definicaoBoleto.SetDbl_nossoNumeroFinal(nossoNumeroEditado);
                repositoryDefinicaoBoleto.Editar(definicaoBoleto);
                repositoryDefinicaoBoleto.Commit();
            }
            return definicaoBoleto;
        }

        /// <summary>
        /// Selects definitions whose payment form belongs to codigoEmpresa, reaching the company
        /// through the FormaPagamento navigation property. It does not page the results in this
        /// body.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retornoSincro = new RetornoSincroDTO();
            
            DefinicaoBoletoRepository repoDefinicaoBoleto = new DefinicaoBoletoRepository(new MelbeTroContext());
            // With no date, every definition of the company is returned. With a date, only rows
            // whose data_sincro is strictly later are returned, so a row stamped exactly at
            // dataSincro is excluded.
            if(!dataSincro.HasValue)
            {
                retornoSincro.dados = repoDefinicaoBoleto.Consultar(d => d.FormaPagamento.emp_id == codigoEmpresa);
            }
            else
            {
                retornoSincro.dados = repoDefinicaoBoleto.Consultar(d => d.FormaPagamento.emp_id == codigoEmpresa
                                                                      && d.data_sincro > dataSincro);
            }
            
            // total is set to 1 whatever the number of records in dados.
            retornoSincro.total = 1;
            return retornoSincro;
        }
    }
}
