using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.DTO.ProdutoCRM;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using PessoaEnderecoDTO = MelbeTro.Domain.DTO.PessoaEnderecoDTO;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;
using API = MelbeTro.Domain.DTO.API;

namespace MelbeTro.Application
{
    /// <summary>
    /// Overrides DownloadDados from EntidadeDownloadAppService for the paged export, and implements
    /// IOrdemCompraAppService for the other operations below.
    /// </summary>
    public class OrdemCompraAppService : EntidadeDownloadAppService, IOrdemCompraAppService
    {
        private MelbeTroContext _contexto;

        /// <summary>
        /// With no context argument a new MelbeTroContext is created, so a caller that already
        /// holds a context can pass it in.
        /// </summary>
        public OrdemCompraAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Reads orc_id from a dynamic payload, so any object exposing that member works, and
        /// Convert.ToInt64 accepts it in numeric or string form. Only the status is changed, to the
        /// literal 3, on a context of its own; items and linked stock entries stay as they are,
        /// unlike in CancelarOrdemCompraRecebida.
        /// </summary>
        public OrdemCompra CancelarOrdemCompra(dynamic ordemCompra)
        {
            RepositoryBase<OrdemCompra> repositorio = new RepositoryBase<OrdemCompra>(new MelbeTroContext());
            OrdemCompra ordemcompraEditar = repositorio.BuscarPorId(Convert.ToInt64(ordemCompra.orc_id));

            ordemcompraEditar.SetOrc_StatusOrdemCompra(3);

            repositorio.Editar(ordemcompraEditar);
            repositorio.Commit();

            return ordemcompraEditar;
        }

        /// <summary>
        /// Derives the status from stock already linked to the items: an item counts as still open
        /// while its ocp_quantidade exceeds the summed pre_qtde of the ProdutoEstoque rows linked
        /// to it. One open item makes the order RecebimentoParcial, none makes it RecebimentoTotal.
        /// Example: ordered 10 with linked entries of 4 and 3 sums to 7, below 10, so the order is
        /// partial.
        /// </summary>
        public OrdemCompra AlterarStatus(long ordemCompraId)
        {
            RepositoryBase<OrdemCompra> repositorio = new RepositoryBase<OrdemCompra>(new MelbeTroContext());
            OrdemCompra ordemcompra = repositorio.BuscarPorId(ordemCompraId);
            List<OrdemCompraItem> listaRetorno = new List<OrdemCompraItem>();

            if (ordemcompra != null)
            {
                // The {0} placeholder in the query refers to this first list element, the order
                // id.
                List<object> listaParametrosNaoRecebidos = new List<object>();
                listaParametrosNaoRecebidos.Add(ordemCompraId);

                // COALESCE turns the sum into 0 when an item has no links, so an unreceived item
                // with a positive quantity is returned. The LEFT JOIN keeps links whose stock row
                // is missing, and their null pre_qtde adds nothing to SUM.
                string query = @"SELECT *
                            FROM OrdemCompraItem
                            WHERE OrdemCompraItem.orc_id = {0}  and OrdemCompraItem.ocp_quantidade >
                             (
                            SELECT COALESCE(SUM(produtoestoque.pre_qtde),0)
                            FROM OrdemCompraItemProdutoEstoque
                            LEFT JOIN produtoestoque ON (OrdemCompraItemProdutoEstoque.pre_id = produtoestoque.pre_id)
                            WHERE OrdemCompraItemProdutoEstoque.ocp_id = OrdemCompraItem.ocp_id)";
                RepositoryBase<OrdemCompraItem> repositorioOrdemCompraItem = new RepositoryBase<OrdemCompraItem>(new MelbeTroContext());
                listaRetorno = repositorioOrdemCompraItem.ComandoSql(query, listaParametrosNaoRecebidos).ToList();
            }

            if (listaRetorno.Count > 0)
            {
                ordemcompra.SetOrc_StatusOrdemCompra((int)Domain.Enuns.StatusOrdemCompra.RecebimentoParcial);
            }
            else
            {
                ordemcompra.SetOrc_StatusOrdemCompra((int)Domain.Enuns.StatusOrdemCompra.RecebimentoTotal);
            }

            repositorio.Editar(ordemcompra);
            repositorio.Commit();

            return ordemcompra;
        }

        /// <summary>
        /// Overwrites the header from the request and then replaces the whole item list: every
        /// stored item of the order is deleted and each request item is inserted anew, so item ids
        /// change on each edit. The header is committed first on its own context, before any item
        /// is touched.
        /// </summary>
        public OrdemCompra Editar(long codigoLocal, API.OrdemCompra ordemCompra)
        {
            OrdemCompraRepository repositorio = new OrdemCompraRepository(new MelbeTroContext());
            long codigoOrdemCompra = ordemCompra.orc_id;

            //BuscarOrdemCompra
            OrdemCompra ordemcompraEditar = repositorio.BuscarPorId(codigoOrdemCompra);

            ordemcompraEditar.SetFor_Id(ordemCompra.for_id);
            ordemcompraEditar.SetOrc_Atendente(ordemCompra.orc_atendente);

            // When the request has no deadline the current local time is used, so the stored
            // deadline is never left empty.
            DateTime? dataPrazoOrdemCompra = DateTime.Now.ToLocalTime();
            if (ordemCompra.orc_prazomaximo != null)
            {
                dataPrazoOrdemCompra = ordemCompra.orc_prazomaximo.Value.ToLocalTime();
            }

            ordemcompraEditar.SetOrc_DataPrazoOrdemCompra(dataPrazoOrdemCompra.Value);
            ordemcompraEditar.SetOrc_FormaPagamento(ordemCompra.orc_formapagamento);
            ordemcompraEditar.SetOrc_NroPedido(ordemCompra.orc_nropedido);
            ordemcompraEditar.SetOrc_ObservacaoOrdemCompra(ordemCompra.orc_observacao);
            ordemcompraEditar.SetOrc_ValorFrete(ordemCompra.orc_valorfrete);
            ordemcompraEditar.SetOrc_ValorTotal(ordemCompra.orc_valortotal);
            ordemcompraEditar.SetTrn_Id(ordemCompra.trn_id);

            repositorio.Editar(ordemcompraEditar);
            repositorio.Commit();


            OrdemCompraItemRepository repositorioOrdemCompraItem = new OrdemCompraItemRepository(new MelbeTroContext());

            IQueryable<OrdemCompraItem> ordemCompraItens = repositorioOrdemCompraItem.Consultar(i => i.orc_id == codigoOrdemCompra);

            // Deletions here and the inserts below are both applied by the single Commit after the
            // insert loop.
            if (ordemCompraItens.Count() > 0)
            {
                foreach (OrdemCompraItem itens in ordemCompraItens)
                {
                    repositorioOrdemCompraItem.Deletar(itens);
                }
            }

            // An empty itens list leaves the order with no items, since the old ones were already
            // deleted; itens itself must not be null because Count is read.
            if (ordemCompra.itens.Count > 0)
            {
                foreach (API.OrdemCompraItem item in ordemCompra.itens)
                {
                    OrdemCompraItem itemOrdemCompra = new OrdemCompraItem(codigoOrdemCompra, item.pro_id, item.prg_id, item.ocp_quantidade, item.ocp_valorun, item.ocp_desconto, item.ocp_frete);
                    repositorioOrdemCompraItem.Inserir(itemOrdemCompra);
                }
            }

            repositorioOrdemCompraItem.Commit();

            return ordemcompraEditar;

        }

        /// <summary>
        /// Creates the header first and then one item per request entry, storing the order against
        /// the local chosen by the distribution-centre check below.
        /// </summary>
        public OrdemCompra Incluir(long codigoEmpresa, long codigoLocal, long codigoUsuario, API.OrdemCompra ordemCompra)
        {
            RepositoryBase<Local> Rlocal = new RepositoryBase<Local>(new MelbeTroContext());
            // When the chosen local is a distribution centre, its CNPJ is used to find the sibling
            // local of the same company that is not a centre, and that local's id replaces
            // codigoLocal for everything below.
            if (Rlocal.BuscarPorId(codigoLocal).loc_centrodistribuicao == true)
            {
                string cnpj = Rlocal.BuscarPorId(codigoLocal).loc_cnpj.Numero;
                codigoLocal = Rlocal.Buscar(c => c.emp_id == codigoEmpresa
                                              && c.loc_cnpj.Numero.Equals(cnpj)
                                              && (c.loc_centrodistribuicao == false)).loc_id;
            }
            OrdemCompraRepository repositorio = new OrdemCompraRepository(new MelbeTroContext());

            // A missing deadline or inclusion date falls back to the current local time; supplied
            // values are converted with ToLocalTime.
            DateTime? DataPrazoOrdemCompra = DateTime.Now.ToLocalTime();
            if (ordemCompra.orc_prazomaximo != null)
            {
                DataPrazoOrdemCompra = ordemCompra.orc_prazomaximo.Value.ToLocalTime();
            }

            DateTime? DataOrdemCompra = DateTime.Now.ToLocalTime();
            if (ordemCompra.orc_datainclusao != null)
            {
                DataOrdemCompra = ordemCompra.orc_datainclusao.Value.ToLocalTime();
            }

            // A missing status is stored as 0.
            int status = ordemCompra.orc_status.HasValue ? ordemCompra.orc_status.Value : 0;
            OrdemCompra ordemcompra = new OrdemCompra(codigoLocal,       codigoUsuario,        DataOrdemCompra.Value, DataPrazoOrdemCompra.Value,
                                                        ordemCompra.orc_observacao, status, null,          ordemCompra.for_id,    ordemCompra.orc_atendente,
                                                        ordemCompra.orc_nropedido,  ordemCompra.orc_formapagamento, ordemCompra.trn_id, ordemCompra.orc_valorfrete, ordemCompra.orc_valortotal, null);

            repositorio.Inserir(ordemcompra);
            // The header is committed before any item so that orc_id, read next, holds the key the
            // insert produced, which each item uses as its order reference.
            repositorio.Commit();

            long codigoOrdemCompra = ordemcompra.orc_id;

            if (ordemCompra.itens.Count > 0)
            {
                foreach (API.OrdemCompraItem item in ordemCompra.itens)
                {
                    // Each item gets its own repository on a new context and is committed alone,
                    // so a failure midway leaves the header and earlier items saved.
                    OrdemCompraItemRepository repositorioOrdemCompraItem = new OrdemCompraItemRepository(new MelbeTroContext());
                    OrdemCompraItem itemOrdemCompra = new OrdemCompraItem(codigoOrdemCompra, item.pro_id, item.prg_id, item.ocp_quantidade, item.ocp_valorun, item.ocp_desconto, item.ocp_frete);
                    repositorioOrdemCompraItem.Inserir(itemOrdemCompra);
                    repositorioOrdemCompraItem.Commit();
                }
            }

            return ordemcompra;
        }

        /// <summary>
        /// Builds a PostgreSQL query for one local's orders with optional filters. Parameters are
        /// positional: {0} and {1} are always the date bounds, and each optional filter appends its
        /// values and refers to them by their index at that moment. With every filter set the list
        /// holds the dates at 0 and 1, the supplier at 2, the transporter at 3, the prefix pattern
        /// at 4 and the text pattern at 5.
        /// </summary>
        public IQueryable<ListaOrdemCompraDTO> Listar(long codigoEmpresa, long codigoLocal, DateTime? dataInicial = null,
                                                    DateTime? dataFinal = null, string status = null, string fornecedor = null,
                                                    string transportador = null, string filtro = null)
        {
            RepositoryBase<Local> Rlocal = new RepositoryBase<Local>(new MelbeTroContext());
            // Same distribution-centre swap as in Incluir, so listing from a centre shows the
            // orders stored against its non-centre sibling.
            if (Rlocal.BuscarPorId(codigoLocal).loc_centrodistribuicao == true)
            {
                string cnpj = Rlocal.BuscarPorId(codigoLocal).loc_cnpj.Numero;
                codigoLocal = Rlocal.Buscar(c => c.emp_id == codigoEmpresa
                                              && c.loc_cnpj.Numero.Equals(cnpj)
                                              && (c.loc_centrodistribuicao == false)).loc_id;
            }
            RepositoryBase<ListaOrdemCompraDTO> repositorio = new RepositoryBase<ListaOrdemCompraDTO>(new MelbeTroContext());

            List<object> listaParametros = new List<object>();
            // Missing bounds widen to DateTime.MinValue and DateTime.MaxValue, so an omitted side
            // does not restrict the range.
            if (dataInicial == null)
            {
                dataInicial = DateTime.MinValue;
            }
            listaParametros.Add(dataInicial);
            if (dataFinal == null)
            {
                dataFinal = DateTime.MaxValue;
            }
            listaParametros.Add(dataFinal);

            // Supplier joins are INNER, so orders without a matching Fornecedor and Pessoa are
            // left out; transporter and PessoaJuridica joins are LEFT, so those may be absent. The
            // local id is appended as the text of a long.
            string query = @" SELECT OrdemCompra.orc_id, OrdemCompra.loc_id,
                                    OrdemCompra.for_id, PessoaFornecedor.pes_nome AS nomeFornecedor,
                                    OrdemCompra.trn_id, PessoaTransportador.pes_nome AS nomeTransportador,
                                    OrdemCompra.orc_datainclusao, OrdemCompra.orc_prazomaximo, OrdemCompra.orc_observacao,
                                    OrdemCompra.orc_status, OrdemCompra.orc_dataconclusao, OrdemCompra.orc_atendente,
                                    OrdemCompra.orc_nropedido, OrdemCompra.orc_formapagamento, OrdemCompra.orc_valorfrete, OrdemCompra.orc_valordesconto, OrdemCompra.orc_valortotal
                            FROM OrdemCompra 
                            INNER JOIN Fornecedor ON (OrdemCompra.for_id = Fornecedor.for_id)
                            INNER JOIN Pessoa as PessoaFornecedor ON (Fornecedor.pes_id = PessoaFornecedor.pes_id)
                            LEFT JOIN PessoaJuridica as PessoaJuridicaFornecedor ON (PessoaFornecedor.pes_id = PessoaJuridicaFornecedor.pes_id)
                            LEFT JOIN Transportador ON (OrdemCompra.trn_id = Transportador.trn_id)
                            LEFT JOIN Pessoa as PessoaTransportador ON (Transportador.pes_id = PessoaTransportador.pes_id)
                            LEFT JOIN PessoaJuridica as PessoaJuridicaTransportador ON (PessoaTransportador.pes_id = PessoaJuridicaTransportador.pes_id)
                            WHERE OrdemCompra.loc_id = " + codigoLocal.ToString();

            // Casting to Date drops the time of day, so an order made late on the final day still
            // falls within the range.
            query += " AND cast(OrdemCompra.orc_datainclusao as Date) between {0} and {1}";


            // Status is a comma-separated list placed directly in an IN clause: each non-empty
            // piece is passed through TextoHelper.RetornaNumeros, the results are joined with
            // commas and the trailing comma is cut. Input ending in a comma simply yields an empty
            // last piece, which is skipped. If every piece is empty, ArrayOrcStatus stays null and
            // the Substring call throws.
            if (!String.IsNullOrEmpty(status))
            {
                string ArrayOrcStatus = null;
                foreach (string orc_status in status.Split(','))
                {
                    if (!String.IsNullOrEmpty(orc_status))
                    {
                        ArrayOrcStatus = ArrayOrcStatus + TextoHelper.RetornaNumeros(orc_status) + ",";
                    }
                }

                query = query + " and OrdemCompra.orc_status in(" + ArrayOrcStatus.Substring(0, ArrayOrcStatus.Length - 1) + ")";
            }

            // The supplier filter converts what TextoHelper.RetornaNumeros returns for the text
            // into a long; a result that is not a number makes Convert.ToInt64 throw.
            if (!String.IsNullOrEmpty(fornecedor))
            {
                long for_id = Convert.ToInt64(TextoHelper.RetornaNumeros(fornecedor).ToString());
                listaParametros.Add(for_id);
                query = query + " and OrdemCompra.for_id = {" + (listaParametros.Count - 1) + "}";
            }

            if (!String.IsNullOrEmpty(transportador))
            {
                // The transporter value is passed as the given string and compared with trn_id.
                listaParametros.Add(transportador);
                query = query + " and OrdemCompra.trn_id = {" + (listaParametros.Count - 1) + "}";
            }

            // Two patterns are added: at Count-2 the RetornaNumeros result of the filter followed
            // by %, or an empty string when that result is empty, and at Count-1 the filter
            // wrapped in %. The prefix pattern is matched against orc_nropedido and both CNPJ
            // columns, the wrapped one against names, attendant and payment form, and ilike
            // ignores case. An empty prefix pattern only matches empty values.
            if (!String.IsNullOrEmpty(filtro))
            {
                listaParametros.Add((!String.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                listaParametros.Add("%" + filtro + "%");
                query = query + " and (OrdemCompra.orc_nropedido ilike {" + (listaParametros.Count - 2) + "} " +
                                       "or OrdemCompra.orc_atendente ilike {" + (listaParametros.Count - 1) + "} " +
                                       "or OrdemCompra.orc_formapagamento ilike {" + (listaParametros.Count - 1) + "} " +
                                       "or PessoaTransportador.pes_nome ilike {" + (listaParametros.Count - 1) + "} ";
                query = query + " or PessoaJuridicaFornecedor.pej_nomefantasia ilike {" + (listaParametros.Count - 1) + "} " +
                                       "or PessoaJuridicaFornecedor.pej_cnpj ilike {" + (listaParametros.Count - 2) + "} ";
                query = query + " or PessoaFornecedor.pes_nome ilike  {" + (listaParametros.Count - 1) + "} " +
                                       "or PessoaTransportador.pes_nome ilike  {" + (listaParametros.Count - 1) + "} ";
                query = query + " or PessoaJuridicaTransportador.pej_nomefantasia ilike {" + (listaParametros.Count - 1) + "} " +
                                       "or PessoaJuridicaTransportador.pej_cnpj ilike {" + (listaParametros.Count - 2) + "} " +
                                      ") ";
            }

            // Newest orders come first by inclusion date.
            query += " ORDER BY OrdemCompra.orc_datainclusao DESC ";

            return repositorio.ComandoSql(query, listaParametros);
        }

        /// <summary>
        /// Builds an inbound fiscal note for the still-to-receive part of an order and submits it
        /// through NotaFiscalAppService.IncluirNF. Every service and repository here works on the
        /// unit of work's context, which is committed once after the note is submitted, or rolled
        /// back when any step throws, after which the exception is rethrown.
        /// </summary>
        public bool GerarEntradaOrdemCompra(int codigoEmpresa, long codigoLocal, API.ReceberOrdemCompra ordemCompra)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    PessoaEnderecoAppService pessoaEnderecoApp = new PessoaEnderecoAppService(uow.contexto);
                    OperacaoFiscalAppService operacaoFiscalAppService = new OperacaoFiscalAppService(uow.contexto);
                    LocalAppService localAppService = new LocalAppService(uow.contexto);
                    NotaFiscalAppService notaFiscalAppService = new NotaFiscalAppService(uow.contexto);
                    CondicaoPagamentoAppService condicaoPagamentoAppService = new CondicaoPagamentoAppService(uow.contexto);
                    FormaPagamentoRepository fpgRepository = new FormaPagamentoRepository(uow.contexto);

                    // Info Fornecedor
                    RepositoryBase<Fornecedor> repFornecedor = new RepositoryBase<Fornecedor>(uow.contexto);
                    // BuscarPorId results are used without null checks, so the supplier and its
                    // Pessoa must exist.
                    Fornecedor fornecedor = repFornecedor.BuscarPorId(ordemCompra.for_id);

                    RepositoryBase<Pessoa> reppessoa = new RepositoryBase<Pessoa>(uow.contexto);
                    Pessoa pessoa = reppessoa.BuscarPorId(fornecedor.pes_id);

                    // The first fiscal operation of type Compra among those listed for the local
                    // is used; without one the method stops before anything is written.
                    OperacaoFiscalDTO operacaoFiscal = operacaoFiscalAppService.ListarOperacoesCompraOuVenda(codigoLocal, 0).Where(o => o.tip_id == (int)TipoOperacaoFiscal.Compra).FirstOrDefault();
                    if (operacaoFiscal == null)
                    {
                        throw new Exception("Operação fiscal não encontrada, Verifique!.");
                    }

                    API.NotaFiscal notaFiscal = new API.NotaFiscal();

                    notaFiscal.ope_id = operacaoFiscal.ope_id;
                    notaFiscal.ntf_docfiscal = false;
                    notaFiscal.ntf_dataemissao = DateTime.Now;
                    notaFiscal.ntf_infcomplementar = ordemCompra.orc_observacao;
                    // orc_id ties the note to the order it is generated from.
                    notaFiscal.orc_id = ordemCompra.orc_id;

                    // DESTINATÁRIO DA NOTA
                    API.NotaFiscalDestinatario destinatario = new API.NotaFiscalDestinatario();
                    destinatario.pes_id = fornecedor.pes_id;
                    destinatario.pes_fisicajuridica = pessoa.pes_fisicajuridica;
                    destinatario.ntf_idestrangeirodest = pessoa.pes_idestrangeiro;
                    destinatario.ntf_nomedest = pessoa.pes_nome;

                    PessoaFisica pf = null;
                    PessoaJuridica pj = null;
                    // A natural person supplies the CPF; every other type, foreign included, reads
                    // a PessoaJuridica row for the CNPJ and copies the state registration when it
                    // is not empty.
                    if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Fisica)
                    {
                        RepositoryBase<PessoaFisica> reppessoaFisica = new RepositoryBase<PessoaFisica>(uow.contexto);
                        pf = reppessoaFisica.Buscar(p => p.pes_id == pessoa.pes_id);
                        destinatario.ntf_cnpjcpfdest = System.Convert.ToString(pf.pef_cpf.Numero);
                    }
                    else
                    {
                        RepositoryBase<PessoaJuridica> reppessoaJuridica = new RepositoryBase<PessoaJuridica>(uow.contexto);
                        pj = reppessoaJuridica.Buscar(p => p.pes_id == pessoa.pes_id);
                        destinatario.ntf_cnpjcpfdest = System.Convert.ToString(pj.pej_cnpj.Numero);
                        if (!String.IsNullOrEmpty(System.Convert.ToString(pj.pej_inscricaoestadual)))
                        {
                            destinatario.ntf_iedest = pj.pej_inscricaoestadual;
                        }
                    }

                    // Ascending order of a bool puts false first, so descending puts the main
                    // address first; First throws when the person has no address.
                    PessoaEnderecoDTO endereco = pessoaEnderecoApp.ListaEndereco(pessoa.pes_id).OrderByDescending(e => e.pee_enderecoprincipal).First();
                    destinatario.ntf_ufdest = endereco.est_sigla;
                    destinatario.ntf_numeroenderecodest = endereco.pee_numero;
                    destinatario.ntf_logradourodest = endereco.log_logradouro;
                    destinatario.ntf_complementodest = endereco.pee_complemento;
                    CEP cep = new CEP(endereco.cep_cep);
                    destinatario.ntf_cepdest = cep;
                    destinatario.ntf_bairrodest = endereco.bai_nome;
                    destinatario.ntf_emaildest = new Email("");

                    notaFiscal.notaFiscalDestinatario = destinatario;

                    // The destination type starts as internal and changes only when the recipient
                    // has a state: a foreign person gives exterior, otherwise a state different
                    // from the local's gives interstate. With no state the note stays internal,
                    // even for a foreign supplier.
                    string uf = localAppService.RetornaUfLocal(codigoLocal);
                    int _identificadorDestino = (int)Domain.Enuns.IdentificadorDestino.OperacaoInterna;

                    if (!String.IsNullOrEmpty(destinatario.ntf_ufdest))
                    {
                        if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Estrangeiro)
                        {
                            _identificadorDestino = (int)Domain.Enuns.IdentificadorDestino.OperacaoExterior;
                        }
                        else
                        {
                            if (destinatario.ntf_ufdest != uf)
                            {
                                _identificadorDestino = (int)Domain.Enuns.IdentificadorDestino.OperacaoInterestadual;
                            }
                        }
                    }

                    // The CFOP comes from the fiscal operation's entry whose opc_destinooperacao
                    // matches the destination type. When none matches, Find returns null, reading
                    // cfo_cfop throws, and the catch keeps the literal default, replacing it with
                    // a second literal only for interstate operations.
                    String Cfop = "1102";
                    try
                    {
                        Cfop = operacaoFiscal.Cfop.Find(c => c.opc_destinooperacao == _identificadorDestino).cfo_cfop;
                    }
                    catch (Exception)
                    {
                        if(_identificadorDestino == (int)Domain.Enuns.IdentificadorDestino.OperacaoInterestadual)
                            Cfop = "2102";
                    }

                    CFOP cfop = new CFOP(Cfop);

                    List<API.NotaFiscalItem> lista = new List<API.NotaFiscalItem>();

                    RepositoryBase<Produto> repProduto = new RepositoryBase<Produto>(uow.contexto);
                    NcmRepository repNcm = new NcmRepository(uow.contexto);

                    // Only items with something left to receive are billed, and the note quantity
                    // is ocp_faltareceber rather than the ordered quantity. Each product must have
                    // an NCM, since ncm_id.Value throws when it is null.
                    foreach (API.ReceberOrdemCompraItem itens in ordemCompra.itens.Where(i => i.ocp_faltareceber > 0))
                    {
                        Produto prod = repProduto.BuscarPorId(itens.pro_id);
                        long ncm_id = prod.ncm_id.Value;
                        Ncm ncm = repNcm.BuscarPorId(ncm_id);

                        API.NotaFiscalItem item = new API.NotaFiscalItem();
                        item.ocp_id = itens.ocp_id;
                        item.pro_id = itens.pro_id;
                        item.prg_id = itens.prg_id;
                        item.nfi_valorunitario = itens.ocp_valorun;
                        item.nfi_qtde = itens.ocp_faltareceber;
                        item.nfi_valorfrete = itens.ocp_frete;
                        item.nfi_valordesconto = itens.ocp_desconto;
                        item.nfi_cfop = cfop;
                        item.nfi_ncm = ncm.ncm_codigo;

                        lista.Add(item);
                    }
                    notaFiscal.notaFiscalItem = lista;

                    API.NotaFiscalTransportadora transportadora = new API.NotaFiscalTransportadora();
                    // The transport block states no transport occurrence, with the current time as
                    // exit time.
                    transportadora.ntf_modalidadefrete = (int)ModalidadeFrete.SemOcorrenciaTransporte;
                    transportadora.ntf_dhsaient = DateTime.Now;

                    notaFiscal.notaFiscalTransportadora = transportadora;
                    
                    List<API.NotaFiscalFaturamento> listFaturamento = new List<API.NotaFiscalFaturamento>();

                    API.NotaFiscalFaturamento faturamento = new API.NotaFiscalFaturamento();

                    FormaPagamento formaPagamento = null;

                    // A missing contaGerencial leaves the note without ctg_id.
                    long? contaGerencialId = null;
                    if (ordemCompra.contaGerencial != null)
                        contaGerencialId = ordemCompra.contaGerencial.ctg_id ?? null; 

                    notaFiscal.ctg_id = contaGerencialId;


                    // With no duplicatas the payment is a single à vista entry: the company's
                    // Dinheiro form when one exists, otherwise its à vista form with the lowest
                    // fpg_tipopagamento. First throws when the company has no à vista form at all.
                    // contaCorrente must be present here and in the other branch.
                    if (ordemCompra.faturamento.duplicatas.Count == 0)
                    {
                        formaPagamento = fpgRepository.Consultar(f => f.emp_id == codigoEmpresa && f.fpg_tipoavistaaprazo == (int)TipoFormaPagamento.AVista && f.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.Dinheiro).FirstOrDefault();
                        if (formaPagamento == null)
                        {
                            formaPagamento = fpgRepository.Consultar(f => f.emp_id == codigoEmpresa && f.fpg_tipoavistaaprazo == (int)TipoFormaPagamento.AVista).OrderBy(f => f.fpg_tipopagamento).First();
                        }
                        
                        faturamento.fpg_id = formaPagamento.fpg_id;
                        faturamento.ctc_id = ordemCompra.contaCorrente.ctc_id;
                        faturamento.nfp_valor = ordemCompra.orc_valortotal;
                    }
                    else
                    {
                        // With duplicatas the form is the company's a prazo BoletoBancario form,
                        // or else its a prazo form with the lowest type, and the payment condition
                        // is the one ListarPorQuantidade returns for the number of duplicatas.
                        formaPagamento = fpgRepository.Consultar(f => f.emp_id == codigoEmpresa && f.fpg_tipoavistaaprazo == (int)TipoFormaPagamento.APrazo && f.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.BoletoBancario).FirstOrDefault();
                        if (formaPagamento == null)
                        {
                            formaPagamento = fpgRepository.Consultar(f => f.emp_id == codigoEmpresa && f.fpg_tipoavistaaprazo == (int)TipoFormaPagamento.APrazo).OrderBy(f => f.fpg_tipopagamento).First();
                        }

                        faturamento.fpg_id = formaPagamento.fpg_id;
                        faturamento.ctc_id = ordemCompra.contaCorrente.ctc_id;
                        faturamento.nfp_valor = ordemCompra.orc_valortotal;
                        faturamento.cpg_id = condicaoPagamentoAppService.ListarPorQuantidade(codigoEmpresa, ordemCompra.faturamento.duplicatas.Count()).cpg_id;

                        List<API.Parcelas> lstParcelas = new List<API.Parcelas>();

                        // Parcels are numbered from 1 in due-date order whatever the input order:
                        // three duplicatas arriving as latest, earliest, middle become parcels 3,
                        // 1 and 2.
                        int NumeroParcela = 1;
                        foreach (API.FaturamentoDuplicatas duplicata in ordemCompra.faturamento.duplicatas.OrderBy(p => p.dVenc))
                        {
                            API.Parcelas parcela = new API.Parcelas();
                            parcela.prc_numeroparcela = NumeroParcela;
                            parcela.prc_datavencimento = duplicata.dVenc;
                            parcela.prc_valor = duplicata.vDup;
                            NumeroParcela++;
                            lstParcelas.Add(parcela);
                        }

                        faturamento.parcelas = lstParcelas;

                    }

                    // The note carries a single billing entry holding the whole orc_valortotal,
                    // whichever branch ran.
                    listFaturamento.Add(faturamento);

                    notaFiscal.notaFiscalFaturamento = listFaturamento;

                    notaFiscalAppService.IncluirNF(codigoEmpresa, codigoLocal, notaFiscal);
                    uow.Commit();

                    return true;
                }
                catch (Exception ex)
                {
                    // Rollback discards what the shared context holds before the same exception
                    // goes back to the caller.
                    uow.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Stock is processed first, then finance if gerarMovimentacaoFinanceira is set, then the
        /// header gets status, observation and totals rebuilt from the request items. Each step
        /// opens its own contexts, so stock entries are already saved when finance or the header
        /// update starts.
        /// </summary>
        public bool ReceberOrdemDeCompra(long codigoEmpresa, long codigoLocal, API.ReceberOrdemCompra ordemCompra)
        {
            try
            {
                // true here means that, for every item, received plus still-to-receive equals the
                // ordered quantity.
                bool statusOrdemCompra = this.ProcessoEstoque(codigoLocal, ordemCompra);
                if (ordemCompra.gerarMovimentacaoFinanceira)
                {
                    // Only finance uses the swapped non-centre local; ProcessoEstoque above has
                    // already recorded stock against codigoLocal itself.
                    long codigoLocalFinanceiro = codigoLocal;
                    RepositoryBase<Local> Rlocal = new RepositoryBase<Local>(new MelbeTroContext());
                    if (Rlocal.BuscarPorId(codigoLocal).loc_centrodistribuicao == true)
                    {
                        string cnpj = Rlocal.BuscarPorId(codigoLocal).loc_cnpj.Numero;
                        codigoLocalFinanceiro = Rlocal.Buscar(c => c.emp_id == codigoEmpresa
                                                      && c.loc_cnpj.Numero.Equals(cnpj)
                                                      && (c.loc_centrodistribuicao == false)).loc_id;
                    }
                    this.ProcessoFinanceiro(codigoLocalFinanceiro, ordemCompra);
                }

                // The header is read and saved on a fresh context after stock and finance have
                // committed their own work.
                OrdemCompraRepository repositorio = new OrdemCompraRepository(new MelbeTroContext());
                long codigoOrdemCompra = ordemCompra.orc_id;

                //BuscarOrdemCompra
                OrdemCompra ordemcompraEditar = repositorio.BuscarPorId(codigoOrdemCompra);
                // Only a full receipt stamps the conclusion date; a partial one leaves the stored
                // date as it is.
                if (statusOrdemCompra)
                {
                    ordemcompraEditar.SetOrc_StatusOrdemCompra((int)Domain.Enuns.StatusOrdemCompra.RecebimentoTotal);
                    ordemcompraEditar.SetOrc_DataConclusaoOrdemCompra(DateTime.Now.ToLocalTime());
                }
                else
                {
                    ordemcompraEditar.SetOrc_StatusOrdemCompra((int)Domain.Enuns.StatusOrdemCompra.RecebimentoParcial);
                }

                ordemcompraEditar.SetOrc_ObservacaoOrdemCompra(ordemCompra.orc_observacao);

                // Totals are rebuilt from all request items, with frete and desconto taken per
                // unit and multiplied by ocp_quantidade; a null frete or desconto counts as 0.
                // Example: valorun 10, quantity 3, frete 1, desconto 2 gives products 30, freight
                // 3, discount 6 and a total of 30 + 3 - 6 = 27.
                decimal totalprodutosTemp = 0;
                decimal totalDescontosTemp = 0;
                decimal totalFretesTemp = 0;
                foreach (API.ReceberOrdemCompraItem item in ordemCompra.itens)
                {
                    totalprodutosTemp += (item.ocp_valorun * item.ocp_quantidade);
                    totalDescontosTemp += item.ocp_desconto != null ? item.ocp_desconto.Value * item.ocp_quantidade : 0;
                    totalFretesTemp += item.ocp_frete != null ? item.ocp_frete.Value * item.ocp_quantidade : 0;
                }

                ordemcompraEditar.SetOrc_ValorTotal(totalprodutosTemp + totalFretesTemp - totalDescontosTemp);
                ordemcompraEditar.SetOcr_ValorDesconto(totalDescontosTemp);
                ordemcompraEditar.SetOrc_ValorFrete(totalFretesTemp);


                repositorio.Editar(ordemcompraEditar);
                repositorio.Commit();


                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists a local's orders in status Nova or RecebimentoParcial with the supplier name and
        /// the inclusion date as DD/MM/YYYY text from PostgreSQL to_char. Placeholders are
        /// positions in listaParametros, {1} the local and {2} the document, so the order of the
        /// three Add calls must stay. The document filter is added only when cpfCnpj is not empty
        /// and matches either the CPF or the CNPJ column exactly.
        /// </summary>
        public IQueryable<OrdemCompraFornecedor> ListarOrdemFornecedor(int codigoEmpresa, long codigoLocal, string cpfCnpj)
        {
            RepositoryBase<OrdemCompraFornecedor> repositorio = new RepositoryBase<OrdemCompraFornecedor>(new MelbeTroContext());

            List<object> listaParametros = new List<object>();
            listaParametros.Add(codigoEmpresa);
            listaParametros.Add(codigoLocal);
            listaParametros.Add(cpfCnpj);

            string query = @"SELECT OrdemCompra.orc_id, OrdemCompra.for_id, Pessoa.pes_nome, to_char(OrdemCompra.orc_datainclusao, 'DD/MM/YYYY') as orc_datainclusao
	                            FROM OrdemCompra 
	                            INNER JOIN Fornecedor ON (OrdemCompra.for_id = Fornecedor.for_id)
	                            INNER JOIN Pessoa ON (Fornecedor.pes_id = Pessoa.pes_id)
	                            LEFT JOIN PessoaFisica ON (PessoaFisica.pes_id = Pessoa.pes_id)
	                            LEFT JOIN PessoaJuridica ON (PessoaJuridica.pes_id = Pessoa.pes_id)
		                        WHERE OrdemCompra.loc_id = {1} and OrdemCompra.orc_status in (" + (int)Domain.Enuns.StatusOrdemCompra.Nova + "," + (int)Domain.Enuns.StatusOrdemCompra.RecebimentoParcial + ")";

            if (!String.IsNullOrEmpty(cpfCnpj))
            {
                query = query + "and(PessoaFisica.pef_cpf ={2} or PessoaJuridica.pej_cnpj = {2})";
            }

            return repositorio.ComandoSql(query, listaParametros);
        }

        /// <summary>
        /// Records stock for each item still to receive and reports whether the order is complete.
        /// An item marks it incomplete when ocp_faltareceber plus ocp_quantidaderecebida differs
        /// from ocp_quantidade: ordered 10 with 4 received and 6 pending sums to 10 and passes,
        /// while 5 pending gives 9 and fails. The check runs for every item, even those with
        /// nothing pending.
        /// </summary>
        private bool ProcessoEstoque(long codigoLocal, API.ReceberOrdemCompra ordemCompra)
        {
            LocalAppService localAppService = new LocalAppService(null);
            Local local = localAppService.BuscarLocal(codigoLocal);

            OrdemCompraItemRepository orderComRep = new OrdemCompraItemRepository(new MelbeTroContext());

            bool statusOrdemCompra = true;
            foreach (API.ReceberOrdemCompraItem item in ordemCompra.itens)
            {
                decimal itensNaoRecebidos = item.ocp_faltareceber;
                if ((itensNaoRecebidos + item.ocp_quantidaderecebida) != item.ocp_quantidade)
                {
                    statusOrdemCompra = false;
                }

                // For a pending quantity an average cost comes from EstoqueAppService, an Entrada
                // row of that quantity is saved with unit cost valorun + frete - desconto, and it
                // is linked to the order item; AlterarStatus and the cancel, reopen and
                // maintenance methods later read these links.
                if (itensNaoRecebidos > 0)
                {
                    decimal custoMedio = 0;
                    EstoqueAppService Eapp = new EstoqueAppService(null);
                    custoMedio = Eapp.CalcularCustoMedio(local.emp_id, itensNaoRecebidos, item.ocp_valorun, item.pro_id, null, null, null, null, codigoLocal, item.prg_id,
                                                         item.ocp_desconto ?? 0, 0, item.ocp_frete ?? 0, 0, 0, 0, 0, 0, 0, null);

                    ProdutoEstoqueRepository repEstoque = new ProdutoEstoqueRepository(new MelbeTroContext());
                    string observacao = "Registro Gerado Automaticamente, Ordem Compra Nº: " + ordemCompra.orc_id.ToString();
                    ProdutoEstoque produtoEstoque = new ProdutoEstoque(codigoLocal, null, item.pro_id, item.prg_id, null, TipoRegistroEstoque.Entrada, itensNaoRecebidos, custoMedio, item.ocp_valorun + (item.ocp_frete ?? 0) - (item.ocp_desconto ?? 0), null, null, DateTime.Now, observacao, custoMedio, true);
                    repEstoque.Inserir(produtoEstoque);
                    // The entry is committed before linking so that produtoEstoque.pre_id holds
                    // the stored key handed to the link.
                    repEstoque.Commit();
                    OrdemCompraItemProdutoEstoqueAppService ocipe = new OrdemCompraItemProdutoEstoqueAppService(null);
                    ocipe.Incluir(item.ocp_id, produtoEstoque.pre_id);

                    /* RETORNA A ORDEM DE COMPRA ITEM */
                    OrdemCompraItem itemOrdemCompra = orderComRep.BuscarPorId(item.ocp_id);

                    if (itemOrdemCompra != null)
                    {
                        itemOrdemCompra.SetOcp_frete(item.ocp_frete);
                        itemOrdemCompra.SetOcp_desconto(item.ocp_desconto);
                        // The item total uses the full ordered quantity, not the pending one:
                        // valorun 10, frete 1, desconto 2 and quantity 3 give (10 + 1 - 2) * 3 =
                        // 27. These edits are committed once after the loop, apart from the stock
                        // entries committed inside it.
                        itemOrdemCompra.SetOcp_valortotal(((item.ocp_valorun + (item.ocp_frete ?? 0)) - (item.ocp_desconto ?? 0)) * item.ocp_quantidade);

                        orderComRep.Editar(itemOrdemCompra);
                    }
                }
            }
            orderComRep.Commit();

            return statusOrdemCompra;
        }

        /// <summary>
        /// Posts the financial side of a receipt against the given local. With no duplicatas a
        /// single outflow for orc_valortotal goes through RegistrarSaidaCaixa, which needs
        /// contaCorrente.ctc_id to have a value. Otherwise a dynamic payable payload with one
        /// parcel per duplicata, numbered in the order the request lists them and not sorted by due
        /// date, goes to ContasPagarReceberAppService.IncluirParcelas.
        /// </summary>
        private void ProcessoFinanceiro(long codigoLocal, API.ReceberOrdemCompra ordemCompra)
        {
            long? contaGerencialId = null;
            if (ordemCompra.contaGerencial != null)
                contaGerencialId = ordemCompra.contaGerencial.ctg_id ?? null;

            FornecedorAppService fornecedorAppService = new FornecedorAppService(null);
            Fornecedor fornecedor = fornecedorAppService.Buscar(ordemCompra.for_id);

            if (ordemCompra.faturamento.duplicatas.Count == 0)
            {
                RegistrarSaidaCaixa(codigoLocal, ordemCompra.orc_nropedido, ordemCompra.orc_id, ordemCompra.contaCorrente.ctc_id.Value, fornecedor.pes_id, ordemCompra.orc_valortotal, contaGerencialId);
            }
            else if (ordemCompra.faturamento.duplicatas.Count > 0)
            {

                // DADOS CADASTRAIS DOS RECEBIMENTOS EM GERAL
                dynamic insert = new ExpandoObject();
                // Nested ExpandoObjects carry the account-plan id, a null current-account id and
                // the supplier's pes_id as members of the payload.
                insert.ctg_id = contaGerencialId;

                dynamic insertNovo = new ExpandoObject();
                insertNovo.ctc_id = null;

                dynamic pessoaInserir = new ExpandoObject();
                pessoaInserir.pes_id = fornecedor.pes_id;

                dynamic duplicataInserir = new ExpandoObject();
                duplicataInserir.contaGerencial = insert;
                duplicataInserir.contaCorrente = insertNovo;
                duplicataInserir.ntf_id = null;
                duplicataInserir.nfp_id = null;
                duplicataInserir.orc_id = ordemCompra.orc_id;
                duplicataInserir.pessoa = pessoaInserir;
                duplicataInserir.cpr_numerodocumento = Convert.ToString(ordemCompra.orc_nropedido);
                duplicataInserir.cpr_numeroparcelas = ordemCompra.faturamento.duplicatas.Count;
                duplicataInserir.cpr_pagarreceber = 0; // PAGAR
                duplicataInserir.prc_periodicidade = null;
                duplicataInserir.cpr_intervalodias = null;
                duplicataInserir.cpr_dataprimeiropagamento = null;
                // The observation names the order id and marks the posting as a prazo, matching
                // the A Vista text RegistrarSaidaCaixa uses for the other branch.
                duplicataInserir.cpr_observacao = "Ordem de Compra nº" + ordemCompra.orc_id.ToString() + " - A Prazo";
                duplicataInserir.cpr_descricao = "";
                duplicataInserir.cpr_datainclusao = DateTime.Now;
                duplicataInserir.cpr_contaestornadarelacionada = null;
                duplicataInserir.cpr_numeroduplicata = ordemCompra.duplicata;
                // primeira turns true once the loop adds a parcel, and IncluirParcelas runs only
                // then; this branch is reached only with at least one duplicata.
                bool primeira = false;
                List<object> listaDadosParcelas = new List<object>();

                int numeroParcela = 1;
                foreach (API.FaturamentoDuplicatas duplicata in ordemCompra.faturamento.duplicatas)
                {
                    dynamic duplicataInserirParcelas = new ExpandoObject();
                    duplicataInserirParcelas.prc_numeroparcela = numeroParcela;
                    duplicataInserirParcelas.prc_valor = duplicata.vDup;
                    duplicataInserirParcelas.prc_datavencimento = duplicata.dVenc;
                    duplicataInserirParcelas.bol_id = null;
                    duplicataInserirParcelas.formaPagamento = null;
                    duplicataInserirParcelas.fpg_id = null;
                    duplicataInserirParcelas.condicaoPagamento = null;
                    duplicataInserirParcelas.cpg_id = null;
                    duplicataInserirParcelas.prc_numeroduplicata = duplicata.duplicata;
                    duplicataInserirParcelas.prc_codigobarras = null;
                    duplicataInserirParcelas.statusParcela = 0;
                    listaDadosParcelas.Add(duplicataInserirParcelas);
                    numeroParcela++;
                    primeira = true;
                }

                duplicataInserir.parcelas = listaDadosParcelas;
                duplicataInserir.pessoaAutorizadaId = null;

                if (primeira)
                {
                    // IncluirParcelas receives the local passed in, which ReceberOrdemDeCompra may
                    // already have swapped for the non-centre sibling.
                    ContasPagarReceberAppService cpr = new ContasPagarReceberAppService(null);
                    ContaPagarReceber contaPagar = cpr.IncluirParcelas(codigoLocal, duplicataInserir);
                }
            }
        }

        /// <summary>
        /// Fills a MovimentoContaCorrente for an outflow and hands it to
        /// MovimentoContaCorrenteAppService.RegistrarSaida. Interest, fine and discount stay null,
        /// and an empty or missing complemento is replaced by a text naming the order id and A
        /// Vista.
        /// </summary>
        private void RegistrarSaidaCaixa(long codigoLocal, string numerodocumento, long codigoOrdemCompra, long codigoContaCorrente, long codigoPessoa, decimal valorSaida, long? codigoContaGerencial, string complemento = null, long? codigoParcela = null)
        {
            API.MovimentoContaCorrente movimentoConta = new API.MovimentoContaCorrente();
            movimentoConta.ctc_id = codigoContaCorrente;
            movimentoConta.ctg_id = codigoContaGerencial;
            movimentoConta.tpd_id = null;
            movimentoConta.pes_id = codigoPessoa;
            movimentoConta.prc_id = codigoParcela;
            movimentoConta.mcc_valor = valorSaida;
            movimentoConta.mcc_valorjuros = null;
            movimentoConta.mcc_valormulta = null;
            movimentoConta.mcc_valordesconto = null;
            movimentoConta.mcc_complemento = complemento;

            if (String.IsNullOrEmpty(complemento))
            {
                movimentoConta.mcc_complemento = "Ordem de Compra nº " + codigoOrdemCompra.ToString() + " - A Vista";
            }

            movimentoConta.cpr_numerodocumento = numerodocumento;
            movimentoConta.orc_id = codigoOrdemCompra;
            movimentoConta.ntf_id = null;
            movimentoConta.nfp_id = null;
            movimentoConta.mcc_transferencia = null;
            movimentoConta.mcc_quitadoantecipacao = false;
            movimentoConta.mcc_datahora = DateTime.Now;
            movimentoConta.anm_id = null;

            MovimentoContaCorrenteAppService app = new MovimentoContaCorrenteAppService(null);
            app.RegistrarSaida(codigoLocal, movimentoConta);
        }

        /// <summary>
        /// Sets status 3, then removes every stock entry linked to any item of the order together
        /// with its link row; the items themselves remain. Item and link lists are read into memory
        /// with ToList before the loops, so the deletions do not run while a query is still being
        /// read.
        /// </summary>
        public OrdemCompra CancelarOrdemCompraRecebida(long orc_id)
        {
            RepositoryBase<OrdemCompra> Repositorio = new RepositoryBase<OrdemCompra>(new MelbeTroContext());
            OrdemCompra ordem_compra = Repositorio.BuscarPorId(orc_id);

            // The status change is committed on its own context before the stock clean-up starts.
            ordem_compra.SetOrc_StatusOrdemCompra(3);

            Repositorio.Editar(ordem_compra);
            Repositorio.Commit();

            RepositoryBase<OrdemCompraItemProdutoEstoque> Repositorio_OrdemCompraItemProdutoEstoque = new RepositoryBase<OrdemCompraItemProdutoEstoque>(new MelbeTroContext());
            RepositoryBase<ProdutoEstoque> Repositorio_ProdutoEstoque = new RepositoryBase<ProdutoEstoque>(new MelbeTroContext());
            RepositoryBase<OrdemCompraItem> Repositorio_OrdemCompraItem = new RepositoryBase<OrdemCompraItem>(new MelbeTroContext());

            foreach (OrdemCompraItem item in Repositorio_OrdemCompraItem.Consultar(c => c.orc_id == orc_id).ToList())
            {
                foreach (OrdemCompraItemProdutoEstoque ordemcompraitemproduto in Repositorio_OrdemCompraItemProdutoEstoque.Consultar(c => c.ocp_id == item.ocp_id).ToList())
                {
                    // pre_id is copied before the link is deleted, because the stock entry is
                    // looked up by it afterwards.
                    var pre_id = (int)ordemcompraitemproduto.pre_id;

                    // The link row refers to the stock entry, so it is deleted and committed
                    // before the entry it points at.
                    Repositorio_OrdemCompraItemProdutoEstoque.Deletar(ordemcompraitemproduto);
                    Repositorio_OrdemCompraItemProdutoEstoque.Commit();

                    ProdutoEstoque deleta_ProdutoEstoque = Repositorio_ProdutoEstoque.BuscarPorId(pre_id);

                    Repositorio_ProdutoEstoque.Deletar(deleta_ProdutoEstoque);
                    Repositorio_ProdutoEstoque.Commit();
                }
            }

            return ordem_compra;
        }

        /// <summary>
        /// Runs the same stock clean-up as CancelarOrdemCompraRecebida but sets status 0, the value
        /// Incluir stores for a new order sent without status, so stock from earlier receipts is
        /// removed and later receipts start from zero.
        /// </summary>
        public OrdemCompra ReabrirOrdemCompraRecebida(long orc_id)
        {
            RepositoryBase<OrdemCompra> Repositorio = new RepositoryBase<OrdemCompra>(new MelbeTroContext());
            OrdemCompra ordem_compra = Repositorio.BuscarPorId(orc_id);

            ordem_compra.SetOrc_StatusOrdemCompra(0);

            Repositorio.Editar(ordem_compra);
            Repositorio.Commit();

            RepositoryBase<OrdemCompraItemProdutoEstoque> Repositorio_OrdemCompraItemProdutoEstoque = new RepositoryBase<OrdemCompraItemProdutoEstoque>(new MelbeTroContext());
            RepositoryBase<ProdutoEstoque> Repositorio_ProdutoEstoque = new RepositoryBase<ProdutoEstoque>(new MelbeTroContext());
            RepositoryBase<OrdemCompraItem> Repositorio_OrdemCompraItem = new RepositoryBase<OrdemCompraItem>(new MelbeTroContext());

            foreach (OrdemCompraItem item in Repositorio_OrdemCompraItem.Consultar(c => c.orc_id == orc_id).ToList())
            {
                foreach (OrdemCompraItemProdutoEstoque ordemcompraitemproduto in Repositorio_OrdemCompraItemProdutoEstoque.Consultar(c => c.ocp_id == item.ocp_id).ToList())
                {
                    var pre_id = (int)ordemcompraitemproduto.pre_id;

                    Repositorio_OrdemCompraItemProdutoEstoque.Deletar(ordemcompraitemproduto);
                    Repositorio_OrdemCompraItemProdutoEstoque.Commit();

                    ProdutoEstoque deleta_ProdutoEstoque = Repositorio_ProdutoEstoque.BuscarPorId(pre_id);

                    Repositorio_ProdutoEstoque.Deletar(deleta_ProdutoEstoque);
                    Repositorio_ProdutoEstoque.Commit();
                }
            }

            return ordem_compra;
        }

        /// <summary>
        /// Returns orders containing a given product, with supplier name, inclusion date and
        /// valorTotal as the sum of quantity times unit price over that product's items in the
        /// order. Positions are {0} product, {1} start and {2} end.
        /// </summary>
        public List<OrdemCompraDTO> RetornaDadosOrdemCompraCRMProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            RepositoryBase<OrdemCompraDTO> repositorio = new RepositoryBase<OrdemCompraDTO>(new MelbeTroContext());

            List<object> listaParametros = new List<object>() { codigoProduto };

            if (dataInicial == null)
            {
                // A missing start becomes DateTime's default value passed through ToLocalTime, and
                // a missing end becomes DateTime.MaxValue, so either side left out stops limiting
                // the range.
                dataInicial = new DateTime().ToLocalTime();
            }
            listaParametros.Add(dataInicial);
            if (dataFinal == null)
            {
                dataFinal = DateTime.MaxValue;
            }
            listaParametros.Add(dataFinal);

            // DISTINCT collapses the repeated rows produced when an order has several items for
            // the product, since those rows share id, name, date and subquery total. Only the date
            // part of orc_datainclusao is compared with the bounds.
            string query = @" SELECT DISTINCT
                            OrdemCompraPai.orc_id as codigoOrdemCompra,
                            Pessoa.pes_nome AS nomeFornecedor,
                            OrdemCompraPai.orc_datainclusao AS dataOrdemCompra,

                            (
                                SELECT SUM(OrdemCompraItem.ocp_quantidade * OrdemCompraItem.ocp_valorun)
                                FROM OrdemCompra OrdemCompraFilha
                                JOIN OrdemCompraItem ON (OrdemCompraItem.orc_id = OrdemCompraFilha.orc_id)
                                WHERE EXISTS (
                                SELECT 1
                                FROM produto
                                WHERE OrdemCompraItem.pro_id = produto.pro_id) AND 
                                 OrdemCompraPai.orc_id = OrdemCompraFilha.orc_id AND OrdemCompraItem.pro_id = {0}
                            ) AS valorTotal

                            FROM OrdemCompra AS OrdemCompraPai
                            JOIN OrdemCompraItem ON (OrdemCompraPai.orc_id = OrdemCompraItem.orc_id)
                            JOIN Fornecedor ON (OrdemCompraPai.for_id = Fornecedor.for_id)
                            JOIN Pessoa ON (Fornecedor.pes_id = Pessoa.pes_id)
                            WHERE EXISTS (
                            SELECT 1
                            FROM produto
                            WHERE OrdemCompraItem.pro_id = produto.pro_id 
                            AND OrdemCompraItem.pro_id = {0}
                            and cast(OrdemCompraPai.orc_datainclusao as date)  between {1} and {2})";

            return repositorio.ComandoSql(query, listaParametros).ToList();
        }

        /// <summary>
        /// Pages through the OrdemCompra rows with ComandoSqlPaginacao, passing pagina,
        /// nroRegistros and the sort key +ORC_ID, and copies its rows and total into a new
        /// RetornoSincroDTO.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null,
            int pagina = 0, int nroRegistros = 0)
        {
            List<object> listaParametros = new List<object>();
            string query = "SELECT * FROM OrdemCompra";

            RepositoryBase<OrdemCompra> repositorio = new RepositoryBase<OrdemCompra>(new MelbeTroContext());
            RetornoSincroDTO dados = new RetornoSincroDTO();

            // CONFORME ALTERAÇÃO TB30921 NÃO VERIFICAR A DATA DE SINCRONIZAÇÃO E SEMPRE FAZER A EXPORTAÇÃO DE TODAS AS ORDENS DE COMPRA DISPONIVEIS
            var retorno = repositorio.ComandoSqlPaginacao(query, listaParametros, pagina, nroRegistros, "+ORC_ID");
            dados.dados = retorno.dados;
            dados.total = retorno.total;

            return dados;
        }

        /// <summary>
        /// Edits an order and its items inside one unit of work, using Salvar for each step and a
        /// single uow.Commit at the end, so a failure rolls all of it back. Unlike Editar, request
        /// items with ocp_id update the stored item, items without one are inserted, and stored
        /// items missing from the request are kept. An ocp_id that is not found is skipped.
        /// </summary>
        public OrdemCompra ManutencaoOrdemFinalizada(long codigoLocal, API.OrdemCompra ordemCompra)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try

                {
                    OrdemCompraRepository repositorio = new OrdemCompraRepository(uow.contexto);
                    long codigoOrdemCompra = ordemCompra.orc_id;

                    //BuscarOrdemCompra
                    OrdemCompra ordemcompraEditar = repositorio.BuscarPorId(codigoOrdemCompra);

                    ordemcompraEditar.SetFor_Id(ordemCompra.for_id);
                    ordemcompraEditar.SetOrc_Atendente(ordemCompra.orc_atendente);

                    // As in Editar, a missing deadline becomes the current local time.
                    DateTime? dataPrazoOrdemCompra = DateTime.Now.ToLocalTime();
                    if (ordemCompra.orc_prazomaximo != null)
                    {
                        dataPrazoOrdemCompra = ordemCompra.orc_prazomaximo.Value.ToLocalTime();
                    }

                    ordemcompraEditar.SetOrc_DataPrazoOrdemCompra(dataPrazoOrdemCompra.Value);
                    ordemcompraEditar.SetOrc_FormaPagamento(ordemCompra.orc_formapagamento);
                    ordemcompraEditar.SetOrc_NroPedido(ordemCompra.orc_nropedido);
                    ordemcompraEditar.SetOrc_ObservacaoOrdemCompra(ordemCompra.orc_observacao);
                    ordemcompraEditar.SetOrc_ValorFrete(ordemCompra.orc_valorfrete);
                    ordemcompraEditar.SetOrc_ValorTotal(ordemCompra.orc_valortotal);
                    ordemcompraEditar.SetTrn_Id(ordemCompra.trn_id);

                    repositorio.Editar(ordemcompraEditar);
                    repositorio.Salvar();

                    foreach (API.OrdemCompraItem item in ordemCompra.itens)
                    {
                        long? ocp_id = item.ocp_id;
                        // Each item gets a fresh repository, but all of them share the unit of
                        // work's context.
                        OrdemCompraItemRepository repositorioOrdemCompraItem = new OrdemCompraItemRepository(uow.contexto);
                        if (item.ocp_id.HasValue)
                        {
                            OrdemCompraItem itemOrdemCompra = repositorioOrdemCompraItem.BuscarPorId(ocp_id.Value);
                            if (itemOrdemCompra != null)
                            {
                                itemOrdemCompra.SetOcp_desconto(item.ocp_desconto);
                                itemOrdemCompra.SetOcp_frete(item.ocp_frete);
                                itemOrdemCompra.SetOcp_quantidade(item.ocp_quantidade);
                                // Convert.ToDecimal turns a null frete or desconto into 0, so the
                                // total is (valorun + frete - desconto) * quantity.
                                itemOrdemCompra.SetOcp_valortotal(((item.ocp_valorun + Convert.ToDecimal(item.ocp_frete)) - Convert.ToDecimal(item.ocp_desconto)) * item.ocp_quantidade);
                                itemOrdemCompra.SetOcp_valorun(item.ocp_valorun);
                                itemOrdemCompra.SetOrc_id(codigoOrdemCompra);
                                itemOrdemCompra.SetOrc_produtoGradeId(item.prg_id);
                                itemOrdemCompra.SetPro_id(item.pro_id);

                                repositorioOrdemCompraItem.Editar(itemOrdemCompra);
                                repositorioOrdemCompraItem.Salvar();
                            }
                        }
                        else
                        {
                            OrdemCompraItem itemOrdemCompra = new OrdemCompraItem(codigoOrdemCompra, item.pro_id, item.prg_id, item.ocp_quantidade, item.ocp_valorun, item.ocp_desconto, item.ocp_frete);
                            repositorioOrdemCompraItem.Inserir(itemOrdemCompra);
                            repositorioOrdemCompraItem.Salvar();
                        }
                    }

                    // After the items are saved, the first stock entry linked to each item is
                    // resized so that all its entries add up to the new quantity: ordered 10 with
                    // a first entry of 6 and a second of 3 sets the first to 10 - 3 = 7. Items
                    // without any link are left as they are.
                    RepositoryBase<OrdemCompraItemProdutoEstoque> Repositorio_OrdemCompraItemProdutoEstoque = new RepositoryBase<OrdemCompraItemProdutoEstoque>(uow.contexto);
                    RepositoryBase<ProdutoEstoque> Repositorio_ProdutoEstoque = new RepositoryBase<ProdutoEstoque>(uow.contexto);

                    RepositoryBase<OrdemCompraItem> Repositorio_OrdemCompraItem = new RepositoryBase<OrdemCompraItem>(uow.contexto);

                    foreach (OrdemCompraItem item in Repositorio_OrdemCompraItem.Consultar(c => c.orc_id == codigoOrdemCompra).ToList())
                    {
                        var Relacionamentos = Repositorio_OrdemCompraItemProdutoEstoque.Consultar(c => c.ocp_id == item.ocp_id).ToList();
                        var Relacionamento = Relacionamentos.FirstOrDefault();
                        // quantidadeOutrasEntradas sums pre_qtde over every linked entry after the
                        // first, skipping links without pre_id and entries not found; which link
                        // counts as first depends on the order the query returns.
                        decimal quantidadeOutrasEntradas = Relacionamentos.Skip(1)
                            .Where(r => r.pre_id.HasValue)
                            .Select(r => Repositorio_ProdutoEstoque.BuscarPorId(r.pre_id.Value))
                            .Where(p => p != null)
                            .Sum(p => Convert.ToDecimal(p.pre_qtde));

                        // Only the first link's entry is edited, and pre_id.Value requires that
                        // link to reference an entry.
                        if (Relacionamento != null)
                        {

                            ProdutoEstoque Edita_ProdutoEstoque = Repositorio_ProdutoEstoque.BuscarPorId(Relacionamento.pre_id.Value);
                            if (Edita_ProdutoEstoque != null)
                            {
                                Edita_ProdutoEstoque.SetPre_Qtde(item.ocp_quantidade - quantidadeOutrasEntradas);

                                Repositorio_ProdutoEstoque.Editar(Edita_ProdutoEstoque);
                                Repositorio_ProdutoEstoque.Salvar();
                            }
                        }
                    }

                    // Header, item and stock edits all become permanent together here.
                    uow.Commit();
                    return ordemcompraEditar;
                }
                catch (Exception ex)
                {
                    uow.Rollback();
                    throw ex;
                }

            }
        }

    }
}
