/*
 * Creates, edits, deletes, lists and exports payment methods (FormaPagamento) for a company. Each
 * public method opens its own MelbeTroContext, so no state carries over between calls. Incluir and
 * Editar share one context across their repositories so that the linked CondicaoPagamento rows are
 * loaded and saved through the same context. Both derive loc_id from the chosen account, drop the
 * account for the advance-settlement type, and classify the method as AVista or APrazo from its
 * payment type. Boleto settings go to DefinicaoBoletoAppService. The SQL listings all skip rows
 * flagged fpg_quitacaoantecipacao and share one text-filter rule.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Enuns;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service for payment methods; it also takes part in mirror-PDV sync by overriding
    /// DownloadDados from EntidadeDownloadAppService.
    /// </summary>
    public class FormaPagamentoAppService : EntidadeDownloadAppService, IFormaPagamentoAppService
    {
        /// <summary>
        /// Builds a new payment method from the API DTO, links the requested payment conditions,
        /// and inserts and commits it. It then creates the boleto definition if asked, and returns
        /// the entity with its stored fpg_id.
        /// </summary>
        public FormaPagamento Incluir(int codigoEmpresa, Domain.DTO.API.FormaPagamento formaPagamento)
        {
            // One context backs all three repositories, so the conditions fetched by BuscarPorId
            // are tracked by the same context that inserts and commits the new method.
            MelbeTroContext db = new MelbeTroContext();
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(db);
            ContaCorrenteRepository contaRepository = new ContaCorrenteRepository(db);
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(db);
            // The account is optional; a DTO without ctc gives a null codigoConta.
            long? codigoConta = formaPagamento.ctc?.ctc_id;
            decimal? descontoPadrao = formaPagamento.fpg_descontopadrao;

            // The advance-settlement type never keeps an account, even when the request sends one.
            if (formaPagamento.fpg_tipopagamento.key == (int)Domain.Enuns.FormaPagamento.FormaPagamentoAntecipacao)
                codigoConta = null;

            // With an account, its location replaces the DTO's loc_id; without one, the loc_id
            // sent by the caller is kept as is.
            if (codigoConta.HasValue)
                formaPagamento.loc_id = contaRepository.BuscarPorId(codigoConta.Value).loc_id;

            // AVista is only a starting value here; the switch below sets the final classification
            // from the payment type.
            FormaPagamento _formaPagamento = new FormaPagamento(codigoEmpresa,
                                                                formaPagamento.loc_id,
                                                                codigoConta, formaPagamento.fpg_descricao,
                                                                formaPagamento.fpg_ativo,
                                                                formaPagamento.fpg_emiteboleto,
                                                                (Domain.Enuns.FormaPagamento)formaPagamento.fpg_tipopagamento.key,
                                                                null, null, false,
                                                                formaPagamento.fpg_imprimecarne,
                                                                TipoFormaPagamento.AVista,
                                                                null, null);

            // Starts from an empty list, so the stored links are exactly the conditions listed in
            // the DTO; an empty condicoesPagamento leaves the method with none.
            _formaPagamento.CondicoesPagamentos = new List<CondicaoPagamento>();

            foreach (var cpg in formaPagamento.condicoesPagamento)
            {
                CondicaoPagamento condicaoPagamento = condicaoPagamentoRepository.BuscarPorId(cpg.cpg_id);
                _formaPagamento.CondicoesPagamentos.Add(condicaoPagamento);
            }

            // The default discount is set only when the request carries one; otherwise the value
            // left by the constructor stays.
            if (descontoPadrao.HasValue)
            {
                _formaPagamento.SetFpg_DescontoPadrao(new decimal?(descontoPadrao.Value));
            }

            // Splits payment types into AVista and APrazo. For example, type 2 becomes AVista and
            // type 3 becomes APrazo. A type in neither group keeps the AVista given to the
            // constructor.
            switch (_formaPagamento.fpg_tipopagamento)
            {
                case 1: //Dinheiro
                case 2: //Cheque
                case 4: //Outros
                case (int)Domain.Enuns.FormaPagamento.PagarMe:
                case (int)Domain.Enuns.FormaPagamento.Mundipagg:
                case (int)Domain.Enuns.FormaPagamento.FormaPagamentoAntecipacao:
                case (int)Domain.Enuns.FormaPagamento.PagSeguro:
                case (int)Domain.Enuns.FormaPagamento.Vr:
                case (int)Domain.Enuns.FormaPagamento.Ticket:
                case (int)Domain.Enuns.FormaPagamento.Alelo:
                case 19:
                    _formaPagamento.SetFpg_TipoAVistaAPrazo(TipoFormaPagamento.AVista);
                    break;
                case 3: //Cartao
                case 5: //Cartao Credito
                case (int)Domain.Enuns.FormaPagamento.CarteiraDigital:
                case 15: //Cashless
                    _formaPagamento.SetFpg_TipoAVistaAPrazo(TipoFormaPagamento.APrazo);
                    break;
            }

            // The commit comes before the boleto step so that the fpg_id copied into
            // definicaoBoletos is the id of the stored row.
            formaPagamentoRepository.Inserir(_formaPagamento);
            formaPagamentoRepository.Commit();

            // When fpg_emiteboleto is true, the DTO's definicaoBoletos must be present, because
            // its fpg_id is written before the boleto service is called.
            if (formaPagamento.fpg_emiteboleto)
            {
                DefinicaoBoletoAppService _definicaoBoletoAppService = new DefinicaoBoletoAppService();
                formaPagamento.definicaoBoletos.fpg_id = _formaPagamento.fpg_id;
                _definicaoBoletoAppService.Incluir(formaPagamento, formaPagamento.definicaoBoletos);
            }

            return _formaPagamento;
        }

        /// <summary>
        /// Lista as qondicoes de pagamentos ligadas a uma forma de pagamento
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="codigoFormaPagamento"></param>
        /// <returns></returns>
        public IQueryable<CondicaoPagamento> ListarCondicaoPgtoRelacionadas(int codigoEmpresa, long codigoFormaPagamento)
        {
            // Finds the method by both company and id, then loads its CondicoesPagamentos
            // collection explicitly. AsQueryable wraps that in-memory collection, so further query
            // operators run in memory rather than in SQL.
            FormaPagamentoRepository fpaRepository = new FormaPagamentoRepository(new MelbeTroContext());
            FormaPagamento fPagamento = fpaRepository.Buscar(fp => fp.emp_id == codigoEmpresa &&
                                                          fp.fpg_id == codigoFormaPagamento);
            fpaRepository.carregarDadosRelacionados(fPagamento, "CondicoesPagamentos");

            return fPagamento.CondicoesPagamentos.AsQueryable();
        }

        /// <summary>
        /// Runs a raw SQL listing into FormaPagamentoDTO: it covers the company's methods, their
        /// account description and any boleto definition through left joins. Rows without an
        /// account or boleto definition still appear, with those columns null.
        /// </summary>
        public IQueryable<FormaPagamentoDTO> Listar(int codigoEmpresa, long? codigoLocal, string filtro = null, bool apenasAtivos = false)
        {

            List<object> parametros = new List<object>();
            MelbeTroContext context = new MelbeTroContext();
            RepositoryBase<FormaPagamentoDTO> DTORepository = new RepositoryBase<FormaPagamentoDTO>(context);
            string select = @"select FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_ativo, FormaPagamento.fpg_emiteboleto, FormaPagamento.fpg_imprimecarne, 
                              FormaPagamento.fpg_principal, FormaPagamento.ctc_id, ContaCorrente.ctc_descricao, FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_descontopadrao, 
                              DefinicaoBoleto.dbl_nomearquivoremessa, DefinicaoBoleto.dbl_extensaoarquivoremessa, DefinicaoBoleto.dbl_padraoarquivoremessa, FormaPagamento.fpg_padraosistema, FormaPagamento.fpg_tipoavistaaprazo
                              from FormaPagamento  
                              left join ContaCorrente on(ContaCorrente.ctc_id = FormaPagamento.ctc_id) 
                              left join DefinicaoBoleto on(DefinicaoBoleto.fpg_id = FormaPagamento.fpg_id) 
                              where FormaPagamento.emp_id = " + codigoEmpresa + " and fpg_quitacaoantecipacao = false";

            // With a location, the listing keeps the methods of that location plus those with no
            // location at all.
            if (codigoLocal != null)
                select += " and (FormaPagamento.loc_id = " + codigoLocal + " or formapagamento.loc_id is null)";

            if (apenasAtivos)
                select += " and FormaPagamento.fpg_ativo = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                // The text filter is matched anywhere in the method's description or the account's
                // description, ignoring case (ilike). It also matches the id formed by the digits
                // in the text when they fit an int. For example, "Pix 12" also matches fpg_id = 12.
                parametros.Add("%" + filtro + "%");
                // If TryParse fails, idFiltro stays 0. For example, "Pix" yields no digits, so the
                // id clause becomes fpg_id = 0.
                int.TryParse(TextoHelper.RetornaNumeros(filtro), out int idFiltro);

                select += " and (FormaPagamento.fpg_descricao ilike {0} or FormaPagamento.fpg_id = " + idFiltro + "  or ContaCorrente.ctc_descricao ilike {0} )";
            }

            // parametros holds only the filter pattern when one is given, and is empty otherwise,
            // matching the single {0} placeholder.
            return DTORepository.ComandoSql(select, parametros);
        }

        /// <summary>
        /// Same listing as Listar, but limited to payment types 1 and 2, with fewer columns, and
        /// with no location clause.
        /// </summary>
        public IQueryable<FormaPagamentoDTO> ListarFormasAVista(int codigoEmpresa, long? codigoLocal, string filtro = null, bool apenasAtivos = false)
        {

            List<object> parametros = new List<object>();
            // The company id is added first so it binds to {0}; the filter pattern added later is
            // therefore {1}.
            parametros.Add(codigoEmpresa);
            MelbeTroContext context = new MelbeTroContext();
            RepositoryBase<FormaPagamentoDTO> DTORepository = new RepositoryBase<FormaPagamentoDTO>(context);
            string select = @"select FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_ativo, FormaPagamento.fpg_emiteboleto, FormaPagamento.fpg_imprimecarne, 
                              FormaPagamento.fpg_principal, FormaPagamento.ctc_id, ContaCorrente.ctc_descricao, FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_descontopadrao, 
                              DefinicaoBoleto.dbl_nomearquivoremessa, DefinicaoBoleto.dbl_extensaoarquivoremessa, DefinicaoBoleto.dbl_padraoarquivoremessa
                              from FormaPagamento  
                              left join ContaCorrente on(ContaCorrente.ctc_id = FormaPagamento.ctc_id) 
                              left join DefinicaoBoleto on(DefinicaoBoleto.fpg_id = FormaPagamento.fpg_id) 
                              where FormaPagamento.emp_id = {0} and fpg_quitacaoantecipacao = false and FormaPagamento.fpg_tipopagamento in (" + 1 + "," + 2 + ")";

            if (apenasAtivos)
                select += " and FormaPagamento.fpg_ativo = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                int.TryParse(TextoHelper.RetornaNumeros(filtro), out int idFiltro);

                select += " and (FormaPagamento.fpg_descricao ilike {1} or FormaPagamento.fpg_id = " + idFiltro + "  or ContaCorrente.ctc_descricao ilike {1} )";
            }

            return DTORepository.ComandoSql(select, parametros);
        }

        /// <summary>
        /// Loads the stored method by company and id, then overwrites its fields from the DTO. It
        /// syncs its condition links to the request, creates or updates the boleto definition, and
        /// commits.
        /// </summary>
        public FormaPagamento Editar(int codigoEmpresa, Domain.DTO.API.FormaPagamento formaPagamento)
        {
            MelbeTroContext db = new MelbeTroContext();
            ContaCorrenteRepository contaRepository = new ContaCorrenteRepository(db);
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(db);
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(db);

            long codigoFormaPagamento = formaPagamento.fpg_id;
            long? codigoConta = formaPagamento.ctc?.ctc_id;

            if (formaPagamento.fpg_tipopagamento.key == (int)Domain.Enuns.FormaPagamento.FormaPagamentoAntecipacao)
                codigoConta = null;

            // Unlike Incluir, a method without an account has its location cleared rather than
            // kept from the request.
            if (codigoConta.HasValue)
                formaPagamento.loc_id = contaRepository.BuscarPorId(codigoConta.Value).loc_id;
            else
                formaPagamento.loc_id = null;


            // Filtering on emp_id as well as fpg_id means an id from another company finds no row.
            FormaPagamento _formaPagamento = formaPagamentoRepository.Buscar(fp => fp.emp_id == codigoEmpresa &&
                                                                              fp.fpg_id == codigoFormaPagamento);
            // The current links are loaded so the sync below can compare the requested conditions
            // with the stored ones.
            formaPagamentoRepository.carregarDadosRelacionados(_formaPagamento, "CondicoesPagamentos");

            _formaPagamento.SetLoc_id(formaPagamento.loc_id);
            _formaPagamento.SetCtc_id(codigoConta);
            _formaPagamento.SetFpg_Descricao(formaPagamento.fpg_descricao);
            _formaPagamento.SetFpg_Ativo(formaPagamento.fpg_ativo);
            _formaPagamento.SetFpg_EmiteBoleto(formaPagamento.fpg_emiteboleto);
            // The new type is set before the switch, so the classification follows the type just
            // sent.
            _formaPagamento.SetFpg_TipoPagamento(formaPagamento.fpg_tipopagamento.key);

            switch (_formaPagamento.fpg_tipopagamento)
            {
                case 1: //Dinheiro
                case 2: //Cheque
                case 4: //Outros
                case (int)Domain.Enuns.FormaPagamento.PagarMe:
                case (int)Domain.Enuns.FormaPagamento.Mundipagg:
                case (int)Domain.Enuns.FormaPagamento.FormaPagamentoAntecipacao:
                case (int)Domain.Enuns.FormaPagamento.PagSeguro:
                case (int)Domain.Enuns.FormaPagamento.Vr:
                case (int)Domain.Enuns.FormaPagamento.Ticket:
                case (int)Domain.Enuns.FormaPagamento.Alelo:
                case 19:
                    _formaPagamento.SetFpg_TipoAVistaAPrazo(TipoFormaPagamento.AVista);
                    break;
                case 3: //Cartao
                case 5: //Cartao Credito
                case (int)Domain.Enuns.FormaPagamento.CarteiraDigital:
                case 15: //Cashless
                    _formaPagamento.SetFpg_TipoAVistaAPrazo(TipoFormaPagamento.APrazo);
                    break;
            }

            _formaPagamento.SetFpg_ImprimeCarne(formaPagamento.fpg_imprimecarne);
            // The discount is always overwritten here, including with null, whereas Incluir sets
            // it only when present.
            _formaPagamento.SetFpg_DescontoPadrao(formaPagamento.fpg_descontopadrao);

            List<CondicaoPagamento> listaCondicoes = new List<CondicaoPagamento>();
            List<CondicaoPagamento> listaCondicoesRemover = new List<CondicaoPagamento>();

            // Brings the stored links to match the request. For example, stored {A, B} and
            // requested {B, C}: C is added, A is collected and removed, and {B, C} remains. The
            // check uses the entities returned through the shared context.
            if (formaPagamento.condicoesPagamento.Count > 0)
            {
                foreach (var cpg in formaPagamento.condicoesPagamento)
                {
                    CondicaoPagamento condicaoPagamento = condicaoPagamentoRepository.BuscarPorId(cpg.cpg_id);
                    listaCondicoes.Add(condicaoPagamento);

                    if (!_formaPagamento.CondicoesPagamentos.Contains(condicaoPagamento))
                        _formaPagamento.CondicoesPagamentos.Add(condicaoPagamento);
                }

                // Items to drop are gathered in a separate list because removing from
                // CondicoesPagamentos while enumerating it would throw.
                foreach (CondicaoPagamento item in _formaPagamento.CondicoesPagamentos)
                {
                    if (!listaCondicoes.Contains(item))
                        listaCondicoesRemover.Add(item);
                }

                foreach (CondicaoPagamento item in listaCondicoesRemover)
                {
                    _formaPagamento.CondicoesPagamentos.Remove(item);
                }
            }
            else
                _formaPagamento.CondicoesPagamentos.Clear();

            // The boleto definition is updated when one exists with the sent dbl_id, and created
            // otherwise. This happens before the method itself is committed. When fpg_emiteboleto
            // is false, any existing definition is left as it is.
            if (formaPagamento.fpg_emiteboleto)
            {
                DefinicaoBoletoAppService _definicaoBoletoAppService = new DefinicaoBoletoAppService();
                DefinicaoBoletoRepository definicaoBoletoRepository = new DefinicaoBoletoRepository(new MelbeTroContext());
                if (definicaoBoletoRepository.BuscarPorId(formaPagamento.definicaoBoletos.dbl_id) != null)
                {
                    formaPagamento.definicaoBoletos.fpg_id = _formaPagamento.fpg_id;
                    _definicaoBoletoAppService.Editar(formaPagamento, formaPagamento.definicaoBoletos);
                }
                else
                {
                    formaPagamento.definicaoBoletos.fpg_id = _formaPagamento.fpg_id;
                    _definicaoBoletoAppService.Incluir(formaPagamento, formaPagamento.definicaoBoletos);
                }
            }

            // Field changes and link changes are saved together by this single commit.
            formaPagamentoRepository.Editar(_formaPagamento);
            formaPagamentoRepository.Commit();

            return _formaPagamento;
        }

        /// <summary>
        /// Exclui a forma de pagamento informada
        /// </summary>
        /// <param name="codigoFormaPagamento"></param>
        /// <returns></returns>
        public bool Excluir(long codigoFormaPagamento)
        {
            // Deletes the boleto definition first, then clears the condition links and deletes the
            // method. If any step throws, the method is deactivated instead and false is returned.
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(new MelbeTroContext());

            try
            {
                DefinicaoBoletoAppService _definicaoBoletoAppService = new DefinicaoBoletoAppService();
                _definicaoBoletoAppService.Excluir(codigoFormaPagamento);
                FormaPagamento _formaPagamento = formaPagamentoRepository.BuscarPorId(codigoFormaPagamento);
                formaPagamentoRepository.carregarDadosRelacionados(_formaPagamento, "CondicoesPagamentos");

                if (_formaPagamento.CondicoesPagamentos.Count > 0)
                {
                    // ToList takes a snapshot so items can be removed from the collection during
                    // the loop.
                    foreach (CondicaoPagamento item in _formaPagamento.CondicoesPagamentos.ToList())
                    {
                        _formaPagamento.CondicoesPagamentos.Remove(item);
                    }
                }

                formaPagamentoRepository.Deletar(_formaPagamento);
                formaPagamentoRepository.Commit();
                return true;
            }
            catch (Exception)
            {
                // Fallback when deletion fails: the method stays stored but is marked inactive,
                // and the false return tells the caller it was not deleted.
                FormaPagamento _formaPagamento = formaPagamentoRepository.BuscarPorId(codigoFormaPagamento);
                _formaPagamento.SetFpg_Ativo(false);
                formaPagamentoRepository.Editar(_formaPagamento);
                formaPagamentoRepository.Commit();
                return false;
            }
        }

        /// <summary>
        /// Busca formas de pagamento com a string informada
        /// </summary>
        /// <param name="descricaoPagamento"></param>
        /// <returns></returns>
        public IEnumerable<FormaPagamento> BuscarFormaPagamento(string descricaoPagamento)
        {
            // Matches the description case-insensitively, through ToUpper on both sides, across
            // all companies, since no emp_id condition is applied.
            RepositoryBase<FormaPagamento> repository = new RepositoryBase<FormaPagamento>(new MelbeTroContext());

            return repository.Consultar(f => f.fpg_descricao.ToUpper().Contains(descricaoPagamento.ToUpper())).Distinct();
        }

        public IQueryable<FormaPagamento> ListarAtivos(int codigoEmpresa)
        {
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(new MelbeTroContext());
            // Returns a deferred query of the company's active methods; it runs when the caller
            // enumerates it.
            return formaPagamentoRepository.Consultar(m => m.emp_id == codigoEmpresa && m.fpg_ativo == true);
        }

        #region Download Dados
        /// <summary>
        /// Downloda dados para PDV Espelho
        /// </summary>
        /// <param name="codigoEmpresa">ID da empresa</param>
        /// <param name="dataSincro">Data para verificação de quais registros serão baixados</param>
        /// <param name="pagina">Página</param>
        /// <param name="nroRegistros">Número de registros para paginação</param>
        /// <returns>Formas de pagamento da empresa a serem sincronizadas</returns>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            // Returns every column of the company's payment methods for mirror-PDV sync. With
            // dataSincro, only rows whose data_sincro is later than it are included. The result
            // always reports total as 1.
            RepositoryBase<FormaPagamento> formaPagamentoRepository = new RepositoryBase<FormaPagamento>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            string select = "SELECT * from FormaPagamento WHERE FormaPagamento.emp_id = {0}";

            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                // The date is added second, so it binds to {1} after the company id at {0}.
                select = select + " AND FormaPagamento.data_sincro > {1}";
            }
            return new RetornoSincroDTO()
            {
                dados = formaPagamentoRepository.ComandoSql(select, parametros),
                total = 1
            };
        }

        #endregion

        /// <summary>
        /// Sets the fpg_principal flag of the company's method to statusForma, then saves and
        /// returns the entity.
        /// </summary>
        public FormaPagamento EditarStatus(int codigoEmpresa, long codigoFormaPagamento, bool statusForma)
        {
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(new MelbeTroContext());
            FormaPagamento _formaPagamento = formaPagamentoRepository.Buscar(fp => fp.emp_id == codigoEmpresa &&
                                                                              fp.fpg_id == codigoFormaPagamento);

            if (_formaPagamento != null)
            {
                _formaPagamento.SetFpg_Principal(statusForma);
            }

            formaPagamentoRepository.Editar(_formaPagamento);
            formaPagamentoRepository.Commit();

            return _formaPagamento;
        }

        /// <summary>
        /// Returns the stored fpg_tipopagamento as a plain int for the method found by id and
        /// company.
        /// </summary>
        public int RetornaTipoPagamento(int codigoEmpresa, long idFormaPagamento)
        {
            int retorno;
            FormaPagamentoRepository _repository = new FormaPagamentoRepository(new MelbeTroContext());
            FormaPagamento _formapagamento = _repository.Buscar(fp => fp.fpg_id == idFormaPagamento && fp.emp_id == codigoEmpresa);
            retorno = _formapagamento.fpg_tipopagamento;

            return retorno;
        }
        /// <summary>
        /// Returns the company's method flagged fpg_quitacaoantecipacao, which the SQL listings
        /// here leave out.
        /// </summary>
        public FormaPagamento RetornaFormaPagamentoAntecipacao(int codigoEmpresa)
        {
            FormaPagamentoRepository _repository = new FormaPagamentoRepository(new MelbeTroContext());
            return _repository.Buscar(fp => fp.emp_id == codigoEmpresa &&
                                            fp.fpg_quitacaoantecipacao == true);
        }

		/// <summary>
		/// Listing for the web PDV: only active methods of the company, without advance settlement,
		/// with the same joins and text filter as Listar, and no location clause.
		/// </summary>
		public IQueryable<FormaPagamentoDTO> ListarFormaPdvWeb(int codigoEmpresa, long? codigoLocal, string filtro = null, long? idPessoa = null)
		{
			List<object> parametros = new List<object>();
			MelbeTroContext context = new MelbeTroContext();
			RepositoryBase<FormaPagamentoDTO> DTORepository = new RepositoryBase<FormaPagamentoDTO>(context);
			string select = @"select FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_ativo, FormaPagamento.fpg_emiteboleto, FormaPagamento.fpg_imprimecarne, 
                              FormaPagamento.fpg_principal, FormaPagamento.ctc_id, ContaCorrente.ctc_descricao, FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_descontopadrao, 
                              DefinicaoBoleto.dbl_nomearquivoremessa, DefinicaoBoleto.dbl_extensaoarquivoremessa, DefinicaoBoleto.dbl_padraoarquivoremessa, FormaPagamento.fpg_padraosistema
                              from FormaPagamento  
                              left join ContaCorrente on(ContaCorrente.ctc_id = FormaPagamento.ctc_id) 
                              left join DefinicaoBoleto on(DefinicaoBoleto.fpg_id = FormaPagamento.fpg_id) 
                              where FormaPagamento.emp_id = " + codigoEmpresa + " and FormaPagamento.fpg_ativo = true and fpg_quitacaoantecipacao = false";

            // Without a person, types 5 and 15 are left out; when idPessoa is given, those types
            // are listed too.
            if (idPessoa == null)
                select += " and FormaPagamento.fpg_tipopagamento not in(" + 5 + "," + 15 + ") ";

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                int.TryParse(TextoHelper.RetornaNumeros(filtro), out int idFiltro);
                // Same filter rule as Listar: the pattern is {0}, and fpg_id is compared with the
                // digits of the filter, or with 0 when they do not parse.
                select += " and (FormaPagamento.fpg_descricao ilike {0} or FormaPagamento.fpg_id = " + idFiltro + "  or ContaCorrente.ctc_descricao ilike {0} )";
            }
            return DTORepository.ComandoSql(select, parametros);
        }
	}
}
