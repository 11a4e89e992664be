/*
 * Creates fiscal-note items with their stock movements and per-item tax rows along three paths:
 * outgoing notes from API data, incoming notes from API data, and incoming notes imported from a
 * parsed NF-e XML. Each path walks the items in order, spreads note-level amounts over them by
 * value, records a stock movement, inserts and saves a NotaFiscalItem, then writes child tax rows
 * keyed by that item's nfi_id. The API paths calculate ICMS, ISSQN, PIS/COFINS, IPI, FCP, DIFAL
 * and retentions from stored tax tables. The XML path copies the taxes read from the NF-e detail.
 * Every repository shares the instance's context, and each insert gets its own Salvar call.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services.Impostos;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service behind INotaFiscalItemAppService. Its only state is the context:
    /// repositories and helper services are created inside each method rather than held as fields.
    /// One instance can therefore handle several notes in a row, and all of that work is tracked by
    /// the same context.
    /// </summary>
    public class NotaFiscalItemAppService : INotaFiscalItemAppService
    {
        /// <summary>
        /// Shared by every repository and app service the methods create, so the item, its stock
        /// movement and its tax rows are all tracked by one context. The IBPT and LogradouroCidade
        /// services are the exceptions, since they are constructed without an argument.
        /// </summary>
        private MelbeTroContext _contexto;
        /// <summary>
        /// Passing the caller's context lets the note header and its items work in one context.
        /// With no argument a new context is opened, and nothing in this class disposes it.
        /// </summary>
        public NotaFiscalItemAppService(MelbeTroContext contexto = null)
        {
            _contexto = (contexto != null) ? contexto : new MelbeTroContext();
        }
        /// <summary>
        /// Builds the items of an outgoing note from the API payload and returns them in the order
        /// they were created. The per-item order is: resolve the tax ids and CEST, split the
        /// note-level amounts, record the stock exit, estimate taxes through IBPT, insert the item,
        /// and then add retention, ICMS or ISSQN, PIS/COFINS and IPI rows when the note is a fiscal
        /// document. An empty item list only runs the header lookups and returns an empty list.
        /// </summary>
        public List<NotaFiscalItem> Incluir(int codigoEmpresa, NotaFiscal notaFiscal, Domain.DTO.API.NotaFiscal dadosNf)
        {
            #region Instância de Appservice
            // Both services receive the shared context, so the stock exits they record for each
            // item are tracked together with the items themselves.
            LocalAppService _localAppService = new LocalAppService(_contexto);
            EstoqueAppService _estoqueAppService = new EstoqueAppService(_contexto);
            #endregion

            #region Instância de Repositorios
            NotaFiscalItemRepository _notaFiscalItemRepository = new NotaFiscalItemRepository(_contexto);
            ProdutoRepository _produtoRepository = new ProdutoRepository(_contexto);
            NcmRepository _ncmRepository = new NcmRepository(_contexto);
            CestRepository _cestRepository = new CestRepository(_contexto);
            CestNcmRepository _cestNcmRepository = new CestNcmRepository(_contexto);
            SerieFiscalRepository _serieFiscalRepository = new SerieFiscalRepository(_contexto);
            OperacaoFiscalRepository _operacaoFiscalRepository = new OperacaoFiscalRepository(_contexto);
            IcmsUfProdutoRepository _icmsUfProdutoRepository = new IcmsUfProdutoRepository(_contexto);
            EmpresaRepository _empresaRepository = new EmpresaRepository(_contexto);
            PessoaRepository _pessoaRepository = new PessoaRepository(_contexto);
            LocalRepository _localRepository = new LocalRepository(_contexto);
            ClienteRepository _clienteRepository = new ClienteRepository(_contexto);
            TabelaRetencaoRepository _tabelaRetencaoRepository = new TabelaRetencaoRepository(_contexto);
            #endregion

            // The company supplies emp_regimetributario, which chooses between normal-regime and
            // Simples Nacional handling in the ICMS and PIS/COFINS helpers. The local supplies the
            // ISSQN rate and city for service items. Both results are dereferenced later without a
            // null check.
            Empresa _empresa = _empresaRepository.BuscarPorId(codigoEmpresa);
            Local _local = _localRepository.BuscarPorId(notaFiscal.loc_id);
            Pessoa _pessoa = null;
            Cliente _cliente = null;

            List<NotaFiscalItem> _notaFiscalItem = new List<NotaFiscalItem>();

            // Origin state of the note, taken from the issuing local. It keys the product ICMS
            // lookup and the origin/destination ICMS and MVA tables. It also stands in as the
            // destination when the note has no destination state.
            string _ufOrigem = _localAppService.RetornaUfLocal(notaFiscal.loc_id);

            // Operation-level defaults: when the fiscal operation names an ICMS or PIS table, that
            // id is offered to every item. Null means each item falls back to its own or its
            // product's setting.
            long? _idIcms = null;
            long? _idPis = null;

            OperacaoFiscal _operacaoFiscal = null;
            // The operation is loaded only when the note references one, and its result is
            // dereferenced at once. Later steps read _operacaoFiscal fields for retention, IPI,
            // PIS/COFINS and ICMS decisions, so fiscal-document notes that reach those steps need
            // an operation.
            if (notaFiscal.ope_id.HasValue)
            {
                _operacaoFiscal = _operacaoFiscalRepository.BuscarPorId(notaFiscal.ope_id.Value);
                if (_operacaoFiscal.icm_id.HasValue)
                {
                    _idIcms = _operacaoFiscal.icm_id;
                }
                if (_operacaoFiscal.pis_id.HasValue)
                {
                    _idPis = _operacaoFiscal.pis_id;
                }
            }

            // Retention data is loaded only along a chain of conditions: the note has a person,
            // the operation exists and has ope_calcularetencao set, that person has a Cliente
            // record, and the client has cli_calcularetencao true. When an early link is missing,
            // _cliente stays null. When only the client flag is false, the same flag check before
            // IncluirRetencaoImposto skips it, so no retention is written for any item.
            if (notaFiscal.pes_id.HasValue)
            {
                _pessoa = _pessoaRepository.BuscarPorId(notaFiscal.pes_id.Value);

                if (_operacaoFiscal != null)
                {
                    if (_operacaoFiscal.ope_calcularetencao)
                    {
                        _cliente = _clienteRepository.Buscar(c => c.pes_id == _pessoa.pes_id);

                        if (_cliente != null)
                        {
                            if (_cliente.cli_calcularetencao == true)
                            {
                                // Loads the client's RetencaoClienteFornecedor collection and then
                                // attaches each row's TabelaRetencao by id. IncluirRetencaoImposto
                                // later reads tar_id and tar_tiporetencao from that attached
                                // table. It also reads tar_percentuaretencao from it when the row
                                // has no percentage of its own.
                                _clienteRepository.carregarDadosRelacionados(_cliente, "RetencaoClienteFornecedor");

                                foreach (var item in _cliente.RetencaoClienteFornecedor)
                                {
                                    item.TabelaRetencao = _tabelaRetencaoRepository.BuscarPorId(item.tar_id);
                                }
                            }
                        }
                    }
                }
            }

            // Series text passed with the stock exit. It stays empty when the note has no ser_id;
            // when it has one, the series record is dereferenced directly.
            string _serie = "";
            if (notaFiscal.ser_id.HasValue)
            {
                _serie = _serieFiscalRepository.BuscarPorId(notaFiscal.ser_id.Value).ser_serie;
            }

            // _item is the 1-based sequence written into each NotaFiscalItem. It is also the
            // marker for the last item, which absorbs rounding remainders. The four totals
            // accumulate the shares already handed out for freight, insurance, discount and extra
            // charges.
            int _item = 1;
            decimal _totalFreteAplicado = 0;
            decimal _totalSeguroAplicado = 0;
            decimal _totalDescontoAplicado = 0;
            decimal _totalAcrescimoAplicado = 0;
            // Denominator of every proportional split: the gross value (quantity times unit price)
            // of all items, before any item discount. Example: items of 2 x 50.00 and 1 x 200.00
            // give 300.00. If this total is zero while a header amount is positive, the decimal
            // division in CalculaValorProporcional throws DivideByZeroException.
            decimal _totalTotalProdutos = dadosNf.notaFiscalItem.Sum(i => (i.nfi_qtde * i.nfi_valorunitario));
            // Items are processed by nfi_numeroitem, and _item counts along that order, so the
            // stored sequence runs 1..n in that order whatever numbers the payload used. The last
            // item in this order receives the split remainders.
            foreach (Domain.DTO.API.NotaFiscalItem item in dadosNf.notaFiscalItem.OrderBy(i => i.nfi_numeroitem))
            {
                // The item's own ICMS id wins. The PIS id starts from the operation default; the
                // conditional simply copies _idPis.
                long? _icmsUfProduto = item.icm_id;
                long? _codigoPis = (_idPis == null) ? null : _idPis;
                // Gross item value, used as the weight of the splits, as the IBPT base and as the
                // IPI base.
                decimal _valorTotalProdutoAtual = item.nfi_valorunitario * item.nfi_qtde;

                Produto _produto = _produtoRepository.BuscarPorId(item.pro_id);

                // When the payload item has no ICMS id, the final id is read from the product's
                // IcmsUfProduto row for the origin state. That lookup result is used directly, so
                // the product needs a row for the origin state.
                if (_icmsUfProduto == null)
                {
                    if (_idIcms != null)
                    {
                        _icmsUfProduto = _idIcms;
                    }
                    _icmsUfProduto = _icmsUfProdutoRepository.Buscar(icp => icp.pro_id == _produto.pro_id && icp.iup_uf == _ufOrigem).icm_id;
                }

                // Without an operation PIS table, the product's pis_id is used.
                // IncluirNfItemPisCofins writes nothing for an item whose pis_id is null.
                if (_codigoPis == null)
                {
                    _codigoPis = _produto.pis_id;
                }

                #region Dados do produto

                // The NCM is matched on the code text sent with the item. The record then feeds
                // the CEST search, the ex-TIPI value, the IPI rate and the outgoing IPI CST, all
                // without a null check.
                Ncm _ncm = _ncmRepository.Buscar(n => n.ncm_codigo.CodigoNcm == item.nfi_ncm.CodigoNcm);

                CestNcm _cest = null;

                // A CEST rule linked to the product takes priority. Otherwise the NCM-based rule
                // table is searched with progressively shorter prefixes of the NCM code.
                if (_produto.cen_id != null)
                {
                    _cest = _cestNcmRepository.BuscarPorId(_produto.cen_id.Value);
                }
                else
                {
                    // Busca o CEST baseado do NCM
                    // Num cest válido o NCM sempre tem 8 dígitos, são 7 tentativas para encontrar nas regras dos ANEXOS
                    for (int i = _ncm.ncm_codigo.CodigoNcm.Length; i <= _ncm.ncm_codigo.CodigoNcm.Length; i--)
                    {
                        // The loop counts i down from the full code length, and its own condition
                        // stays true as i shrinks, so it ends only through this check or the match
                        // test below. Each pass tries a shorter prefix. For an eight-digit code it
                        // tries 8, 7, 6 and so on down to 0 characters, stopping at the first
                        // CestNcm whose code equals the prefix.
                        if (i < 0)
                            break;

                        // Primeiramente busca o ncm completo (8 digitos) caso não ache vai diminuindo até chegar no segmento (2 digitos)
                        string ncmBusca = _ncm.ncm_codigo.CodigoNcm.Substring(0, i);
                        // The stored rule code is compared exactly against the current prefix. A
                        // rule stored as a four-digit heading therefore matches any NCM starting
                        // with those digits, once every longer prefix has missed.
                        _cest = _cestNcmRepository.Buscar(c => c.cen_ncm.CodigoNcm == ncmBusca);

                        // Se encontrou o NCM na tabela de regras dos ANEXOS para de procurar
                        // Caso não encontra até chegar no primeiro segmento (2 digitos) termina o looping e passa um objeto Cest vazio
                        if (_cest != null)
                            break;
                    }

                    // When no rule matches at any length, a blank CestNcm is created so that
                    // _cest.cet_id can be passed to the item constructor without a null check.
                    if (_cest == null)
                    {
                        _cest = new CestNcm();
                    }
                }

                #endregion

                #region Ratear valores frete, seguro, outras despesas e desconto no items
                // Freight is split by each item's share of the gross total and rounded to cents.
                // Example with 10.00 freight over three items of equal value: each share is 3.33
                // and the running total reaches 9.99 after the third. The third item then receives
                // the 0.01 difference and ends with 3.34, so the item amounts add up exactly to
                // the header value.
                decimal _valorFrete = 0;
                if ((dadosNf.valorFrete ?? 0) > 0)
                {
                    _valorFrete = CalculaValorProporcional(_valorTotalProdutoAtual, dadosNf.valorFrete.Value, _totalTotalProdutos);
                    _totalFreteAplicado += _valorFrete;

                    // The running total already includes this item's own share when the remainder
                    // is computed, so the correction is exactly the header amount minus the sum of
                    // the rounded shares. It can be negative when the rounding overshoots.
                    if (_item == dadosNf.notaFiscalItem.Count())
                    {
                        decimal _freteFaltando = dadosNf.valorFrete.Value - _totalFreteAplicado;
                        _valorFrete += _freteFaltando;
                    }
                }

                // Insurance uses the same proportional split and last-item correction as freight,
                // with its own running total.
                decimal _valorSeguro = 0;
                if ((dadosNf.valorSeguro ?? 0) > 0)
                {

                    _valorSeguro = CalculaValorProporcional(_valorTotalProdutoAtual, dadosNf.valorSeguro.Value, _totalTotalProdutos);
                    _totalSeguroAplicado += _valorSeguro;
                    if (_item == dadosNf.notaFiscalItem.Count())
                    {
                        decimal _seguroFaltando = dadosNf.valorSeguro.Value - _totalSeguroAplicado;
                        _valorSeguro += _seguroFaltando;
                    }
                }
                
                // The note-level discount is split the same way. Further down, its share is added
                // to the item's own discount rather than replacing it.
                decimal _valorDesconto = 0;
                if ((dadosNf.valorDesconto ?? 0) > 0)
                {
                    _valorDesconto = CalculaValorProporcional(_valorTotalProdutoAtual, dadosNf.valorDesconto.Value, _totalTotalProdutos);
                    _totalDescontoAplicado += _valorDesconto;
                    if (_item == dadosNf.notaFiscalItem.Count())
                    {
                        decimal _descontoFaltando = dadosNf.valorDesconto.Value - _totalDescontoAplicado;
                        _valorDesconto += _descontoFaltando;
                    }
                }

                // Unlike the three amounts above, valorAcrescimo is compared directly. A lifted
                // comparison with null is false in C#, so a missing value also skips the split.
                // The share later joins the item's own other-charges amount.
                decimal _valorAcrescimo = 0;
                if (dadosNf.valorAcrescimo > 0)
                {
                    _valorAcrescimo = CalculaValorProporcional(_valorTotalProdutoAtual, dadosNf.valorAcrescimo.Value, _totalTotalProdutos);
                    _totalAcrescimoAplicado += _valorAcrescimo;
                    if (_item == dadosNf.notaFiscalItem.Count())
                    {
                        decimal _acrescimoFaltando = dadosNf.valorAcrescimo.Value - _totalAcrescimoAplicado;
                        _valorAcrescimo += _acrescimoFaltando;
                    }
                }

                // Item-level values are combined with the split shares, and a null item discount
                // or other-charges amount counts as zero. Example: an item discount of 5.00 plus a
                // 3.33 share gives 8.33 as the item's discount.
                decimal _valorDescontoTotal = (item.nfi_valordesconto ?? decimal.Zero) + _valorDesconto;
                decimal _valorOutrasDespesasTotal = (item.nfi_valoroutros ?? decimal.Zero) + _valorAcrescimo;

                #endregion

                #region Calcula Aproximado de Tributos
                // The DTO created here is replaced by the IBPT service result further down. The
                // service is built without the shared context.
                IbptValoresDTO _IBPT = new IbptValoresDTO();
                IBPTAppService _ibptAppService = new IBPTAppService();
                #endregion

                #region Saída de estoque do produto
                // The stock exit is recorded before the item is built because the item stores the
                // movement's pre_id. Local, product, quantity, note number, series and grade are
                // passed to identify the movement.
                ProdutoEstoque _movimentacaoEsto = _estoqueAppService.IncluirRegistroSaida(notaFiscal.loc_id, item.pro_id, item.nfi_qtde, null, null, notaFiscal.ntf_numero, _serie, item.prg_id);
                #endregion

                // Approximate tax figures come from the IBPT service, keyed by NCM code, ex-TIPI,
                // gross item value, destination state and product origin. The federal, state and
                // municipal values and the table key are then passed into the item.
                _IBPT = _ibptAppService.retornaValorAproximadoTributos(item.nfi_ncm.CodigoNcm, _ncm.ncm_extipi, _valorTotalProdutoAtual, notaFiscal.ntf_ufdest, Convert.ToInt32(_produto.orm_id));

                #region Incluir item
                // Items created on this path get no final CEST id.
                long? _cestFinal = null;
                // The item carries the resolved ICMS and PIS ids, the stock movement id, the CEST
                // id and the sequence number. It also carries the product's EAN, unit and FCI, the
                // NCM and ex-TIPI, the split freight and insurance, the combined discount and
                // other charges, and the IBPT figures.
                NotaFiscalItem _notaFiscalItemAdd = new NotaFiscalItem(notaFiscal.ntf_id, item.pro_id, item.prg_id, _icmsUfProduto, _codigoPis, _movimentacaoEsto.pre_id, _cest.cet_id, _item, _produto.pro_ean, _ncm.ncm_codigo, _ncm.ncm_extipi, item.nfi_cfop, _produto.ump_id, item.nfi_qtde, item.nfi_valorunitario, _valorFrete, _valorSeguro, _valorDescontoTotal, _valorOutrasDespesasTotal, true, item.nfi_numeropedidocompra, item.nfi_itempedidocompra, _produto.pro_fci, item.nfi_informacaoadicional, _IBPT.valorIbptFederal, _IBPT.valorIbptEstadual, _IBPT.valorIbptMunicipal, _IBPT.chaveIbpt, null, null, null, 0, 0, "", _cestFinal, null);

                // The item is saved before any child row is built, and every child row copies
                // _notaFiscalItemAdd.nfi_id. Each child helper then saves on its own.
                _notaFiscalItemRepository.Inserir(_notaFiscalItemAdd);
                _notaFiscalItemRepository.Salvar();

                #region Inclusões tabelas filhos
                if (notaFiscal.ntf_docfiscal) // Inclui dados fiscais somente para notas que não são de prestação de serviço
                {
                    // Retention needs both the client and the operation, and it rechecks both
                    // flags. The null checks come first, so the flag reads never run on a missing
                    // object.
                    if (_cliente != null && _operacaoFiscal != null)
                    {
                        if (_cliente.cli_calcularetencao == true && _operacaoFiscal.ope_calcularetencao == true)
                        {
                            IncluirRetencaoImposto(_notaFiscalItemAdd, _cliente);
                        }
                    }

                    // Goods go through ICMS and services through ISSQN. An item flagged as both is
                    // treated as goods, and one flagged as neither gets neither row. PIS/COFINS is
                    // attempted for every item regardless.
                    if (_produto.pro_produto)
                    {
                        IncluirNfItemIcms(notaFiscal, _pessoa, _notaFiscalItemAdd, _produto, _operacaoFiscal, _empresa.emp_regimetributario, _ufOrigem);
                    }
                    else if (_produto.pro_servico)
                    {
                        IncluirNfIssqn(_local, _notaFiscalItemAdd, _produto);
                    }                    

                    IncluirNfItemPisCofins(notaFiscal, _pessoa, _notaFiscalItemAdd, _operacaoFiscal, _empresa.emp_regimetributario);

                    // IPI is added when the operation asks for it and the NCM rate is positive; a
                    // null rate makes the lifted comparison false. CalculoIPI's first result goes
                    // into the base position of NfItemIpi and its second into the IPI-value
                    // position, the same positions the XML path fills with vBC and vIPI. The NCM's
                    // outgoing CST and a fixed enquadramento code complete the row.
                    if (_operacaoFiscal.ope_calculaipi && _ncm.ncm_percentual > 0)
                    {
                        decimal[] _calculoIpi = CalculoIPI.Calcular(_valorTotalProdutoAtual, _ncm.ncm_percentual.Value, _valorFrete, _valorOutrasDespesasTotal);
                        NfItemIpiRepository _nfItemIpiRepository = new NfItemIpiRepository(_contexto);
                        _nfItemIpiRepository.Inserir(new NfItemIpi(_notaFiscalItemAdd.nfi_id, "", new CNPJ(""), null, null, _ncm.cip_saida, _calculoIpi[0], _ncm.ncm_percentual, item.nfi_qtde, item.nfi_valorunitario, _calculoIpi[1], "999"));
                        _nfItemIpiRepository.Salvar();
                    }
                }
                
                #endregion

                // The returned list holds the created items in processing order.
                _notaFiscalItem.Add(_notaFiscalItemAdd);

                _item++;
                #endregion

            }
            return _notaFiscalItem;
        }

        /// <summary>
        /// Builds the items of an incoming note from the API payload, taken in payload order. It
        /// follows the outgoing path in outline, but it does not split header amounts, estimate
        /// IBPT, write retention or add IPI. Each item keeps its own freight, insurance, discount
        /// and other charges. Its stock movement is an entry valued with four cost figures, and an
        /// item tied to a purchase-order line is linked to the new entry.
        /// </summary>
        public List<NotaFiscalItem> IncluirItemEntrada(int codigoEmpresa, NotaFiscal notaFiscal, Domain.DTO.API.NotaFiscal dadosNf)
        {
            #region Instância de Appservice
            LocalAppService _localAppService = new LocalAppService(_contexto);
            EstoqueAppService _estoqueAppService = new EstoqueAppService(_contexto);
            // Used at the end of each item to link a purchase-order line to the stock entry and
            // the item just created.
            OrdemCompraItemProdutoEstoqueAppService _ordemCompraItemProdutoEstoqueAppService = new OrdemCompraItemProdutoEstoqueAppService(_contexto);
            #endregion

            #region Instância de Repositorios
            NotaFiscalItemRepository _notaFiscalItemRepository = new NotaFiscalItemRepository(_contexto);
            ProdutoRepository _produtoRepository = new ProdutoRepository(_contexto);
            NcmRepository _ncmRepository = new NcmRepository(_contexto);
            CestRepository _cestRepository = new CestRepository(_contexto);
            CestNcmRepository _cestNcmRepository = new CestNcmRepository(_contexto);
            OperacaoFiscalRepository _operacaoFiscalRepository = new OperacaoFiscalRepository(_contexto);
            IcmsUfProdutoRepository _icmsUfProdutoRepository = new IcmsUfProdutoRepository(_contexto);
            EmpresaRepository _empresaRepository = new EmpresaRepository(_contexto);
            PessoaRepository _pessoaRepository = new PessoaRepository(_contexto);
            LocalRepository _localRepository = new LocalRepository(_contexto);
            #endregion

            // The company's regime and the local feed the ICMS, ISSQN and PIS/COFINS helpers, as
            // on the outgoing path.
            Empresa _empresa = _empresaRepository.BuscarPorId(codigoEmpresa);
            Local _local = _localRepository.BuscarPorId(notaFiscal.loc_id);

            Pessoa _pessoa = null;
            // Declared outside the loop, but each item overwrites it, either from the product's
            // CEST or from the prefix search.
            CestNcm _cestNcm = null;
            string _ufOrigem = _localAppService.RetornaUfLocal(notaFiscal.loc_id);
            // Unlike the outgoing path, these ids live outside the loop and are also the values
            // written on each item. Once an item fills a null id from its product, that value
            // stays for all following items.
            long? _idIcms = null;
            long? _idPis = null;

            OperacaoFiscal _operacaoFiscal = null;
            if (notaFiscal.ope_id.HasValue)
            {
                _operacaoFiscal = _operacaoFiscalRepository.BuscarPorId(notaFiscal.ope_id.Value);
                if (_operacaoFiscal.icm_id.HasValue)
                {
                    _idIcms = _operacaoFiscal.icm_id;
                }
                if (_operacaoFiscal.pis_id.HasValue)
                {
                    _idPis = _operacaoFiscal.pis_id;
                }
            }

            // Only the person is loaded here, because this path writes no retention rows. The
            // person is used for the individual/company choice in PIS/COFINS and ICMS.
            if (notaFiscal.pes_id.HasValue)
            {
                _pessoa = _pessoaRepository.BuscarPorId(notaFiscal.pes_id.Value);
            }

            List<NotaFiscalItem> _notaFiscalItem = new List<NotaFiscalItem>();
            int _item = 1;
            // Items are numbered 1..n in the order the payload lists them.
            foreach (Domain.DTO.API.NotaFiscalItem item in dadosNf.notaFiscalItem)
            {
                Produto _produto = _produtoRepository.BuscarPorId(item.pro_id);

                #region Dados do produto

                // Runs only while no ICMS id is known, so at most until some product's row
                // provides one. The product must have an IcmsUfProduto row for the origin state.
                if (_idIcms == null)
                {
                    _idIcms = _icmsUfProdutoRepository.Buscar(icp => icp.pro_id == _produto.pro_id && icp.iup_uf == _ufOrigem).icm_id;
                }

                // Likewise, the first non-null product pis_id becomes the PIS table for the
                // remaining items when the operation gives none.
                if (_idPis == null)
                {
                    _idPis = _produto.pis_id;
                }

                // Same NCM lookup as the outgoing path. Its code, ex-TIPI value and CEST search
                // are used without a null check.
                Ncm _ncm = _ncmRepository.Buscar(n => n.ncm_codigo.CodigoNcm == item.nfi_ncm.CodigoNcm);

                if (_produto.cen_id != null)
                {
                    _cestNcm = _cestNcmRepository.BuscarPorId(_produto.cen_id.Value);
                }
                else
                {
                    // Busca o CEST baseado do NCM
                    // Num cest válido o NCM sempre tem 8 dígitos, são 7 tentativas para encontrar nas regras dos ANEXOS
                    for (int i = _ncm.ncm_codigo.CodigoNcm.Length; i <= _ncm.ncm_codigo.CodigoNcm.Length; i--)
                    {
                        // Same countdown over NCM prefixes as the outgoing path: full length
                        // first, one character shorter on each pass, ending at the first match or
                        // below zero.
                        if (i < 0)
                            break;

                        // Primeiramente busca o ncm completo (8 digitos) caso não ache vai diminuindo até chegar no segmento (2 digitos)
                        string ncmBusca = _ncm.ncm_codigo.CodigoNcm.Substring(0, i);
                        _cestNcm = _cestNcmRepository.Buscar(c => c.cen_ncm.CodigoNcm == ncmBusca);

                        // Se encontrou o NCM na tabela de regras dos ANEXOS para de procurar
                        // Caso não encontra até chegar no primeiro segmento (2 digitos) termina o looping e passa um objeto Cest vazio
                        if (_cestNcm != null)
                            break;
                    }

                    if (_cestNcm == null)
                    {
                        _cestNcm = new CestNcm();
                    }
                }

                #endregion

                //Calcula Custo Ultima Compra
                decimal _custoUltimaComrpa =
                    _estoqueAppService.calcularCustoUltimaCompra(
                        codigoEmpresa
                        , item.nfi_qtde
                        , item.nfi_valorunitario
                        , null
                        , null
                        , null
                        , null
                        , item.nfi_valordesconto
                        , item.nfi_valoroutros
                        , item.nfi_valorfrete
                        , item.nfi_valorseguro
                        , null
                        , null
                        , null
                        , null
                        , null
                        , null
                        );

                //Calcula Custo Médio
                decimal _custoMedio =
                    _estoqueAppService.CalcularCustoMedio(
                        codigoEmpresa
                        , item.nfi_qtde
                        , item.nfi_valorunitario
                        , item.pro_id
                        , null
                        , null
                        , null
                        , null
                        , notaFiscal.loc_id
                        , item.prg_id
                        , item.nfi_valordesconto
                        , item.nfi_valoroutros
                        , item.nfi_valorfrete
                        , item.nfi_valorseguro
                        , null
                        , null
                        , null
                        , null
                        , null
                        , null
                        );

                //Calcula Custo Médio sem ICMS
                decimal _custoSemICMS =
                    _estoqueAppService.calcularCustoSemICMS(
                        codigoEmpresa
                        , item.nfi_qtde
                        , item.nfi_valorunitario
                        , item.pro_id
                        , null
                        , null
                        , null
                        , null
                        , notaFiscal.loc_id
                        , item.prg_id
                        , item.nfi_valordesconto
                        , item.nfi_valoroutros
                        , item.nfi_valorfrete
                        , item.nfi_valorseguro
                        , null
                        , null
                        , null
                        , null
                        , null
                        , null
                        );
                //Calcula Custo Médio com ICMS
                decimal _custoComICMS =
                    _estoqueAppService.calcularCustoComICMS(
                        codigoEmpresa
                        , item.nfi_qtde
                        , item.nfi_valorunitario
                        , item.pro_id
                        , null
                        , null
                        , null
                        , null
                        , notaFiscal.loc_id
                        , item.prg_id
                        , item.nfi_valordesconto
                        , item.nfi_valoroutros
                        , item.nfi_valorfrete
                        , item.nfi_valorseguro
                        , null
                        , null
                        , null
                        , null
                        , null
                        , null
                        );

                //Atualizar com Localização de Entrada
                string _localizacao = "";
                // When the payload references a purchase order, the text passed with the stock
                // entry records that order number; otherwise an empty text is passed. The four
                // costs computed just above use only the item's quantity, unit price, discount,
                // other charges, freight and insurance. Every tax argument is left null.
                if (dadosNf.orc_id.HasValue)
                {
                    _localizacao = ("Registro Gerado Automaticamente, Ordem Compra Nº: " + dadosNf.orc_id).ToString();
                }

                // The entry is recorded with the four costs and the location text before the item
                // is built, because the item stores the entry's pre_id.
                ProdutoEstoque _produtoEstoque = _estoqueAppService.IncluirRegistroEntrada(notaFiscal.loc_id, item.pro_id, item.nfi_qtde, null, null, notaFiscal.ntf_numero, null, _custoUltimaComrpa, _custoMedio, _custoSemICMS, _custoComICMS, item.prg_id, null, _localizacao, true);

                long? _cestFinal = null;
                // The entry item stores the payload's own freight, insurance, discount and other
                // charges, along with the ICMS and PIS ids shared across items. It has no IBPT
                // figures, and its IBPT key position gets an empty text.
                NotaFiscalItem _notaFiscalItemAdd = new NotaFiscalItem(notaFiscal.ntf_id, item.pro_id, item.prg_id, _idIcms, _idPis, _produtoEstoque.pre_id, _cestNcm.cet_id, _item, _produto.pro_ean, _ncm.ncm_codigo, _ncm.ncm_extipi, item.nfi_cfop, _produto.ump_id, item.nfi_qtde, item.nfi_valorunitario, item.nfi_valorfrete, item.nfi_valorseguro, item.nfi_valordesconto, item.nfi_valoroutros, true, item.nfi_numeropedidocompra, item.nfi_itempedidocompra, _produto.pro_fci, item.nfi_informacaoadicional, null, null, null, "", null, null, null, 0, 0, "", _cestFinal, null);

                // Saved before the tax helpers, which copy the item's nfi_id into their rows.
                _notaFiscalItemRepository.Inserir(_notaFiscalItemAdd);
                _notaFiscalItemRepository.Salvar();

                #region Inclusões tabelas filhos
                // Same fiscal-document gate as the outgoing path. It covers ICMS or ISSQN and
                // PIS/COFINS, but not retention or IPI.
                if (notaFiscal.ntf_docfiscal) // Inclui dados fiscais somente para notas que não são de prestação de serviço
                {
                    if (_produto.pro_produto)
                    {
                        IncluirNfItemIcms(notaFiscal, _pessoa, _notaFiscalItemAdd, _produto, _operacaoFiscal, _empresa.emp_regimetributario, _ufOrigem);
                    }
                    else if (_produto.pro_servico)
                    {
                        IncluirNfIssqn(_local, _notaFiscalItemAdd, _produto);
                    }

                    IncluirNfItemPisCofins(notaFiscal, _pessoa, _notaFiscalItemAdd, _operacaoFiscal, _empresa.emp_regimetributario);
                }
                #endregion

                _notaFiscalItem.Add(_notaFiscalItemAdd);

                _item++;

                // The purchase-order link is created after the item is saved because it needs both
                // the stock entry's pre_id and the new nfi_id.
                if (item.ocp_id != null)
                {
                    _ordemCompraItemProdutoEstoqueAppService.Incluir(item.ocp_id.Value, _produtoEstoque.pre_id, _notaFiscalItemAdd.nfi_id);
                }

            }

            return _notaFiscalItem;
        }

        /// <summary>
        /// Writes one PIS row and one COFINS row for an item, or nothing when the item has no
        /// pis_id. The TributacaoPisCofins record named by pis_id supplies CSTs, rates and base
        /// reductions, chosen by direction. Outgoing notes use the saida fields, and incoming notes
        /// use the entrada fields for individual (PF) or company (PJ) senders. When the tax is not
        /// calculated, both rows are still written with the CST and zero amounts.
        /// </summary>
        private void IncluirNfItemPisCofins(NotaFiscal notaFiscal, Pessoa pessoa, NotaFiscalItem itemNF, OperacaoFiscal operacaoFiscal, int regimeTributario)
        {
            #region Inicializar Repositórios
            TributacaoPisCofinsRepository _tributacaoPisCofins = new TributacaoPisCofinsRepository(_contexto);
            NfItemPisRepository _nfItemPisRepository = new NfItemPisRepository(_contexto);
            NfItemCofinsRepository _nfItemCofinsRepository = new NfItemCofinsRepository(_contexto);
            PessoaRepository _pessoaRepository = new PessoaRepository(_contexto);
            #endregion

            if (itemNF.pis_id != null)
            {
                // The tax record is dereferenced without a null check. nfi_valorunitario is read
                // with .Value and must be set.
                TributacaoPisCofins _tributacaoPis = _tributacaoPisCofins.BuscarPorId(itemNF.pis_id.Value);
                // Gross item value before discount; for example, 3 x 10.00 gives 30.00. Freight,
                // other charges and discount are applied inside CalculoPISCOFINS. The separate
                // COFINS base argument stays zero throughout.
                decimal _base = itemNF.nfi_qtde * itemNF.nfi_valorunitario.Value;
                decimal _baseCofins = 0;

                // Outgoing notes compute PIS/COFINS only for a normal-regime company whose
                // operation has ope_calculapiscofins. The operation is read only once the regime
                // test passes. A Simples company or a non-calculating operation gets zero-valued
                // rows with the outgoing CSTs.
                if (notaFiscal.ntf_tipooperacao == (int)Domain.Enuns.TipoOperacaoNotaFiscal.Saida)
                {
                    if (regimeTributario == (int)RegimeTributarioFiscal.RegimeNormal && operacaoFiscal.ope_calculapiscofins)
                    {
                        // PIS and COFINS run through the same calculator, each with its own base
                        // reduction and rate. The first result goes into the value position and
                        // the second into the base position of NfItemPis and NfItemCofins,
                        // matching where the XML path stores vPIS and vBC.
                        decimal[] _calculoPis = CalculoPISCOFINS.Calcular(_base, _baseCofins, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, itemNF.nfi_valordesconto, _tributacaoPis.pis_saidapercredbcpis, _tributacaoPis.pis_saidapercpis);
                        decimal[] _calculoCofins = CalculoPISCOFINS.Calcular(_base, _baseCofins, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, itemNF.nfi_valordesconto, _tributacaoPis.pis_saidapercredbccofins, _tributacaoPis.pis_saidaperccofins);

                        NfItemPis _nfItemPis = new NfItemPis(itemNF.nfi_id, _tributacaoPis.cpc_saidacstpis, _calculoPis[1], _tributacaoPis.pis_saidapercpis, _calculoPis[0], 0, 0);

                        _nfItemPisRepository.Inserir(_nfItemPis);
                        _nfItemPisRepository.Salvar();
                        NfItemCofins _nfCofins = new NfItemCofins(itemNF.nfi_id, _tributacaoPis.cpc_saidacstcofins, _calculoCofins[1], _tributacaoPis.pis_saidaperccofins, _calculoCofins[0], 0, 0);

                        _nfItemCofinsRepository.Inserir(_nfCofins);
                        _nfItemCofinsRepository.Salvar();
                    }
                    else
                    {
                        NfItemPis _nfItemPis = new NfItemPis(itemNF.nfi_id, _tributacaoPis.cpc_saidacstpis, 0, 0, 0, 0, 0);

                        _nfItemPisRepository.Inserir(_nfItemPis);
                        _nfItemPisRepository.Salvar();
                        NfItemCofins _nfCofins = new NfItemCofins(itemNF.nfi_id, _tributacaoPis.cpc_saidacstcofins, 0, 0, 0, 0, 0);

                        _nfItemCofinsRepository.Inserir(_nfCofins);
                        _nfItemCofinsRepository.Salvar();
                    }

                }
                else
                {
                    // Incoming notes pick the sender's rates by person type. The calculated rows
                    // also carry the item quantity, which the zero-valued rows leave at zero.
                    if (pessoa != null)
                    {
                        if (pessoa.pes_fisicajuridica == (int)FisicaJuridica.Fisica)
                        {
                            decimal[] _calculoPis = CalculoPISCOFINS.Calcular(_base, _baseCofins, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, itemNF.nfi_valordesconto, _tributacaoPis.pis_entradapercredbcpispf, _tributacaoPis.pis_entradapercpispf);

                            NfItemPis _nfItemPis = new NfItemPis(itemNF.nfi_id, _tributacaoPis.cpc_entradacstpispf, _calculoPis[1], _tributacaoPis.pis_entradapercpispf, _calculoPis[0], itemNF.nfi_qtde, 0);

                            _nfItemPisRepository.Inserir(_nfItemPis);
                            _nfItemPisRepository.Salvar();
                            decimal[] _calculoCofins = CalculoPISCOFINS.Calcular(_base, _baseCofins, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, itemNF.nfi_valordesconto, _tributacaoPis.pis_entradapercredbccofinspf, _tributacaoPis.pis_entradaperccofinspf);

                            NfItemCofins _nfItemCofins = new NfItemCofins(itemNF.nfi_id, _tributacaoPis.cpc_entradacstcofinspf, _calculoCofins[1], _tributacaoPis.pis_entradaperccofinspf, _calculoCofins[0], itemNF.nfi_qtde, 0);

                            _nfItemCofinsRepository.Inserir(_nfItemCofins);
                            _nfItemCofinsRepository.Salvar();
                        }
                        else if (pessoa.pes_fisicajuridica == (int)FisicaJuridica.Juridica)
                        {
                            decimal[] _calculoPis = CalculoPISCOFINS.Calcular(_base, _baseCofins, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, itemNF.nfi_valordesconto, _tributacaoPis.pis_entradapercredbcpispj, _tributacaoPis.pis_entradapercpispj);

                            NfItemPis _nfItemPis = new NfItemPis(itemNF.nfi_id, _tributacaoPis.cpc_entradacstpispj, _calculoPis[1], _tributacaoPis.pis_entradapercpispj, _calculoPis[0], itemNF.nfi_qtde, 0);

                            _nfItemPisRepository.Inserir(_nfItemPis);
                            _nfItemPisRepository.Salvar();

                            decimal[] _calculoCofins = CalculoPISCOFINS.Calcular(_base, _baseCofins, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, itemNF.nfi_valordesconto, _tributacaoPis.pis_entradapercredbccofinspj, _tributacaoPis.pis_entradaperccofinspj);

                            NfItemCofins _nfItemCofins = new NfItemCofins(itemNF.nfi_id, _tributacaoPis.cpc_entradacstcofinspj, _calculoCofins[1], _tributacaoPis.pis_entradaperccofinspj, _calculoCofins[0], itemNF.nfi_qtde, 0);

                            _nfItemCofinsRepository.Inserir(_nfItemCofins);
                            _nfItemCofinsRepository.Salvar();
                        }
                        else
                        {
                            // A person that is neither PF nor PJ gets zero-valued rows using the
                            // PJ entry CSTs, the same as a note with no person below.
                            NfItemPis _nfItemPis = new NfItemPis(itemNF.nfi_id, _tributacaoPis.cpc_entradacstpispj, 0, 0, 0, 0, 0);

                            _nfItemPisRepository.Inserir(_nfItemPis);
                            _nfItemPisRepository.Salvar();

                            NfItemCofins _nfItemCofins = new NfItemCofins(itemNF.nfi_id, _tributacaoPis.cpc_entradacstcofinspj, 0, 0, 0, 0, 0);

                            _nfItemCofinsRepository.Inserir(_nfItemCofins);
                            _nfItemCofinsRepository.Salvar();
                        }
                    }
                    else
                    {
                        NfItemPis _nfItemPis = new NfItemPis(itemNF.nfi_id, _tributacaoPis.cpc_entradacstpispj, 0, 0, 0, 0, 0);

                        _nfItemPisRepository.Inserir(_nfItemPis);
                        _nfItemPisRepository.Salvar();

                        NfItemCofins _nfItemCofins = new NfItemCofins(itemNF.nfi_id, _tributacaoPis.cpc_entradacstcofinspj, 0, 0, 0, 0, 0);

                        _nfItemCofinsRepository.Inserir(_nfItemCofins);
                        _nfItemCofinsRepository.Salvar();
                    }

                }
            }
        }

        /// <summary>
        /// Writes the ICMS row of a goods item: an NfItemIcms for normal-regime companies or an
        /// NfItemIcmsSimples for Simples Nacional. It then adds FCP for interstate notes and DIFAL
        /// when the SEFAZ technical note is in force. Everything starts from the IcmsOrigemDestino
        /// row for the item's ICMS table and the origin/destination pair. In the normal regime the
        /// CST from that row may be rewritten as checks run in a fixed order: own ICMS, then ST via
        /// MVA, then deferral for 51, then retained ST for 60. Each step sees the CST the earlier
        /// steps produced.
        /// </summary>
        private void IncluirNfItemIcms(NotaFiscal notaFiscal, Pessoa pessoa, NotaFiscalItem itemNF, Produto produto, OperacaoFiscal operacaoFiscal, int regimeTributario, string ufOrigem)
        {
            #region Inicializar Repositórios
            IcmsOrigemDestinoRepository _tributacaoIcms = new IcmsOrigemDestinoRepository(_contexto);
            MvaOrigemDestinoRepository _mvaOrigemDestinoRepository = new MvaOrigemDestinoRepository(_contexto);
            NfItemIcmsRepository _nfItemIcmsRepository = new NfItemIcmsRepository(_contexto);
            #endregion

            // The destination defaults to the origin, so a note without a destination state is
            // treated as internal. The note's destination state replaces it when present, and this
            // destination is also the state used for FCP and DIFAL.
            string _ufDestino = ufOrigem;

            // Every amount starts at zero, so a step that does not apply still leaves a valid zero
            // in the stored row. The starting base is quantity times unit price, for example 2 x
            // 150.00 = 300.00. Freight, other charges, discount and base reductions are applied
            // inside the calculators.
            decimal _percReducaoBcICMS = 0;
            decimal _percReducaoST = 0;
            decimal _qtdeVezesTotalItensICMS = itemNF.nfi_qtde;
            decimal _baseCalculoICMS = _qtdeVezesTotalItensICMS * itemNF.nfi_valorunitario.Value;
            decimal _baseCalculoIcmsApurada = 0;
            decimal _valorIcmsApurado = 0;
            decimal _baseCalculoICMSST = 0;
            decimal _percAliqIcms = 0;
            decimal _percAliqIcmsST = 0;
            decimal _percAliqIcmsSTRetido = 0;
            decimal _percMva = 0;
            decimal _valorIcmsOperacao = 0;
            decimal _valorBaseDiferimento = 0;
            decimal _percDiferimento = 0;
            decimal _valorIcms = 0;
            decimal _valorIcmsST = decimal.Zero;
            decimal _valorIcmsSTRetido = 0;
            decimal _baseCalculoIcmsSTRetido = 0;
            decimal? _valorIcmsSubstitutoRetido = 0;

            if (!string.IsNullOrEmpty(notaFiscal.ntf_ufdest))
            {
                _ufDestino = notaFiscal.ntf_ufdest;
            }

            IcmsOrigemDestino _itemIcmUF = _tributacaoIcms.Buscar(ic => ic.icm_id == itemNF.icm_id && ic.iod_ufdestino == _ufDestino && ic.iod_uforigem == ufOrigem);

            // Without a tax row for this origin/destination pair no ICMS can be stored, so the
            // method stops with an exception naming the ICMS table's description.
            if(_itemIcmUF == null)
            {
                TributacaoIcms _icms = new TributacaoIcmsRepository(_contexto).BuscarPorId((int)itemNF.icm_id);
                throw new Exception("Registro de ICMS " + _icms.icm_descricao + " não possui cadastro para a origem e destino informados!");
            }

            // Product origin as an integer. Origins 1, 2, 3 and 8 select the fixed interstate rate
            // of 4 in the branches below.
            int _origemMercadoria = Convert.ToInt32(produto.orm_id);
            string _cstIcms = _itemIcmUF.cst_id;
            if (regimeTributario == (int)RegimeTributarioFiscal.RegimeNormal)
            {
                #region Aplicar CEST
                // Own ICMS is calculated for these CSTs only when the row's rate is positive and
                // the operation has ope_calculaicms; otherwise the CST becomes 90. Inside, the
                // branches choose between two rate sources. The fixed 4 with no base reduction is
                // used when the destination state differs from the origin and the product origin
                // is 1, 2, 3 or 8. The row's rate and reduction are used in every other case.
                if (_cstIcms == "00" || _cstIcms == "10" || _cstIcms == "20" || _cstIcms == "70" || _cstIcms == "51" || _cstIcms == "90")
                {
                    if (_itemIcmUF.iod_percicms > decimal.Zero && operacaoFiscal.ope_calculaicms == true)
                    {
                        // For internal or export notes, the fixed rate applies only to recipients
                        // without a state registration, and a registered recipient always gets the
                        // row's rate. Other destination identifiers go straight to the state
                        // comparison.
                        if (notaFiscal.ntf_identificadordestino == (int)Domain.Enuns.IdentificadorDestino.OperacaoInterna || notaFiscal.ntf_ufdest == "EX")
                        {
                            if (string.IsNullOrEmpty(Convert.ToString(notaFiscal.ntf_iedest)) == true)
                            {
                                if (notaFiscal.ntf_ufdest != ufOrigem)
                                {
                                    if (_origemMercadoria == 1 || _origemMercadoria == 2 || _origemMercadoria == 3 || _origemMercadoria == 8)
                                    {
                                        decimal[] _calculoIcms = CalculoICMS.Calcular(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, 0, new decimal(4));
                                        _baseCalculoIcmsApurada = _calculoIcms[0];
                                        _valorIcmsApurado = _calculoIcms[1];
                                        _percAliqIcms = new decimal(4);
                                    }
                                    else
                                    {
                                        decimal[] _calculoIcms = CalculoICMS.Calcular(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, _itemIcmUF.iod_percicmsreducaobc, _itemIcmUF.iod_percicms);
                                        _baseCalculoIcmsApurada = _calculoIcms[0];
                                        _valorIcmsApurado = _calculoIcms[1];
                                        _percAliqIcms = _itemIcmUF.iod_percicms;
                                        _percReducaoBcICMS = _itemIcmUF.iod_percicmsreducaobc;
                                    }
                                }
                                else
                                {
                                    decimal[] _calculoIcms = CalculoICMS.Calcular(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, _itemIcmUF.iod_percicmsreducaobc, _itemIcmUF.iod_percicms);
                                    _baseCalculoIcmsApurada = _calculoIcms[0];
                                    _valorIcmsApurado = _calculoIcms[1];
                                    _percAliqIcms = _itemIcmUF.iod_percicms;
                                    _percReducaoBcICMS = _itemIcmUF.iod_percicmsreducaobc;
                                }
                            }
                            else
                            {
                                decimal[] _calculoIcms = CalculoICMS.Calcular(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, _itemIcmUF.iod_percicmsreducaobc, _itemIcmUF.iod_percicms);
                                _baseCalculoIcmsApurada = _calculoIcms[0];
                                _valorIcmsApurado = _calculoIcms[1];
                                _percAliqIcms = _itemIcmUF.iod_percicms;
                                _percReducaoBcICMS = _itemIcmUF.iod_percicmsreducaobc;
                            }
                        }
                        else
                        {
                            if (notaFiscal.ntf_ufdest != ufOrigem)
                            {
                                if (_origemMercadoria == 1 || _origemMercadoria == 2 || _origemMercadoria == 3 || _origemMercadoria == 8)
                                {
                                    decimal[] _calculoIcms = CalculoICMS.Calcular(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, 0, new decimal(4));
                                    _baseCalculoIcmsApurada = _calculoIcms[0];
                                    _valorIcmsApurado = _calculoIcms[1];
                                    _percAliqIcms = new decimal(4);
                                }
                                else
                                {
                                    decimal[] _calculoIcms = CalculoICMS.Calcular(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, _itemIcmUF.iod_percicmsreducaobc, _itemIcmUF.iod_percicms);
                                    _baseCalculoIcmsApurada = _calculoIcms[0];
                                    _valorIcmsApurado = _calculoIcms[1];
                                    _percAliqIcms = _itemIcmUF.iod_percicms;
                                    _percReducaoBcICMS = _itemIcmUF.iod_percicmsreducaobc;
                                }
                            }
                            else
                            {
                                decimal[] _calculoIcms = CalculoICMS.Calcular(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, _itemIcmUF.iod_percicmsreducaobc, _itemIcmUF.iod_percicms);
                                _baseCalculoIcmsApurada = _calculoIcms[0];
                                _valorIcmsApurado = _calculoIcms[1];
                                _percAliqIcms = _itemIcmUF.iod_percicms;
                                _percReducaoBcICMS = _itemIcmUF.iod_percicmsreducaobc;
                            }

                        }                     

                    }
                    else
                    {
                        // Because 90 is in the ST list below, an item switched to 90 here still
                        // goes through the MVA step. Its stored own-ICMS base and value stay zero.
                        _cstIcms = "90";
                    }
                }
                #endregion

                #region Aplicar MVA ou Ipi
                // ST is dropped for individual buyers, operation types 9 and 10, public bodies and
                // export destinations. In that case 10 becomes 00, 30 becomes 60 and 70 becomes
                // 20, while 90 stays 90 without ST. Otherwise the MVA row for the product's NCM
                // and the state pair feeds CalculoICMSST. With no MVA row the CST is kept and the
                // ST amounts stay zero. A 30 turned into 60 here then goes through the retained-ST
                // step below.
                if (_cstIcms == "10" || _cstIcms == "30" || _cstIcms == "70" || _cstIcms == "90")
                {
                    if ((pessoa != null && pessoa.pes_fisicajuridica == (int)FisicaJuridica.Fisica) || (operacaoFiscal.tip_id == 9 || operacaoFiscal.tip_id == 10 || pessoa.pes_orgaopublico || notaFiscal.ntf_ufdest == "EX"))
                    {
                        if (_cstIcms == "10")
                        {
                            _cstIcms = "00";
                        }
                        else if (_cstIcms == "30")
                        {
                            _cstIcms = "60";
                        }
                        else if (_cstIcms == "70")
                        {
                            _cstIcms = "20";
                        }
                    }
                    else
                    {

                        MvaOrigemDestino _mvaItem = _mvaOrigemDestinoRepository.Buscar(m => m.ncm_id == produto.ncm_id && m.mva_uforigem == ufOrigem && m.mva_ufdestino == _ufDestino);

                        if (_mvaItem != null) // busca o MVA cadastrado para o produto e retira o percentual de icms já apurado
                        {
                            // The ST calculator receives the ICMS row's base reduction and the own
                            // rate already chosen, plus the MVA row's reduced rate, margin,
                            // adjusted flag and ST rate. Its first result is stored as the ST base
                            // and its second as the ST value. The MVA percentage, the ST rate and
                            // the ST base reduction (zero when the MVA row has none) go into the
                            // row as well.
                            decimal[] _calculoICMSST = CalculoICMSST.CalcularST(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, _itemIcmUF.iod_percicmsreducaobc, _percAliqIcms, _mvaItem.mva_percaliquotaicmsreducao, _mvaItem.mva_percmva, _mvaItem.mva_ajustado, _mvaItem.mva_percaliquotaicms, ufOrigem, _ufDestino, regimeTributario);
                            _percMva = _mvaItem.mva_percmva;
                            _percAliqIcmsST = _mvaItem.mva_percaliquotaicms;
                            _baseCalculoICMSST = _calculoICMSST[0];
                            _valorIcmsST = _calculoICMSST[1];
                            _percReducaoST = (_mvaItem.mva_percaliquotaicmsreducao != null) ? _mvaItem.mva_percaliquotaicmsreducao.Value : 0;
                        }
                    }
                }

                // Deferral for CST 51 depends on the person. A company without a state
                // registration, or under operation type 9 or 10, or a public body, is switched to
                // 00 and keeps the ICMS computed above. Any other company gets deferral amounts
                // computed from that ICMS. Individuals are switched to 00, and rural producers
                // among them also receive the deferral amounts. A note with no person keeps 51
                // with no deferral.
                if (_cstIcms == "51")
                {
                    if (pessoa != null)
                    {
                        if (pessoa.pes_fisicajuridica == (int)FisicaJuridica.Juridica)
                        {
                            if ((string.IsNullOrEmpty(Convert.ToString(notaFiscal.ntf_iedest)) == true) || (operacaoFiscal.tip_id == 9 || operacaoFiscal.tip_id == 10 || pessoa.pes_orgaopublico))
                            {
                                _cstIcms = "00";
                            }
                            else
                            {
                                // CalculoDiferimento's first result is stored as the operation
                                // ICMS. The ICMS already calculated becomes the deferral base,
                                // stored with the row's deferral percentage.
                                _valorIcmsOperacao = CalculoDiferimento.Calcular(_valorIcmsApurado, _itemIcmUF.iod_percdiferimentoicms)[0];

                                _valorBaseDiferimento = _valorIcmsApurado;
                                _percDiferimento = _itemIcmUF.iod_percdiferimentoicms;

                            }
                        }
                        else
                        {
                            MelbeTro.Domain.Entities.PessoaFisica _pessoaFisica = new PessoaFisicaRepository(_contexto).Buscar(pf => pf.pes_id == pessoa.pes_id);
                            _cstIcms = "00";
                            if (_pessoaFisica != null && _pessoaFisica.pef_produtorrural == true)
                            {
                                _valorIcmsOperacao = CalculoDiferimento.Calcular(_valorIcmsApurado, _itemIcmUF.iod_percdiferimentoicms)[0];

                                _valorBaseDiferimento = _valorIcmsApurado;
                                _percDiferimento = _itemIcmUF.iod_percdiferimentoicms;
                            }
                        }
                    }
                }

                // For CST 60 the retained ST comes from the last purchase. The p_icmsstretido
                // database function is called with the product's company, the note's local, the
                // product and the emission date. Its first row, if any, is prorated per unit to
                // this item's quantity. Example: a purchase of 10 units carrying 30.00 of ICMS
                // gives 3.00 per unit, so selling 4 units records 12.00.
                if (_cstIcms == "60")
                {
                    string dataEmissao = DataHelpers.RetornaDataHoraPesquisaSql(notaFiscal.ntf_dataemissao);

                    // The arguments are joined into the SQL text. The date is formatted by
                    // DataHelpers and wrapped in quotes, and LIMIT 1 keeps a single row.
                    string _comandoSqlNumeradorControle = "select * from p_icmsstretido  (" +
                    produto.emp_id.ToString() + ", " + notaFiscal.loc_id.ToString() + ", " + itemNF.pro_id.Value.ToString() + ", '" + dataEmissao.ToString() + "') LIMIT 1";

                    RepositoryBase<InformacoesUltimaCompraDTO> _repositoryBaseNumeradorControle = new RepositoryBase<InformacoesUltimaCompraDTO>(_contexto);
                    InformacoesUltimaCompraDTO _itemRegimeTributario = new InformacoesUltimaCompraDTO();
                    // DefaultIfEmpty(null).FirstOrDefault() yields null when the function returns
                    // no rows. The proration is then skipped entirely, and the retained amounts
                    // stay at zero.
                    _itemRegimeTributario = _repositoryBaseNumeradorControle.ComandoSql(_comandoSqlNumeradorControle).DefaultIfEmpty(null).FirstOrDefault();

                    if (_itemRegimeTributario != null)
                    {
                        // The substitute ICMS amount prefers vlricms and falls back to
                        // vlricmssubstituto, dividing by the last purchase quantity. These are
                        // nullable decimals, so a null quantity makes the result null instead of
                        // throwing; a zero quantity throws DivideByZeroException.
                        if (_itemRegimeTributario.vlricms > decimal.Zero)
                        {
                            _valorIcmsSubstitutoRetido = _itemRegimeTributario.vlricms / _itemRegimeTributario.qtdeultimacompra;
                            _valorIcmsSubstitutoRetido = _valorIcmsSubstitutoRetido * itemNF.nfi_qtde;
                        }
                        else if (_itemRegimeTributario.vlricmssubstituto > decimal.Zero)
                        {
                            _valorIcmsSubstitutoRetido = _itemRegimeTributario.vlricmssubstituto / _itemRegimeTributario.qtdeultimacompra;
                            _valorIcmsSubstitutoRetido = _valorIcmsSubstitutoRetido * itemNF.nfi_qtde;
                        }

                        #region Calcular Base ICMS ST Retido

                        // The retained-ST base, rate and value prefer the vlrbcstretido group and
                        // fall back to the vlrbcicmsst group, both scaled per unit to this
                        // quantity. Here .Value is read, so the chosen group's rate and value and
                        // the purchase quantity must be present.
                        if (_itemRegimeTributario.vlrbcstretido > 0)
                        {
                            _baseCalculoIcmsSTRetido = _itemRegimeTributario.vlrbcstretido.Value / _itemRegimeTributario.qtdeultimacompra.Value * itemNF.nfi_qtde;
                            _percAliqIcmsSTRetido = _itemRegimeTributario.percstretido.Value;
                            _valorIcmsSTRetido = _itemRegimeTributario.vlrstretido.Value / _itemRegimeTributario.qtdeultimacompra.Value * itemNF.nfi_qtde;
                        }
                        else if (_itemRegimeTributario.vlrbcicmsst > 0)
                        {
                            _baseCalculoIcmsSTRetido = _itemRegimeTributario.vlrbcicmsst.Value / _itemRegimeTributario.qtdeultimacompra.Value * itemNF.nfi_qtde;
                            _percAliqIcmsSTRetido = _itemRegimeTributario.percicmsst.Value;
                            _valorIcmsSTRetido = _itemRegimeTributario.vlricmsst.Value / _itemRegimeTributario.qtdeultimacompra.Value * itemNF.nfi_qtde;
                        }

                        #endregion
                    }
                }

                #region Incluir NfItemIcms
                // The normal-regime row uses ValorOperacao as the own-base modality and
                // MargemValorAgregado for ST. Desoneration is zero with the enum's default reason.
                // The ICMS row's base reduction is stored even when no own ICMS was calculated.
                NfItemIcms _nfItemIcms =
                    new NfItemIcms(
                        itemNF.nfi_id,
                        (OrigemMercadoria)_origemMercadoria,
                        _cstIcms,
                        Domain.Enuns.ModalidadeBaseCalculo.ValorOperacao,
                        _baseCalculoIcmsApurada,
                        _percAliqIcms,
                        _valorIcmsApurado,
                        Domain.Enuns.ModalidadeBaseCalculoST.MargemValorAgregado,
                        _percMva,
                        _percReducaoST,
                        _baseCalculoICMSST,
                        _percAliqIcmsST,
                        _valorIcmsST,
                        _itemIcmUF.iod_percicmsreducaobc,
                        0,
                        default(Domain.Enuns.MotivoDesoneracao),
                        _valorBaseDiferimento,
                        _percDiferimento,
                        _valorIcmsOperacao,
                        _baseCalculoIcmsSTRetido,
                        _valorIcmsSTRetido,
                        _percAliqIcmsSTRetido,
                        _valorIcmsSubstitutoRetido);

                _nfItemIcmsRepository.Inserir(_nfItemIcms);
                _nfItemIcmsRepository.Salvar();


                #endregion
            }
            else  // Regime Tributário Simples Nacional
            {
                // Simples Nacional works on the CSOSN instead of the CST. The stored CSOSN may be
                // rewritten, but the later checks still test the row's original cso_id. The credit
                // and ST steps therefore follow the configured code even when the stored one
                // changed.
                string _cstIcmsSimples = _itemIcmUF.cso_id;
                decimal _aliqSN = 0;
                decimal _valorCreditoSN = 0;

                // CSOSN 101 is stored as 102 for NFC-e (model 65), individual buyers, operations
                // without ST calculation, and operation types 9 and 10.
                if (notaFiscal.ntf_modelo == "65" || pessoa.pes_fisicajuridica == (int)FisicaJuridica.Fisica || operacaoFiscal.ope_calculaicmsst == false || operacaoFiscal.tip_id == 9 || operacaoFiscal.tip_id == 10)
                {
                    if (_itemIcmUF.cso_id == "101")
                    {
                        _cstIcmsSimples = "102";
                    }
                    
                }

                // ST is calculated only on NF-e (model 55) with an ST-calculating operation and
                // CSOSN 201, 202, 203 or 900. The MVA row is used directly, so one must exist for
                // the NCM and state pair, and its mva_ajustado must be set. Here the MVA row
                // supplies both the reduction argument and the rate arguments.
                if (notaFiscal.ntf_modelo == "55" && operacaoFiscal.ope_calculaicmsst == true)
                {
                    if (_itemIcmUF.cso_id == "201" || _itemIcmUF.cso_id == "202" || _itemIcmUF.cso_id == "203" || _itemIcmUF.cso_id == "900")
                    {
                        MvaOrigemDestino _mvaItem = _mvaOrigemDestinoRepository.Buscar(m => m.ncm_id == produto.ncm_id && m.mva_uforigem == ufOrigem && m.mva_ufdestino == _ufDestino);
                                               
                        decimal[] _calculoICMSST = CalculoICMSST.CalcularST(_baseCalculoICMS, itemNF.nfi_valorfrete, itemNF.nfi_valoroutros, _valorIcms, itemNF.nfi_valordesconto, _mvaItem.mva_percaliquotaicmsreducao, _mvaItem.mva_percaliquotaicms, _mvaItem.mva_percaliquotaicmsreducao, _mvaItem.mva_percmva, _mvaItem.mva_ajustado.Value, _mvaItem.mva_percaliquotaicms, ufOrigem, _ufDestino, regimeTributario);
                        _percMva = _mvaItem.mva_percmva;
                        _baseCalculoICMSST = _calculoICMSST[0];
                        _valorIcmsST = _calculoICMSST[1];
                        _percReducaoST = (_mvaItem.mva_percaliquotaicmsreducao != null) ? _mvaItem.mva_percaliquotaicmsreducao.Value : 0;
                    }
                }

                // On NFC-e the ST CSOSNs 201 to 203 are stored as 102. Their ST amounts stay zero,
                // because the ST calculation above runs only for model 55.
                if (notaFiscal.ntf_modelo == "65")
                {
                    if (_itemIcmUF.cso_id == "201" || _itemIcmUF.cso_id == "202" || _itemIcmUF.cso_id == "203")
                    {
                        _cstIcmsSimples = "102";
                    }
                }

                #region Calcular Valor ICMS Simples Nacional
                // The Simples rate is looked up by the emission year and month in local time.
                DateTime _dataEmissao = notaFiscal.ntf_dataemissao.ToLocalTime();
                int _ano = _dataEmissao.Year;
                int _mes = _dataEmissao.Month;

                if (notaFiscal.ntf_modelo == "55")
                {
                    if (_itemIcmUF.cso_id == "101" || _itemIcmUF.cso_id == "201")
                    {
                        // The credit is computed only for model 55 with an original CSOSN of 101
                        // or 201, and the company needs a rate row for that month. Credit = base x
                        // rate / 100 on the quantity-times-price base; for example, 1000.00 at 2.5
                        // gives 25.00.
                        _aliqSN = new AliquotaSimplesNacionalRepository(_contexto).Buscar(a => a.emp_id == produto.emp_id && a.asn_ano == _ano && a.asn_mes == _mes).asn_percaliquota;
                        _valorCreditoSN = (_baseCalculoICMS * _aliqSN) / 100;
                    }
                }
                #endregion

                #region Calcular Valor ICMS ST Retido
                // Retained ST for CSOSN 500 on outgoing NF-e uses the same last-purchase query and
                // per-unit proration as CST 60 in the normal regime.
                if (_itemIcmUF.cso_id == "500" && notaFiscal.ntf_tipooperacao == (int)Domain.Enuns.TipoOperacaoNotaFiscal.Saida && notaFiscal.ntf_modelo == "55")
                {
                    string dataEmissao = DataHelpers.RetornaDataHoraPesquisaSql(notaFiscal.ntf_dataemissao);

                    string _comandoSqlNumeradorControle = "select * from p_icmsstretido  (" +
                    produto.emp_id.ToString() + ", " + notaFiscal.loc_id.ToString() + ", " + itemNF.pro_id.Value.ToString() + ", '" + dataEmissao.ToString() + "') LIMIT 1";

                    RepositoryBase<InformacoesUltimaCompraDTO> _repositoryBaseNumeradorControle = new RepositoryBase<InformacoesUltimaCompraDTO>(_contexto);
                    InformacoesUltimaCompraDTO _itemRegimeTributario = new InformacoesUltimaCompraDTO();
                    _itemRegimeTributario = _repositoryBaseNumeradorControle.ComandoSql(_comandoSqlNumeradorControle).DefaultIfEmpty(null).FirstOrDefault();

                    if (_itemRegimeTributario != null)
                    {
                        if (_itemRegimeTributario.vlricms > decimal.Zero)
                        {
                            _valorIcmsSubstitutoRetido = _itemRegimeTributario.vlricms / _itemRegimeTributario.qtdeultimacompra;
                            _valorIcmsSubstitutoRetido = _valorIcmsSubstitutoRetido * itemNF.nfi_qtde;
                        }
                        else if (_itemRegimeTributario.vlricmssubstituto > decimal.Zero)
                        {
                            _valorIcmsSubstitutoRetido = _itemRegimeTributario.vlricmssubstituto / _itemRegimeTributario.qtdeultimacompra;
                            _valorIcmsSubstitutoRetido = _valorIcmsSubstitutoRetido * itemNF.nfi_qtde;
                        }

                        #region Calcular Base ICMS ST Retido

                        if (_itemRegimeTributario.vlrbcstretido > 0)
                        {
                            _baseCalculoIcmsSTRetido = _itemRegimeTributario.vlrbcstretido.Value / _itemRegimeTributario.qtdeultimacompra.Value * itemNF.nfi_qtde;
                            _percAliqIcmsSTRetido = _itemRegimeTributario.percstretido.Value;
                            _valorIcmsSTRetido = _itemRegimeTributario.vlrstretido.Value / _itemRegimeTributario.qtdeultimacompra.Value * itemNF.nfi_qtde;
                        }
                        else if (_itemRegimeTributario.vlrbcicmsst > 0)
                        {
                            _baseCalculoIcmsSTRetido = _itemRegimeTributario.vlrbcicmsst.Value / _itemRegimeTributario.qtdeultimacompra.Value * itemNF.nfi_qtde;
                            _percAliqIcmsSTRetido = _itemRegimeTributario.percicmsst.Value;
                            _valorIcmsSTRetido = _itemRegimeTributario.vlricmsst.Value / _itemRegimeTributario.qtdeultimacompra.Value * itemNF.nfi_qtde;
                        }

                        #endregion
                    }
                }
                #endregion

                #region Incluir NfItemIcmsSimples

                // The Simples row stores the CSOSN, the credit rate and value, the ST figures, the
                // retained amounts and the ICMS row's reduction and rate.
                NfItemIcmsSimples _nfItemIcmsSN = new NfItemIcmsSimples(
                        itemNF.nfi_id
                        , (OrigemMercadoria)_origemMercadoria
                        , _cstIcmsSimples
                        , _aliqSN
                        , _valorCreditoSN
                        , Domain.Enuns.ModalidadeBaseCalculoST.MargemValorAgregado
                        , _percMva
                        , _percReducaoST
                        , _baseCalculoICMSST
                        , _percAliqIcmsST
                        , _valorIcmsST
                        , _valorIcmsSTRetido
                        , _baseCalculoIcmsSTRetido
                        , ModalidadeBaseCalculo.ValorOperacao
                        , _baseCalculoIcmsApurada
                        , _itemIcmUF.iod_percicmsreducaobc
                        , _itemIcmUF.iod_percicms
                        , _baseCalculoIcmsApurada
                        , _percAliqIcmsSTRetido
                        , _valorIcmsSubstitutoRetido
                        );

                NfItemIcmsSimplesRepository _icmsSimplesRepository = new NfItemIcmsSimplesRepository(_contexto);
                _icmsSimplesRepository.Inserir(_nfItemIcmsSN);
                _icmsSimplesRepository.Salvar();
                #endregion
            }
            #endregion
            // FCP is added only for interstate operations with ntf_tiponota 0. It uses the
            // own-ICMS base and the ST base worked out above, so it runs after either regime has
            // filled them.
            if (notaFiscal.ntf_tiponota == 0 && notaFiscal.ntf_identificadordestino == (int)Domain.Enuns.IdentificadorDestino.OperacaoInterestadual)
            {
                IncluirNfItemFcp(itemNF, _ufDestino, _baseCalculoIcmsApurada, _baseCalculoICMSST);
            }

            #region Diferencial de Aliquota
            // DIFAL applies once the DIFAL.2022 technical note is registered and its production
            // start has passed. It also requires a non-NFC-e interstate outgoing note (identifier
            // 2, operation type 1, note type 0) to a recipient without a state registration, with
            // a presence indicator other than 0, 1 or 4.
            NormaTecnicaSefazAppService _normaTecnicaSefazAppService = new NormaTecnicaSefazAppService(_contexto);
            NormaTecnicaSefaz _nt = _normaTecnicaSefazAppService.Buscar("DIFAL.2022");
            if (_nt != null)
            {
                if (_nt.nts_datainicioproducao <= DateTime.Now.ToLocalTime() && 
                notaFiscal.ntf_modelo != "65" && 
                notaFiscal.ntf_identificadordestino == 2 && //Identificador de operação interestadual
                notaFiscal.ntf_tipooperacao == 1 && 
                notaFiscal.ntf_tiponota == 0 && //Operação de saída
                                                // Note que um consumidor que tenha informado o destino "2-Interestadual" pode finalizar uma venda presencial ou 
                                                // com NF-e na saída de mercadoria física do cliente e na recepção do produto. Deste modo já serão considerados 
                                                // meio de operação presencial.                
                notaFiscal.ntf_indicadorpresenca != 0 && 
                notaFiscal.ntf_indicadorpresenca != 1 &&
                notaFiscal.ntf_indicadorpresenca != 4 &&
                string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual)) //Vai ser verificado somente quando o destinatário for não contribuinte
                {
                    IncluirNfItemDifal(notaFiscal, itemNF, produto, _itemIcmUF, ufOrigem, _ufDestino, regimeTributario);
                }

            }
            #endregion
        }      

        /// <summary>
        /// Writes the ISSQN row of a service item. The local must have an ISSQN rate, otherwise an
        /// exception stops the item. The rate, the gross value (quantity x unit price) and the item
        /// discount go through CalculoISSQN, and its two results are stored with the rate. The
        /// city's IBGE code and state come from the local's address, the service code from the
        /// product, and the exigibilidade from the local, read with .Value.
        /// </summary>
        private void IncluirNfIssqn(Local local, NotaFiscalItem itemNF, Produto produto)
        {
            LogradouroCidadeAppService _logradouroCidadeAppService = new LogradouroCidadeAppService();
            NfItemIssqnRepository _nfItemIssqnRepository = new NfItemIssqnRepository(_contexto);
            decimal _base = itemNF.nfi_qtde * itemNF.nfi_valorunitario.Value;

            if (!local.loc_percaliquotaissqn.HasValue)
            {
                throw new Exception("Não foi Percentual de ISSQN!");
            }
            decimal[] _calculoIssqn = CalculoISSQN.Calcular(local.loc_percaliquotaissqn.Value, _base, itemNF.nfi_valordesconto);

            LogradouroCidadeDTO _dadosLocalLogradouro = _logradouroCidadeAppService.BuscarLogradouroCidade(local.lcd_id, 0);
            var _nfItemIssqn = new NfItemIssqn(
                itemNF.nfi_id, 
                _calculoIssqn[0], 
                local.loc_percaliquotaissqn.Value, 
                _calculoIssqn[1], 
                _dadosLocalLogradouro.cid_ibge.ToString(),
                produto.csv_id.ToString(), 
                0,
                0, //Percentual Desconto Incondicionado
                0, //PercentualDescontoCondicional
                0, //Deducao Base de calculo
                0, //Aliquota Retenção
                (ExigibilidadeIssqn)local.loc_exigibilidadeissqn.Value, //Exigibilidade
                "",
                "", 
                _dadosLocalLogradouro.pse_sigla,
               "",
                0
                );
                _nfItemIssqnRepository.Inserir(_nfItemIssqn);
                _nfItemIssqnRepository.Salvar();

        }

        /// <summary>
        /// Writes the DIFAL row for an item sold to a non-registered recipient in another state.
        /// The destination rate comes from an active company exception for the destination state,
        /// or else from the destination's own AliquotaBase rate. The interstate rate comes from the
        /// ICMS row, or is 4 for product origins 1, 2, 3 and 8. The origin and destination shares
        /// come from the DifalAnoOrigemDestino row.
        /// </summary>
        private void IncluirNfItemDifal(NotaFiscal notaFiscal, NotaFiscalItem itemNF, Produto produto, IcmsOrigemDestino icmsOrigemDestino, string ufOrigem, string ufDestino, int regimeTributario)
        {
            #region Instanciar Repositórios
            DifalAnoOrigemDestinoRepository _difalAnoOrigemDestinoRepository = new DifalAnoOrigemDestinoRepository(_contexto); 
            #endregion


            #region ExcessaoDifal
            ExcessaoDifalRepository _excessaoDifalRepository = new ExcessaoDifalRepository(_contexto);
            #endregion

            string _anoAtual = DateTime.Today.Year.ToString();

            decimal _aliqInternaDestino = 0, _aliqInternaOrigem = 0, _aliqInterestadual = 0, _percReducaoBc = 0;

            // The base is gross value minus the item discount, which is read with .Value: 3 x
            // 100.00 minus 10.00 gives 290.00.
            decimal _baseCalculoDifal = itemNF.nfi_valorunitario.Value * itemNF.nfi_qtde - itemNF.nfi_valordesconto.Value;

            int _origemMercadoria = Convert.ToInt32(produto.orm_id);

            // The rule row is matched on the current calendar year as text, and its shares are
            // read without a null check.
            DifalAnoOrigemDestino _difalAnoOrigemDestino = _difalAnoOrigemDestinoRepository.Buscar(a => a.dod_ano == _anoAtual);

            // An active exception for the company and the destination state replaces the
            // AliquotaBase lookup for the destination rate.
            ExcessaoDifal _excessaoDifal = _excessaoDifalRepository.Buscar(e => e.emp_id == produto.emp_id && e.exd_ufdestino == ufDestino && e.exd_ativo == true);

            if (_excessaoDifal != null)
            {
                _aliqInternaDestino = _excessaoDifal.exd_percaliquota;
                _aliqInternaOrigem = _excessaoDifal.exd_percreducaobc;
            }
            else
            {
                // AliquotaBase queried with the destination state as both origin and destination
                // gives the rate used as the destination's internal rate.
                _aliqInternaDestino = new AliquotaBaseRepository(_contexto).Buscar(ali => ali.alb_uforigem == ufDestino && ali.alb_ufdestino == ufDestino).alb_percicms;
            }

            if (notaFiscal.ntf_identificadordestino == (int)Domain.Enuns.IdentificadorDestino.OperacaoInterestadual)
            {
                if (_origemMercadoria == 1 || _origemMercadoria == 2 || _origemMercadoria == 3 || _origemMercadoria == 8)
                {
                    _aliqInterestadual = new decimal(4);
                    _percReducaoBc = 0;
                }
                else
                {
                    _aliqInterestadual = icmsOrigemDestino.iod_percicms;
                    _percReducaoBc = icmsOrigemDestino.iod_percicmsreducaobc;
                }
            }
            else
            {
                _aliqInterestadual = icmsOrigemDestino.iod_percicms;
                _percReducaoBc = icmsOrigemDestino.iod_percicmsreducaobc;
            }

            // A zero interstate rate, whichever source it came from, is replaced by the
            // AliquotaBase rate for the origin/destination pair.
            if (_aliqInterestadual == decimal.Zero)
            {
                _aliqInterestadual = new AliquotaBaseRepository(_contexto).Buscar(ali => ali.alb_uforigem == ufOrigem && ali.alb_ufdestino == ufDestino).alb_percicms;
            }

            // Items whose ICMS row has CST 40 or 41 go into the calculation with a zero base.
            if (icmsOrigemDestino.cst_id == "40" || icmsOrigemDestino.cst_id == "41")
            {
                _baseCalculoDifal = 0;
            }

            // CalculoDifal returns eight values that fill NfItemDifal in order after nfi_id. The
            // internal origin rate passed in stays zero unless a company exception set it.
            decimal[] _calculoDifal = CalculoDifal.CalcularDifal(_baseCalculoDifal, _percReducaoBc, _aliqInternaOrigem, _aliqInterestadual, _aliqInternaDestino, 0, _difalAnoOrigemDestino.dod_percorigem, _difalAnoOrigemDestino.dod_percdestino);

            // Normal-regime companies store all eight results. Simples companies keep only the
            // third to fifth and store zeros in the other positions.
            if (regimeTributario == (int)RegimeTributarioFiscal.RegimeNormal)
            {
                NfItemDifal _nfDifal = new NfItemDifal(itemNF.nfi_id, _calculoDifal[0], _calculoDifal[1], _calculoDifal[2], _calculoDifal[3], _calculoDifal[4], _calculoDifal[5], _calculoDifal[6], _calculoDifal[7]);
                NfItemDifalRepository _nfItemDifalRepository = new NfItemDifalRepository(_contexto);
                _nfItemDifalRepository.Inserir(_nfDifal);
                _nfItemDifalRepository.Salvar();
            }
            else
            {
                NfItemDifal _nfDifal = new NfItemDifal(itemNF.nfi_id, decimal.Zero, 0, _calculoDifal[2], _calculoDifal[3], _calculoDifal[4], 0, decimal.Zero, decimal.Zero);
                NfItemDifalRepository _nfItemDifalRepository = new NfItemDifalRepository(_contexto);
                _nfItemDifalRepository.Inserir(_nfDifal);
                _nfItemDifalRepository.Salvar();
            }

        }
        /// <summary>
        /// Adds FCP only when the destination state lists the item's NCM and has an FCP rate
        /// record. The same rate is applied to both bases: an own base of 1000.00 and an ST base of
        /// 1200.00 at 2% give 20.00 and 24.00.
        /// </summary>
        private void IncluirNfItemFcp(NotaFiscalItem itemNF, string ufDestino, decimal bcIcm, decimal baseCalculoST)
        {
            var _fcpNcm = new FundoCombatePobrezaNcmRepository(_contexto).Buscar(f => f.fcp_uf == ufDestino && f.fcn_ncm.CodigoNcm == itemNF.nfi_ncm.CodigoNcm);

            if (_fcpNcm != null)
            {
                FundoCombatePobreza _fcp = new FundoCombatePobrezaRepository(_contexto).Buscar(f => f.fcp_uf == ufDestino);

                if (_fcp != null)
                {
                    NfItemFcpRepository _nfItemFcpRepository = new NfItemFcpRepository(_contexto);
                    decimal _baseCalculoFcp = bcIcm;
                    decimal _baseCalculoFcpST = baseCalculoST;
                    decimal _valorFcp = _baseCalculoFcp * (_fcp.fcp_aliquota / 100);
                    decimal _valorFcpST = _baseCalculoFcpST * (_fcp.fcp_aliquota / 100);

                    NfItemFcp _nfItemFcp = new NfItemFcp(itemNF.nfi_id, _baseCalculoFcp, _fcp.fcp_aliquota, _valorFcp, _baseCalculoFcpST, _valorFcpST, null, null, null);
                    _nfItemFcpRepository.Inserir(_nfItemFcp);
                    _nfItemFcpRepository.Salvar();
                }
                
            }
        }
        /// <summary>
        /// Writes one retention row for each client retention setting that fits the item. Settings
        /// marked 1 apply to goods-only items, 2 to service-only items and 3 to both. An item
        /// flagged as both goods and service, or as neither, matches no setting. The taxed amount
        /// is quantity x unit price minus discount plus other charges. Example: 10 x 20.00 - 10.00
        /// + 5.00 = 195.00, and a 1.5% retention gives 2.925, unrounded.
        /// </summary>
        private void IncluirRetencaoImposto(NotaFiscalItem itemNF, Cliente _cliente)
        {
            NfItemRetencaoTributoRepository _nfItemRetencaoTributoRepository = new NfItemRetencaoTributoRepository(_contexto);

            decimal _valorDesconto = (!itemNF.nfi_valordesconto.HasValue ? 0 : itemNF.nfi_valordesconto.Value);
            decimal _valorAcressimo = (!itemNF.nfi_valoroutros.HasValue ? 0 : itemNF.nfi_valoroutros.Value);

            foreach (var item in _cliente.RetencaoClienteFornecedor)
            {
                bool _retemProduto = (item.rcf_definicaomercadoria == 1 || item.rcf_definicaomercadoria == 3) && itemNF.Produto.pro_produto && !itemNF.Produto.pro_servico;
                bool _retemServico = (item.rcf_definicaomercadoria == 2 || item.rcf_definicaomercadoria == 3) && itemNF.Produto.pro_servico && !itemNF.Produto.pro_produto;

                if (!_retemProduto && !_retemServico)
                {
                    continue;
                }

                decimal _valorTotalItem = CheckValue.CheckDecimal(itemNF.nfi_valorunitario, decimal.Zero) * itemNF.nfi_qtde - _valorDesconto + _valorAcressimo;

                // The client's own percentage takes priority, and a null one falls back to the
                // retention table's percentage.
                decimal _percRetencao = ((item.rcf_percentuaretencao != null) ? CheckValue.CheckDecimal(item.rcf_percentuaretencao, decimal.Zero) : item.TabelaRetencao.tar_percentuaretencao);

                decimal _valorImposto = _valorTotalItem * (_percRetencao / 100);
                // Each row stores the table id and retention type from the attached
                // TabelaRetencao, the taxed amount, the percentage and the tax value.
                NfItemRetencao _nfItemRetencao = new NfItemRetencao(itemNF.nfi_id, item.TabelaRetencao.tar_id, item.TabelaRetencao.tar_tiporetencao, _valorTotalItem, _percRetencao, _valorImposto);

                _nfItemRetencaoTributoRepository.Inserir(_nfItemRetencao);
                _nfItemRetencaoTributoRepository.Salvar();
            }
        }
        /// <summary>
        /// Creates the items of an incoming note imported from an NF-e XML. Each XML line (a det
        /// matched by nItem) maps to one or several system products. With one product the XML
        /// values are used whole; with several, every amount and tax is split again among them by
        /// quantity x price. Amounts charged outside the note (freight, ICMS ST, other costs) are
        /// first spread over the XML lines by product value. Each resulting item gets costs, a
        /// stock entry, the item row, XML-based tax rows and a supplier-product link.
        /// </summary>
        public void IncluirItensNotaEntradaXML(int codigoEmpresa, NotaFiscal notaF, Fornecedor fornecedor, Domain.DTO.API.NotaFiscalEntradaXML notaEntrada, Domain.Entities.NFe.nfeProc _nfe)
        {
            EstoqueAppService _estoqueAppService = new EstoqueAppService(_contexto);
            SerieFiscalRepository _serieFiscalRepository = new SerieFiscalRepository(_contexto);
            FornecedorProdutoAppService _fornecedorProdutoAppService = new FornecedorProdutoAppService(_contexto);
            EmpresaAppService _empresaAppService = new EmpresaAppService(_contexto);
            ProdutoRepository _produtoRepository = new ProdutoRepository(_contexto);
            NotaFiscalItemRepository _notaFiscalItemRepository = new NotaFiscalItemRepository(_contexto);
            CestRepository _cestRepository = new CestRepository(_contexto);

            // The company regime is passed to the four cost calculations for every item.
            int _regimeTributario = _empresaAppService.RetornaRegimeTributarioEmpresa(codigoEmpresa);

            string serie = "";
            if (notaF.ser_id != null)
            {
                serie = _serieFiscalRepository.BuscarPorId(notaF.ser_id.Value).ser_serie;
            }          

            // _item numbers system items across the whole note. _itemXml counts XML lines so the
            // last one can take the outside-the-note remainders. The three totals track how much
            // of each outside amount has been handed out.
            int _item = 1;
            int _itemXml = 1;

            decimal _totalFreteAplicado = 0;
            decimal _totalICMSSubstitutoAplicado = 0;
            decimal _totalOutrasDespesasAplicado = 0;
            // XML lines are taken in the order of notaEntrada.dadosItens, so the last line there
            // receives the rounding remainders.
            foreach (Domain.DTO.API.NotaFiscalEntradaXML.ItensNotaEntradaDTO itemXml in notaEntrada.dadosItens)
            {
                NCM _ncmCompleto = new NCM(itemXml.xNcm);
                CFOP _cfop = new CFOP(itemXml.nfi_cfop);
                // First() throws when the parsed NF-e has no det with this nItem, so each payload
                // line must match an XML detail.
                Domain.Entities.NFe.Informacoes.Detalhe.det _det = _nfe.NFe.infNFe.det.Where(i => i.nItem == (itemXml.nItem)).First();

                decimal _valorTotalProduto = _det.prod.vProd;
                PisCofinsDTO _dadosPisCofins = RetornaDadosPisCofinsItem(_det);
                IpiDTO _dadosIpi = RetornaDadosIPIItem(_det);

                IcmsDTO _dadosIcms = new IcmsDTO();
                CsosnDTO _dadosICMSSN = new CsosnDTO();
                decimal _valorIcms = 0;
                decimal _valorIcmsST = 0;
                decimal _valorFCPST = 0;
                // The emitter's CRT decides whether the detail's ICMS group is read as a CSOSN
                // (Simples Nacional) or as a CST. The ICMS, ICMS ST and FCP ST totals are taken
                // from whichever DTO was filled, with nulls read as zero.
                if (_nfe.NFe.infNFe.emit.CRT == Domain.Enuns.CRT.SimplesNacional)
                {
                    _dadosICMSSN = RetornaDadosCsosnItem(_det);
                    _valorIcms = (_dadosICMSSN.nis_valoricms != null) ? _dadosICMSSN.nis_valoricms.Value : 0;
                    _valorIcmsST = (_dadosICMSSN.nis_valoricmsst != null) ? _dadosICMSSN.nis_valoricmsst.Value : 0;
                    _valorFCPST = (_dadosICMSSN.valorfcpst != null) ? _dadosICMSSN.valorfcpst.Value : 0;
                }
                else
                {
                    _dadosIcms = RetornaDadosIcmsItem(_det);
                    _valorIcms = (_dadosIcms.nig_valoricms != null) ? _dadosIcms.nig_valoricms.Value : 0;
                    _valorIcmsST = (_dadosIcms.nig_valoricmsst != null) ? _dadosIcms.nig_valoricmsst.Value : 0;
                    _valorFCPST = (_dadosIcms.valorfcpst != null) ? _dadosIcms.valorfcpst.Value : 0;
                }

                string _cestXML = null;
                // The XML's CEST code is kept only when a Cest with that id exists. Otherwise the
                // item is stored without a CEST.
                if (!string.IsNullOrEmpty(itemXml.xCest))
                {
                    Cest _itemCest = _cestRepository.BuscarPorId(itemXml.xCest);

                    if (_itemCest != null)
                    {
                        _cestXML = _itemCest.cet_id;
                    }
                }

                // The XML line's own amounts, with nulls read as zero, are the totals that get
                // split among several system products further down.
                decimal _valorDescontoXml = _det.prod.vDesc ?? decimal.Zero;
                decimal _valorOutroXml = _det.prod.vOutro ?? decimal.Zero;
                decimal _valorSeguroXml = _det.prod.vSeg ?? decimal.Zero;
                decimal _valorFreteXml = _det.prod.vFrete ?? decimal.Zero;
                decimal _valorPisXml = _dadosPisCofins.nps_valorpis ?? decimal.Zero;
                decimal _valorCofinsXml = _dadosPisCofins.nco_valorcofins ?? decimal.Zero;
                decimal _valorIpiXml = _dadosIpi.npi_valoripi ?? decimal.Zero;

                #region Ratear valores frete, seguro, outras despesas e desconto no items
                ProdutoEstoque _produtoEstoque;
                decimal _valorFrete = 0;
                // Outside-the-note freight is split by the XML line's vProd over the note's
                // product total, and the last XML line takes the rounding difference. Example:
                // 100.00 over lines of 600.00 and 400.00, out of 1000.00, gives 60.00 and 40.00.
                if ((notaEntrada.valorFreteForaNota) > 0)
                {
                    _valorFrete = CalculaValorProporcional(_valorTotalProduto, notaEntrada.valorFreteForaNota, notaEntrada.vValorTotalProdutos);
                    _totalFreteAplicado += _valorFrete;

                    if (_itemXml == notaEntrada.dadosItens.Count())
                    {
                        decimal _freteFaltando = notaEntrada.valorFreteForaNota - _totalFreteAplicado;
                        _valorFrete += _freteFaltando;
                    }
                }

                // Outside-the-note ICMS ST and other costs are split the same way, each with its
                // own running total.
                decimal _valorICMSST = 0;
                if (notaEntrada.valorICMSSTForaNota > decimal.Zero)
                {
                    _valorICMSST = CalculaValorProporcional(_valorTotalProduto, notaEntrada.valorICMSSTForaNota, notaEntrada.vValorTotalProdutos);
                    _totalICMSSubstitutoAplicado += _valorICMSST;
                    if (_itemXml == notaEntrada.dadosItens.Count())
                    {
                        decimal _icmsSTFaltando = notaEntrada.valorICMSSTForaNota - _totalICMSSubstitutoAplicado;
                        _valorICMSST += _icmsSTFaltando;
                    }
                }


                decimal _valorOutrasDespesas = 0;
                if (notaEntrada.valorOutrasDespesasForaNota > decimal.Zero)
                {
                    _valorOutrasDespesas = CalculaValorProporcional(_valorTotalProduto, notaEntrada.valorOutrasDespesasForaNota, notaEntrada.vValorTotalProdutos);
                    _totalOutrasDespesasAplicado += _valorOutrasDespesas;
                    if (_itemXml == notaEntrada.dadosItens.Count())
                    {
                        decimal _icmsOutrasDespFaltando = notaEntrada.valorOutrasDespesasForaNota - _totalOutrasDespesasAplicado;
                        _valorOutrasDespesas += _icmsOutrasDespFaltando;
                    }
                }
                #endregion

                #region Gravar item
                // Single mapping: the whole XML line goes to one product, so its values are used
                // without further splitting. The loop body runs once, and continue then skips the
                // split path.
                if (itemXml.dadosItensSistema.Count == 1)
                {
                    foreach (Domain.DTO.API.NotaFiscalEntradaXML.ItensSistemaDTO item in itemXml.dadosItensSistema)
                    {
                        Produto produto = _produtoRepository.BuscarPorId(item.pro_id);                        

                        // When the payload names a mar_id, each product received is updated with
                        // it and committed immediately, before the checks below run.
                        if (notaEntrada.mar_id != null)
                        {
                            produto.SetMar_Id(notaEntrada.mar_id.Value);
                            _produtoRepository.Editar(produto);
                            _produtoRepository.Commit();
                        }
                        
                        // A zero unit price falls back to the informed cost. On this path it is
                        // rejected only when the XML line itself has a positive value.
                        item.nfi_valorunitario = (item.nfi_valorunitario == 0) ? item.nfi_custoinformado : item.nfi_valorunitario;
                        if (item.nfi_valorunitario == 0 && _det.prod.vProd > 0)
                        {
                            throw new Exception("Valor unitario não informado no item " + _det.prod.xProd);
                        }

                        // Products that use grades need a grade id on the mapping.
                        if (produto.pro_usagrade)
                        {
                            if (item.prg_id == null)
                            {
                                throw new Exception(
                                            "Não informado a grade do produto " + _det.prod.xProd
                                        );
                            }
                        }

                        // The mapped quantities times informed cost must match the XML line total
                        // exactly; see ValidarValorTotal.
                        if (!ValidarValorTotal(itemXml))
                        {
                            throw new Exception("Valor total dos itens é maior que o valor total do xml!");
                        }
                            
                        //Calcula Custo Ultima Compra
                        decimal _custoUltimaCompra =
                        _estoqueAppService.calcularCustoUltimaCompra(
                            codigoEmpresa
                            , item.nfi_qtde
                            , item.nfi_valorunitario
                            , _dadosPisCofins.nps_valorpis
                            , _dadosPisCofins.nco_valorcofins
                            , _valorIcms
                            , _dadosIpi.npi_valoripi
                            , _det.prod.vDesc
                            , _det.prod.vOutro
                            , _det.prod.vFrete
                            , _det.prod.vSeg
                            , _valorIcmsST
                            , _valorFrete
                            , _valorICMSST
                            , _valorOutrasDespesas
                            , _valorFCPST
                            , _regimeTributario
                            );

                        //Calcula Custo Médio
                        decimal _custoMedio =
                        _estoqueAppService.CalcularCustoMedio(
                            codigoEmpresa
                            , item.nfi_qtde
                            , item.nfi_valorunitario
                            , item.pro_id
                            , _dadosPisCofins.nps_valorpis
                            , _dadosPisCofins.nco_valorcofins
                            , _valorIcms
                            , _dadosIpi.npi_valoripi
                            , notaF.loc_id
                            , item.prg_id
                            , _det.prod.vDesc
                            , _det.prod.vOutro
                            , _det.prod.vFrete
                            , _det.prod.vSeg
                            , _valorIcmsST
                            , _valorFrete
                            , _valorICMSST
                            , _valorOutrasDespesas
                            , _valorFCPST
                            , _regimeTributario
                            );

                        //Calcula Custo Médio sem ICMS
                        decimal _custoSemICMS =
                        _estoqueAppService.calcularCustoSemICMS(
                            codigoEmpresa
                            , item.nfi_qtde
                            , item.nfi_valorunitario
                            , item.pro_id
                            , _dadosPisCofins.nps_valorpis
                            , _dadosPisCofins.nco_valorcofins
                            , _valorIcms
                            , _dadosIpi.npi_valoripi
                            , notaF.loc_id
                            , item.prg_id
                            , _det.prod.vDesc
                            , _det.prod.vOutro
                            , _det.prod.vFrete
                            , _det.prod.vSeg
                            , _valorIcmsST
                            , _valorFrete
                            , _valorICMSST
                            , _valorOutrasDespesas
                            , _valorFCPST
                            , _regimeTributario
                            );

                        //Calcula Custo Médio com ICMS
                        decimal _custoComICMS =
                        _estoqueAppService.calcularCustoComICMS(
                            codigoEmpresa
                            , item.nfi_qtde
                            , item.nfi_valorunitario
                            , item.pro_id
                            , _dadosPisCofins.nps_valorpis
                            , _dadosPisCofins.nco_valorcofins
                            , _valorIcms
                            , _dadosIpi.npi_valoripi
                            , notaF.loc_id
                            , item.prg_id
                            , _det.prod.vDesc
                            , _det.prod.vOutro
                            , _det.prod.vFrete
                            , _det.prod.vSeg
                            , _valorIcmsST
                            , _valorFrete
                            , _valorICMSST
                            , _valorOutrasDespesas
                            , _valorFCPST
                            , _regimeTributario
                            );

                            // The four costs just computed use the XML line's taxes and own
                            // charges whole, plus this line's share of the outside amounts. They
                            // are stored with the stock entry together with the informed cost.
                            _produtoEstoque = _estoqueAppService.IncluirRegistroEntrada(notaF.loc_id, item.pro_id, item.nfi_qtde, null, null, notaF.ntf_numero, serie, _custoUltimaCompra, _custoMedio, _custoSemICMS, _custoComICMS, item.prg_id, item.nfi_custoinformado, null, true);

                        long? _cestFinal = null;
                        // The item stores the XML's own freight, insurance, discount and other
                        // charges and the outside-the-note shares. It also takes the XML's EAN,
                        // CFOP, FCI, order reference, additional info, commercial unit and taxable
                        // unit price. It has no ICMS or PIS table ids and an empty ex-TIPI.
                        NotaFiscalItem _notaFiscalItemAdd = new NotaFiscalItem(notaF.ntf_id, item.pro_id, item.prg_id, null, null, _produtoEstoque.pre_id, _cestXML, _item, itemXml.xEan, _ncmCompleto, "", _cfop, produto.ump_id, item.nfi_qtde, item.nfi_valorunitario, _det.prod.vFrete, _det.prod.vSeg, _det.prod.vDesc, _det.prod.vOutro, true, _det.prod.xPed, _det.prod.nItemPed, itemXml.xFci, _det.infAdProd, null, null, null, null, _valorFrete, _valorICMSST, _valorOutrasDespesas, item.nfi_qtde, _det.prod.vUnTrib, _det.prod.uCom, null, _cestFinal);
                        _notaFiscalItemRepository.Inserir(_notaFiscalItemAdd);
                        _notaFiscalItemRepository.Salvar();

                        // Tax rows are copied from the XML, not calculated. ICMS or Simples is
                        // chosen by the emitter's CRT, followed by PIS/COFINS and IPI. No IPI row
                        // is written when the XML line has no IPI CST.
                        if (_nfe.NFe.infNFe.emit.CRT == Domain.Enuns.CRT.SimplesNacional)
                        {
                            IncluirNfItemIcmsSimplesCompra(_dadosICMSSN, _notaFiscalItemAdd);
                        }
                        else
                        {
                            IncluirNfItemIcmsCompra(_dadosIcms, _notaFiscalItemAdd);
                        }

                        IncluirNfItemPisCofinsCompra(_dadosPisCofins, _notaFiscalItemAdd);

                        IncluirNfItemIPICompra(_dadosIpi, _notaFiscalItemAdd);

                        // Records the supplier's product code and description against the system
                        // product and grade.
                        _fornecedorProdutoAppService.Incluir(fornecedor.for_id, _notaFiscalItemAdd.pro_id.Value,
                        _det.prod.cProd, _det.prod.xProd, _notaFiscalItemAdd.prg_id);

                        _item++;
                    }
                    // _itemXml advances once per XML line on both paths, and continue skips the
                    // split path below.
                    _itemXml++;
                    continue;
                }

                ProdutoEstoque _produtoEstoqueNovo;
                //se possuir mais de um item no sistema, vincula o mesmo item XML á vários produtos do sistema
                int _itemSistema = 1;
                // The running totals for the split path restart for each XML line. Each amount is
                // split among that line's mapped products, and the last mapped product takes the
                // rounding difference.
                decimal _totalAplicadoFrete = 0;
                decimal _totalAplicadoIcmsST = 0;
                decimal _totalAplicadoOutrasDespesas = 0;
                decimal _totalAplicadoBcIcms = 0;
                decimal _totalAplicadoIcms = 0;
                decimal _totalAplicadoBcIcmsStRetido = 0;
                decimal _totalAplicadoIcmsStRetido = 0;
                decimal _totalAplicadoBcIcmsSubs = 0;
                decimal _totalAplicadoIcmsSubs = 0;
                decimal _totalAplicadoBcIpi = 0;
                decimal _totalAplicadoIpi = 0;
                foreach (Domain.DTO.API.NotaFiscalEntradaXML.ItensSistemaDTO item in itemXml.dadosItensSistema)
                {
                    Produto produto = _produtoRepository.BuscarPorId(item.pro_id);

                    if (notaEntrada.mar_id != null)
                    {
                        produto.SetMar_Id(notaEntrada.mar_id.Value);
                        _produtoRepository.Editar(produto);
                        _produtoRepository.Commit();
                    }

                    // On the split path, a zero price after the informed-cost fallback always
                    // raises an exception, whatever the XML line value.
                    item.nfi_valorunitario = (item.nfi_valorunitario == 0) ? item.nfi_custoinformado : item.nfi_valorunitario;

                    if (item.nfi_valorunitario == 0)
                    {
                        throw new Exception("Valor unitario não informado no item " + _det.prod.xProd);
                    }

                    if (produto.pro_usagrade)
                    {
                        if (item.prg_id == null)
                        {
                            throw new Exception(
                                        "Não informado a grade do produto " + _det.prod.xProd
                                    );
                        }
                    }

                    // ValidarValorTotal looks only at the XML line, so it gives the same answer on
                    // every pass. It runs before this product's records are written.
                    if (!ValidarValorTotal(itemXml))
                    {
                        throw new Exception("Valor total dos itens é maior que o valor total do xml!");
                    }

                    // Weight of this product inside the XML line, quantity times price. Example: a
                    // line of 100.00 mapped to 6 x 10.00 and 4 x 10.00 gives weights of 60.00 and
                    // 40.00.
                    decimal _qtdeValorUnitario = item.nfi_qtde * item.nfi_valorunitario;

                    // The XML line's own discount, other charges, insurance and freight are split
                    // by weight over vProd. Each share is rounded to cents on its own, with no
                    // last-product remainder step.
                    decimal _valorDesconto = _valorDescontoXml > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorDescontoXml, _valorTotalProduto) : decimal.Zero;
                    decimal _valorOutro = _valorOutroXml > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorOutroXml, _valorTotalProduto) : decimal.Zero;
                    decimal _valorSeguro = _valorSeguroXml > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorSeguroXml, _valorTotalProduto) : decimal.Zero;
                    decimal _valorFreteItem = _valorFreteXml > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorFreteXml, _valorTotalProduto) : decimal.Zero;

                    decimal _valorFreteForaNotaItem = 0;
                    decimal _valorIcmsSTForaNotaItem = 0;
                    decimal _valorOutrasDespesasForaNotaItem = 0;
                    // The outside-the-note shares already assigned to this XML line are split
                    // again by weight over xValorTotalProduto, and the last mapped product takes
                    // the difference. Example: a 7.00 share over weights of 60.00 and 40.00 out of
                    // 100.00 gives 4.20 and 2.80.
                    if (notaEntrada.valorFreteForaNota > decimal.Zero)
                    {
                        _valorFreteForaNotaItem = CalculaValorProporcional(_qtdeValorUnitario, _valorFrete, itemXml.xValorTotalProduto);
                        _totalAplicadoFrete += _valorFreteForaNotaItem;
                        if (_itemSistema == itemXml.dadosItensSistema.Count())
                        {
                            decimal _freteFaltando = _valorFrete - _totalAplicadoFrete;
                            _valorFreteForaNotaItem += _freteFaltando;
                        }                                
                    }

                    if (notaEntrada.valorICMSSTForaNota > decimal.Zero)
                    {
                        _valorIcmsSTForaNotaItem = CalculaValorProporcional(_qtdeValorUnitario, _valorICMSST, itemXml.xValorTotalProduto);
                        _totalAplicadoIcmsST += _valorIcmsSTForaNotaItem;
                        if (_itemSistema == itemXml.dadosItensSistema.Count())
                        {
                            decimal _icmsSTFaltando = _valorICMSST - _totalAplicadoIcmsST;
                            _valorIcmsSTForaNotaItem += _icmsSTFaltando;
                        }                               
                    }

                    if (notaEntrada.valorOutrasDespesasForaNota > decimal.Zero)
                    {
                        _valorOutrasDespesasForaNotaItem = CalculaValorProporcional(_qtdeValorUnitario, _valorOutrasDespesas, itemXml.xValorTotalProduto);
                        _totalAplicadoOutrasDespesas += _valorOutrasDespesasForaNotaItem;
                        if (_itemSistema == itemXml.dadosItensSistema.Count())
                        {
                            decimal _outrasDespesasFaltando = _valorOutrasDespesas - _totalAplicadoOutrasDespesas;
                            _valorOutrasDespesasForaNotaItem += _outrasDespesasFaltando;
                        }
                    }

                    // These tax amounts, split by weight, feed only the cost calculations below.
                    // The stored tax rows are split separately further down.
                    decimal _valorIpiRateado = _valorIpiXml > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorIpiXml, _valorTotalProduto) : decimal.Zero;
                    decimal _valorCofinsRateado = _valorCofinsXml > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorCofinsXml, _valorTotalProduto) : decimal.Zero;
                    decimal _valorPisRateado = _valorPisXml > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorPisXml, _valorTotalProduto) : decimal.Zero;
                    decimal _valorIcmsRateado = _valorIcms > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorIcms, _valorTotalProduto) : decimal.Zero;
                    decimal _valorIcmsSTRateado = _valorIcmsST > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorIcmsST, _valorTotalProduto) : decimal.Zero;
                    decimal _valorFCPSTRateado = _valorFCPST > decimal.Zero ? CalculaValorProporcional(_qtdeValorUnitario, _valorFCPST, _valorTotalProduto) : decimal.Zero;

                    //Calcula Custo Ultima Compra
                    decimal _custoUltimaCompra =
                    _estoqueAppService.calcularCustoUltimaCompra(
                        codigoEmpresa
                        , item.nfi_qtde
                        , item.nfi_valorunitario
                        , _valorPisRateado
                        , _valorCofinsRateado
                        , _valorIcmsRateado
                        , _valorIpiRateado
                        , _valorDesconto
                        , _valorOutro
                        , _valorFreteItem
                        , _valorSeguro
                        , _valorIcmsSTRateado
                        , _valorFreteForaNotaItem
                        , _valorIcmsSTForaNotaItem
                        , _valorOutrasDespesasForaNotaItem
                        , _valorFCPSTRateado
                        , _regimeTributario
                        );


                    //Calcula Custo Médio
                    decimal _custoMedio =
                    _estoqueAppService.CalcularCustoMedio(
                        codigoEmpresa
                        , item.nfi_qtde
                        , item.nfi_valorunitario
                        , item.pro_id
                        , _valorPisRateado
                        , _valorCofinsRateado
                        , _valorIcmsRateado
                        , _valorIpiRateado
                        , notaF.loc_id
                        , item.prg_id
                        , _valorDesconto
                        , _valorOutro
                        , _valorFreteItem
                        , _valorSeguro
                        , _valorIcmsSTRateado
                        , _valorFreteForaNotaItem
                        , _valorIcmsSTForaNotaItem
                        , _valorOutrasDespesasForaNotaItem
                        , _valorFCPSTRateado
                        , _regimeTributario
                        );

                    //Calcula Custo Médio sem ICMS
                    decimal _custoSemICMS =
                    _estoqueAppService.calcularCustoSemICMS(
                        codigoEmpresa
                        , item.nfi_qtde
                        , item.nfi_valorunitario
                        , item.pro_id
                        , _valorPisRateado
                        , _valorCofinsRateado
                        , _valorIcmsRateado
                        , _valorIpiRateado
                        , notaF.loc_id
                        , item.prg_id
                        , _valorDesconto
                        , _valorOutro
                        , _valorFreteItem
                        , _valorSeguro
                        , _valorIcmsSTRateado
                        , _valorFreteForaNotaItem
                        , _valorIcmsSTForaNotaItem
                        , _valorOutrasDespesasForaNotaItem
                        , _valorFCPSTRateado
                        , _regimeTributario
                        );

                    //Calcula Custo Médio com ICMS
                    decimal _custoComICMS =
                    _estoqueAppService.calcularCustoComICMS(
                        codigoEmpresa
                        , item.nfi_qtde
                        , item.nfi_valorunitario
                        , item.pro_id
                        , _valorPisRateado
                        , _valorCofinsRateado
                        , _valorIcmsRateado
                        , _valorIpiRateado
                        , notaF.loc_id
                        , item.prg_id
                        , _valorDesconto
                        , _valorOutro
                        , _valorFreteItem
                        , _valorSeguro
                        , _valorIcmsSTRateado
                        , _valorFreteForaNotaItem
                        , _valorIcmsSTForaNotaItem
                        , _valorOutrasDespesasForaNotaItem
                        , _valorFCPSTRateado
                        , _regimeTributario
                        );

                    // Stock entry for this mapped product, valued with costs built from its own
                    // shares.
                    _produtoEstoqueNovo = _estoqueAppService.IncluirRegistroEntrada(notaF.loc_id, item.pro_id, item.nfi_qtde, null, null, notaF.ntf_numero, serie, _custoUltimaCompra, _custoMedio, _custoSemICMS, _custoComICMS, item.prg_id, item.nfi_custoinformado, null, true);                        

                    long? _cestFinal = null;
                    // The stored item carries this product's shares of the own charges and of the
                    // outside-the-note amounts, not the XML line totals.
                    NotaFiscalItem _notaFiscalItemAdd = new NotaFiscalItem(notaF.ntf_id, item.pro_id, item.prg_id, null, null, _produtoEstoqueNovo.pre_id, _cestXML, _item, itemXml.xEan, _ncmCompleto, "", _cfop, produto.ump_id, item.nfi_qtde, item.nfi_valorunitario, _valorFreteItem, _valorSeguro, _valorDesconto, _valorOutro, true, _det.prod.xPed, _det.prod.nItemPed, itemXml.xFci, _det.infAdProd, null, null, null, null, _valorFreteForaNotaItem, _valorIcmsSTForaNotaItem, _valorOutrasDespesasForaNotaItem, item.nfi_qtde, _det.prod.vUnTrib, _det.prod.uCom, null, _cestFinal);
                    _notaFiscalItemRepository.Inserir(_notaFiscalItemAdd);
                    _notaFiscalItemRepository.Salvar();

                    decimal _valorIcmsPart = 0;
                    decimal _valorIcmsSubsPart = 0;
                    decimal _valorIcmsSTRetidoPart = 0;
                    decimal _valorBCIcmsStRetido = 0;
                    if (_nfe.NFe.infNFe.emit.CRT == Domain.Enuns.CRT.RegimeNormal) //Regime normal
                    {
                        // The ICMS DTO is read again from the XML detail on every pass, because
                        // the previous pass overwrote its fields with that product's share. Each
                        // amount and its base are then split by weight, with the last product
                        // taking the difference. The base fields are read with .Value, so when an
                        // amount is positive its base must be present in the XML.
                        _dadosIcms = RetornaDadosIcmsItem(_det);
                        if (_dadosIcms.nig_valoricms != null && _dadosIcms.nig_valoricms > 0)
                        {
                            _valorIcmsPart = CalculaValorProporcional(_qtdeValorUnitario, _dadosIcms.nig_valoricms.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoIcms += _valorIcmsPart;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _icmsFaltando = _dadosIcms.nig_valoricms.Value - _totalAplicadoIcms;
                                _valorIcmsPart += _icmsFaltando;
                            }

                            decimal _valorBcIcms = CalculaValorProporcional(_qtdeValorUnitario, _dadosIcms.nig_valorbc.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoBcIcms += _valorBcIcms;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _bcIcmsFaltando = _dadosIcms.nig_valorbc.Value - _totalAplicadoBcIcms;
                                _valorBcIcms += _bcIcmsFaltando;
                            }

                            _dadosIcms.nig_valoricms = _valorIcmsPart;
                            _dadosIcms.nig_valorbc = _valorBcIcms;
                        }

                        if (_dadosIcms.nig_valoricmsst != null && _dadosIcms.nig_valoricmsst > 0)
                        {
                            _valorIcmsSubsPart = CalculaValorProporcional(_qtdeValorUnitario, _dadosIcms.nig_valoricmsst.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoIcmsSubs += _valorIcmsSubsPart;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _icmsSTFaltando = _dadosIcms.nig_valoricmsst.Value - _totalAplicadoIcmsSubs;
                                _valorIcmsSubsPart += _icmsSTFaltando;
                            }

                            decimal _valorBcIcmsST = CalculaValorProporcional(_qtdeValorUnitario, _dadosIcms.nig_valorbcst.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoBcIcmsSubs += _valorBcIcmsST;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _bcIcmsSTFaltando = _dadosIcms.nig_valorbcst.Value - _totalAplicadoBcIcmsSubs;
                                _valorBcIcmsST += _bcIcmsSTFaltando;
                            }
                            _dadosIcms.nig_valorbcst = _valorBcIcmsST;
                            _dadosIcms.nig_valoricmsst = _valorIcmsSubsPart;
                        }

                        // Retained ST and its base are split the same way and written back into
                        // the DTO before the row is stored.
                        if (_dadosIcms.nig_valoricmsstretido != null && _dadosIcms.nig_valoricmsstretido > 0)
                        {
                            _valorIcmsSTRetidoPart = CalculaValorProporcional(_qtdeValorUnitario, _dadosIcms.nig_valoricmsstretido.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoIcmsStRetido += _valorIcmsSTRetidoPart;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _icmsSTFaltando = _dadosIcms.nig_valoricmsstretido.Value - _totalAplicadoIcmsStRetido;
                                _valorIcmsSTRetidoPart += _icmsSTFaltando;
                            }

                            _valorBCIcmsStRetido = CalculaValorProporcional(_qtdeValorUnitario, _dadosIcms.nig_valorbcicmsstretido.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoBcIcmsStRetido += _valorBCIcmsStRetido;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _bcIcmsSTFaltando = _dadosIcms.nig_valorbcicmsstretido.Value - _totalAplicadoBcIcmsStRetido;
                                _valorBCIcmsStRetido += _bcIcmsSTFaltando;
                            }

                            _dadosIcms.nig_valorbcicmsstretido = _valorBCIcmsStRetido;
                            _dadosIcms.nig_valoricmsstretido = _valorIcmsSTRetidoPart;
                        }

                        IncluirNfItemIcmsCompra(_dadosIcms, _notaFiscalItemAdd);
                    }
                    else
                    {
                        // Simples detail: the SN credit, ST and retained-ST amounts are split and
                        // written back. Rates and the CSOSN are stored as read.
                        _dadosICMSSN = RetornaDadosCsosnItem(_det);

                        if (_dadosICMSSN.nis_valorcreditoicmssn != null && _dadosICMSSN.nis_valorcreditoicmssn > 0)
                        {
                            _valorIcmsPart = CalculaValorProporcional(_qtdeValorUnitario, _dadosICMSSN.nis_valorcreditoicmssn.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoIcms += _valorIcmsPart;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _icmsFaltando = _dadosICMSSN.nis_valorcreditoicmssn.Value - _totalAplicadoIcms;
                                _valorIcmsPart += _icmsFaltando;
                            }
                            _dadosICMSSN.nis_valorcreditoicmssn = _valorIcmsPart;
                        }

                        if (_dadosICMSSN.nis_valoricmsst != null && _dadosICMSSN.nis_valoricmsst > 0)
                        {
                            _valorIcmsSubsPart = CalculaValorProporcional(_qtdeValorUnitario, _dadosICMSSN.nis_valoricmsst.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoIcmsSubs += _valorIcmsSubsPart;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _icmsSTFaltando = _dadosICMSSN.nis_valoricmsst.Value - _totalAplicadoIcmsSubs;
                                _valorIcmsSubsPart += _icmsSTFaltando;
                            }

                            decimal _valorBcIcmsST = CalculaValorProporcional(_qtdeValorUnitario, _dadosICMSSN.nis_valorbcst.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoBcIcmsSubs += _valorBcIcmsST;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _bcIcmsSTFaltando = _dadosICMSSN.nis_valorbcst.Value - _totalAplicadoBcIcmsSubs;
                                _valorBcIcmsST += _bcIcmsSTFaltando;
                            }
                            _dadosICMSSN.nis_valorbcst = _valorBcIcmsST;
                            _dadosICMSSN.nis_valoricmsst = _valorIcmsSubsPart;
                        }

                        if (_dadosICMSSN.nis_valoricmsstretido != null && _dadosICMSSN.nis_valoricmsstretido > 0)
                        {
                            _valorIcmsSTRetidoPart = CalculaValorProporcional(_qtdeValorUnitario, _dadosICMSSN.nis_valoricmsstretido.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoIcmsStRetido += _valorIcmsSTRetidoPart;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _icmsSTFaltando = _dadosICMSSN.nis_valoricmsstretido.Value - _totalAplicadoIcmsStRetido;
                                _valorIcmsSTRetidoPart += _icmsSTFaltando;
                            }

                            _valorBCIcmsStRetido = CalculaValorProporcional(_qtdeValorUnitario, _dadosICMSSN.nis_valorbcstretido.Value, itemXml.xValorTotalProduto);
                            _totalAplicadoBcIcmsStRetido += _valorBCIcmsStRetido;
                            if (_itemSistema == itemXml.dadosItensSistema.Count())
                            {
                                decimal _icmsSTFaltando = _dadosICMSSN.nis_valorbcstretido.Value - _totalAplicadoBcIcmsStRetido;
                                _valorBCIcmsStRetido += _icmsSTFaltando;
                            }

                            _dadosICMSSN.nis_valorbcstretido = _valorBCIcmsStRetido;
                            _dadosICMSSN.nis_valoricmsstretido = _valorIcmsSTRetidoPart;
                        }
                        IncluirNfItemIcmsSimplesCompra(_dadosICMSSN, _notaFiscalItemAdd);
                    }

                    IncluirNfItemPisCofinsCompra(_dadosPisCofins, _notaFiscalItemAdd);

                    // IPI is re-read and split like ICMS. A detail with no IPI value keeps the
                    // values as read. No IPI row is written when the XML has no IPI CST.
                    _dadosIpi = RetornaDadosIPIItem(_det);
                    if (_dadosIpi.npi_valoripi != null && _dadosIpi.npi_valoripi > 0)
                    {
                        decimal _valorIpiPart = CalculaValorProporcional(_qtdeValorUnitario, _dadosIpi.npi_valoripi.Value, itemXml.xValorTotalProduto);
                        _totalAplicadoIpi += _valorIpiPart;
                        if (_itemSistema == itemXml.dadosItensSistema.Count())
                        {
                            decimal _ipiFaltando = _dadosIpi.npi_valoripi.Value - _totalAplicadoIpi;
                            _valorIpiPart += _ipiFaltando;
                        }

                        decimal _valorBcIpiPart = CalculaValorProporcional(_qtdeValorUnitario, _dadosIpi.npi_valorbcipi.Value, itemXml.xValorTotalProduto);
                        _totalAplicadoBcIpi += _valorBcIpiPart;
                        if (_itemSistema == itemXml.dadosItensSistema.Count())
                        {
                            decimal _bcIpiFaltando = _dadosIpi.npi_valorbcipi.Value - _totalAplicadoBcIpi;
                            _valorBcIpiPart += _bcIpiFaltando;
                        }

                        _dadosIpi.npi_valorbcipi = _valorBcIpiPart;
                        _dadosIpi.npi_valoripi = _valorIpiPart;
                    }
                    IncluirNfItemIPICompra(_dadosIpi, _notaFiscalItemAdd);


                    _fornecedorProdutoAppService.Incluir(fornecedor.for_id, _notaFiscalItemAdd.pro_id.Value,
                    _det.prod.cProd, _det.prod.xProd, _notaFiscalItemAdd.prg_id);



                    // _item keeps counting across XML lines, so sequence numbers stay distinct
                    // within the note, while _itemSistema restarts for each XML line.
                    _item++;
                    _itemSistema++;
                }
                
                #endregion

                _itemXml++;
            }
        }
        /// <summary>
        /// Copies the PIS and COFINS groups of an NF-e detail into one DTO by testing the exact
        /// runtime type of each group; a type not listed fills nothing. The CST text is the enum
        /// name from a fixed offset onward: the fourth character for PIS, the seventh for COFINS.
        /// The non-taxed types carry only the CST, and the quantity-based types only the CST and
        /// the value, leaving the base and rate null.
        /// </summary>
        private PisCofinsDTO RetornaDadosPisCofinsItem(Domain.Entities.NFe.Informacoes.Detalhe.det item)
        {
            PisCofinsDTO _dadosImposto = new PisCofinsDTO();

            if (item.imposto.PIS.TipoPIS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISAliq))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISAliq _pis = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISAliq)item.imposto.PIS.TipoPIS;
                _dadosImposto.nps_cstpis = _pis.CST.ToString().Substring(3);
                _dadosImposto.nps_percpis = _pis.pPIS;
                _dadosImposto.nps_valorbcpis = _pis.vBC;
                _dadosImposto.nps_valorpis = _pis.vPIS;
            }

            if (item.imposto.PIS.TipoPIS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISNT))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISNT _pis = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISNT)item.imposto.PIS.TipoPIS;
                _dadosImposto.nps_cstpis = _pis.CST.ToString().Substring(3);                                
            }

            if (item.imposto.PIS.TipoPIS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISOutr))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISOutr _pis = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISOutr)item.imposto.PIS.TipoPIS;
                _dadosImposto.nps_cstpis = _pis.CST.ToString().Substring(3);
                _dadosImposto.nps_percpis = _pis.pPIS;
                _dadosImposto.nps_valorbcpis = _pis.vBC;
                _dadosImposto.nps_valorpis = _pis.vPIS;
            }

            if (item.imposto.PIS.TipoPIS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISQtde))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISQtde _pis = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISQtde)item.imposto.PIS.TipoPIS;
                _dadosImposto.nps_cstpis = _pis.CST.ToString().Substring(3);
                _dadosImposto.nps_valorpis = _pis.vPIS;
            }

            if (item.imposto.COFINS.TipoCOFINS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSAliq))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSAliq _cofins = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSAliq)item.imposto.COFINS.TipoCOFINS;
                _dadosImposto.nco_cstcofins = _cofins.CST.ToString().Substring(6);
                _dadosImposto.nco_perccofins = _cofins.pCOFINS;
                _dadosImposto.nco_valorbccofins = _cofins.vBC;
                _dadosImposto.nco_valorcofins = _cofins.vCOFINS;
            }

            if (item.imposto.COFINS.TipoCOFINS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSNT))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSNT _cofins = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSNT)item.imposto.COFINS.TipoCOFINS;
                _dadosImposto.nco_cstcofins = _cofins.CST.ToString().Substring(6);                
            }

            if (item.imposto.COFINS.TipoCOFINS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSOutr))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSOutr _cofins = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSOutr)item.imposto.COFINS.TipoCOFINS;
                _dadosImposto.nco_cstcofins = _cofins.CST.ToString().Substring(6);
                _dadosImposto.nco_perccofins = _cofins.pCOFINS;
                // The COFINS "Outr" group stores a missing base as zero.
                _dadosImposto.nco_valorbccofins = (_cofins.vBC ?? decimal.Zero);
                _dadosImposto.nco_valorcofins = _cofins.vCOFINS;
            }

            if (item.imposto.COFINS.TipoCOFINS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSQtde))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSQtde _cofins = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSQtde)item.imposto.COFINS.TipoCOFINS;
                _dadosImposto.nco_cstcofins = _cofins.CST.ToString().Substring(6);
                _dadosImposto.nco_valorcofins = _cofins.vCOFINS;
            }
            return _dadosImposto;
        }
        /// <summary>
        /// Copies the IPI group of an NF-e detail. Without an IPI group the DTO stays empty. With a
        /// type other than IPINT or IPITrib the CST stays null. In both cases
        /// IncluirNfItemIPICompra writes no IPI row. Whenever the group exists, the producer CNPJ,
        /// enquadramento code and seal data are copied.
        /// </summary>
        private IpiDTO RetornaDadosIPIItem(Domain.Entities.NFe.Informacoes.Detalhe.det item)
        {
            IpiDTO _dadosImposto = new IpiDTO();

            if (item.imposto.IPI != null)
            {
                if (item.imposto.IPI.CNPJProd != null)
                {
                    _dadosImposto.npi_cnpjprodutor = item.imposto.IPI.CNPJProd;
                }
                _dadosImposto.npi_codigoenquadramento = item.imposto.IPI.cEnq.ToString();
                _dadosImposto.npi_codigoselocontrole = item.imposto.IPI.cSelo;
                _dadosImposto.npi_qtdeselos = item.imposto.IPI.qSelo;

                if (item.imposto.IPI.TipoIPI.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPINT))
                {
                    Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPINT _ipiNT = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPINT)item.imposto.IPI.TipoIPI;
                    _dadosImposto.npi_cstipi = _ipiNT.CST.ToString().Substring(3);
                }

                if (item.imposto.IPI.TipoIPI.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPITrib))
                {
                    Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPITrib _ipiTributavel = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPITrib)item.imposto.IPI.TipoIPI;
                    _dadosImposto.npi_cstipi = _ipiTributavel.CST.ToString().Substring(3);
                    _dadosImposto.npi_percaliquotaipi = _ipiTributavel.pIPI;
                    _dadosImposto.npi_valorbcipi = _ipiTributavel.vBC;
                    _dadosImposto.npi_valoripi = _ipiTributavel.vIPI;
                }
            }
            return _dadosImposto;
        }
        /// <summary>
        /// Copies the normal-regime ICMS group of an NF-e detail by exact runtime type, one branch
        /// per CST group. Each branch sets the CST text and the fields that group carries, and
        /// fields the group lacks stay null. Any type not listed leaves an empty DTO.
        /// </summary>
        private IcmsDTO RetornaDadosIcmsItem(Domain.Entities.NFe.Informacoes.Detalhe.det item)
        {
            IcmsDTO _dadosImposto = new IcmsDTO();

            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS00))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS00 _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS00)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "00";
                _dadosImposto.nig_modalidadebc = (int)_icmsNormal.modBC;
                _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                _dadosImposto.nig_percicms = _icmsNormal.pICMS;
                _dadosImposto.nig_valorbc = _icmsNormal.vBC;
                _dadosImposto.nig_valoricms = _icmsNormal.vICMS;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS10))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS10 _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS10)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "10";
                _dadosImposto.nig_modalidadebc = (int)_icmsNormal.modBC;
                _dadosImposto.nig_modalidadebcst = (int)_icmsNormal.modBCST;
                _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                _dadosImposto.nig_percicms = _icmsNormal.pICMS;
                _dadosImposto.nig_percicmsst = _icmsNormal.pICMSST;
                _dadosImposto.nig_percmvast = _icmsNormal.pMVAST;
                _dadosImposto.nig_percreducaobcst = _icmsNormal.pRedBCST;
                _dadosImposto.nig_valorbc = _icmsNormal.vBC;
                _dadosImposto.nig_valorbcst = _icmsNormal.vBCST;
                _dadosImposto.nig_valoricms = _icmsNormal.vICMS;
                _dadosImposto.nig_valoricmsst = _icmsNormal.vICMSST;
				_dadosImposto.valorfcpst = _icmsNormal.vFCPST;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS20))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS20 _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS20)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "20";
                _dadosImposto.nig_percicms = _icmsNormal.pICMS;
                _dadosImposto.nig_valorbc = _icmsNormal.vBC;
                _dadosImposto.nig_valoricms = _icmsNormal.vICMS;
                _dadosImposto.nig_percreducaobc = _icmsNormal.pRedBC;
                _dadosImposto.nig_valoricmsdesonerado = _icmsNormal.vICMSDeson;
                _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                _dadosImposto.nig_motivodesoneracao = (_icmsNormal.motDesICMS != null) ? ((int?)_icmsNormal.motDesICMS) : null;
                _dadosImposto.nig_modalidadebc = (int)_icmsNormal.modBC;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS30))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS30 _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS30)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "30";
                _dadosImposto.nig_modalidadebcst = (int)_icmsNormal.modBCST;
                _dadosImposto.nig_motivodesoneracao = (_icmsNormal.motDesICMS != null) ? ((int?)_icmsNormal.motDesICMS) : null;
                _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                _dadosImposto.nig_percicmsst = _icmsNormal.pICMSST;
                _dadosImposto.nig_percmvast = _icmsNormal.pMVAST;
                _dadosImposto.nig_percreducaobcst = _icmsNormal.pRedBCST;
                _dadosImposto.nig_valorbcst = _icmsNormal.vBCST;
                _dadosImposto.nig_valoricmsdesonerado = _icmsNormal.vICMSDeson;
                _dadosImposto.nig_valoricmsst = _icmsNormal.vICMSST;
				_dadosImposto.valorfcpst = _icmsNormal.vFCPST;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS40))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS40 _icmsIsento = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS40)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "40";
                _dadosImposto.nig_motivodesoneracao = (_icmsIsento.motDesICMS != null) ? ((int?)_icmsIsento.motDesICMS) : null;
                _dadosImposto.nig_origemmercadoria = (int)_icmsIsento.orig;
                _dadosImposto.nig_valoricmsdesonerado = _icmsIsento.vICMSDeson;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS51))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS51 _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS51)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "51";
                _dadosImposto.nig_modalidadebc = (_icmsNormal.modBC != null) ? ((int?)_icmsNormal.modBC) : null;
                _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                _dadosImposto.nig_percicmsdiferimento = _icmsNormal.pDif;
                _dadosImposto.nig_percicms = _icmsNormal.pICMS;
                _dadosImposto.nig_percreducaobc = _icmsNormal.pRedBC;
                _dadosImposto.nig_valorbc = _icmsNormal.vBC;
                _dadosImposto.nig_valoricms = _icmsNormal.vICMS;
                _dadosImposto.nig_valoricmsdiferimento = _icmsNormal.vICMSDif;
                _dadosImposto.nig_valoricmsoperacao = _icmsNormal.vICMSOp;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS60))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS60 _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS60)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "60";
                _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                _dadosImposto.nig_valorbcicmsstretido = _icmsNormal.vBCSTRet;
                _dadosImposto.nig_valoricmsstretido = _icmsNormal.vICMSSTRet;
                _dadosImposto.nis_aliquotaicmsstretido = _icmsNormal.pST;
                _dadosImposto.nig_valoricmssubstituto = _icmsNormal.vICMSSubstituto;
				_dadosImposto.valorfcpst = _icmsNormal.vFCPSTRet;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSST))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSST _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSST)item.imposto.ICMS.TipoICMS;

                // The generic ICMSST group is read only when its CST is 60, and then the same
                // fields as ICMS60 are copied, apart from the FCP ST amount.
                if (_icmsNormal.CST == Domain.Enuns.Csticms.Cst60)
                {
                    _dadosImposto.nig_cst = "60";
                    _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                    _dadosImposto.nig_valorbcicmsstretido = _icmsNormal.vBCSTRet;
                    _dadosImposto.nig_valoricmsstretido = _icmsNormal.vICMSSTRet;
                    _dadosImposto.nis_aliquotaicmsstretido = _icmsNormal.pST;
                    _dadosImposto.nig_valoricmssubstituto = _icmsNormal.vICMSSubstituto;

                }
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS70))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS70 _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS70)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "70";
                _dadosImposto.nig_modalidadebc = (int)_icmsNormal.modBC;
                _dadosImposto.nig_modalidadebcst = (int)_icmsNormal.modBCST;
                _dadosImposto.nig_motivodesoneracao = ((int?)_icmsNormal.motDesICMS);
                _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                _dadosImposto.nig_percicms = _icmsNormal.pICMS;
                _dadosImposto.nig_percicmsst = _icmsNormal.pICMSST;
                _dadosImposto.nig_percmvast = _icmsNormal.pMVAST;
                _dadosImposto.nig_percreducaobc = _icmsNormal.pRedBC;
                _dadosImposto.nig_percreducaobcst = _icmsNormal.pRedBCST;
                _dadosImposto.nig_valorbc = _icmsNormal.vBC;
                _dadosImposto.nig_valorbcst = _icmsNormal.vBCST;
                _dadosImposto.nig_valoricms = _icmsNormal.vICMS;
                _dadosImposto.nig_valoricmsdesonerado = _icmsNormal.vICMSDeson;
                _dadosImposto.nig_valoricmsst = _icmsNormal.vICMSST;
				_dadosImposto.valorfcpst = _icmsNormal.vFCPST;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS90))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS90 _icmsNormal = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS90)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nig_cst = "90";
                _dadosImposto.nig_modalidadebc = (_icmsNormal.modBC != null) ? ((int?)_icmsNormal.modBC) : null;
                _dadosImposto.nig_modalidadebcst = (_icmsNormal.modBCST != null) ? ((int?)_icmsNormal.modBCST) : null;
                _dadosImposto.nig_motivodesoneracao = ((int?)_icmsNormal.motDesICMS);
                _dadosImposto.nig_origemmercadoria = (int)_icmsNormal.orig;
                _dadosImposto.nig_percicms = _icmsNormal.pICMS;
                _dadosImposto.nig_percicmsst = _icmsNormal.pICMSST;
                _dadosImposto.nig_percmvast = _icmsNormal.pMVAST;
                _dadosImposto.nig_percreducaobc = _icmsNormal.pRedBC;
                _dadosImposto.nig_percreducaobcst = _icmsNormal.pRedBCST;
                _dadosImposto.nig_valorbc = _icmsNormal.vBC;
                _dadosImposto.nig_valorbcst = _icmsNormal.vBCST;
                _dadosImposto.nig_valoricms = _icmsNormal.vICMS;
                _dadosImposto.nig_valoricmsdesonerado = _icmsNormal.vICMSDeson;
                _dadosImposto.nig_valoricmsst = _icmsNormal.vICMSST;
				_dadosImposto.valorfcpst = _icmsNormal.vFCPST;
            }

            return _dadosImposto;
        }
        /// <summary>
        /// Simples Nacional counterpart of RetornaDadosIcmsItem, covering CSOSN groups 101, 102,
        /// 201, 202, 500 and 900. The CSOSN text is the enum name from its sixth character onward.
        /// Group 500 supplies the retained-ST figures, and 900 is the only group carrying an
        /// own-ICMS base and value.
        /// </summary>
        private CsosnDTO RetornaDadosCsosnItem(Domain.Entities.NFe.Informacoes.Detalhe.det item)
        {
            CsosnDTO _dadosImposto = new CsosnDTO();

            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN101))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN101 _icms = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN101)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nis_csosn = _icms.CSOSN.ToString().Substring(5);
                _dadosImposto.nis_origemmercadoria = (int)_icms.orig;
                _dadosImposto.nis_perccreditosn = _icms.pCredSN;
                _dadosImposto.nis_valorcreditoicmssn = _icms.vCredICMSSN;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN102))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN102 _icms = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN102)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nis_csosn = _icms.CSOSN.ToString().Substring(5);
                _dadosImposto.nis_origemmercadoria = (int)_icms.orig;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN201))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN201 _icms = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN201)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nis_csosn = _icms.CSOSN.ToString().Substring(5);
                _dadosImposto.nis_modalidadebcst = (int)_icms.modBCST;
                _dadosImposto.nis_origemmercadoria = (int)_icms.orig;
                _dadosImposto.nis_perccreditosn = _icms.pCredSN;
                _dadosImposto.nis_percicmsst = _icms.pICMSST;
                _dadosImposto.nis_percmvast = _icms.pMVAST;
                _dadosImposto.nis_percreducaobcst = _icms.pRedBCST;
                _dadosImposto.nis_valorbcst = _icms.vBCST;
                _dadosImposto.nis_valorcreditoicmssn = _icms.vCredICMSSN;
                _dadosImposto.nis_valoricmsst = _icms.vICMSST;
				_dadosImposto.valorfcpst = _icms.vFCPST;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN202))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN202 _icms = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN202)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nis_csosn = _icms.CSOSN.ToString().Substring(5);
                _dadosImposto.nis_modalidadebcst = (int)_icms.modBCST;
                _dadosImposto.nis_origemmercadoria = (int)_icms.orig;
                _dadosImposto.nis_percicmsst = _icms.pICMSST;
                _dadosImposto.nis_percmvast = _icms.pMVAST;
                _dadosImposto.nis_percreducaobcst = _icms.pRedBCST;
                _dadosImposto.nis_valorbcst = _icms.vBCST;
                _dadosImposto.nis_valoricmsst = _icms.vICMSST;
				_dadosImposto.valorfcpst = _icms.vFCPST;
            }
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN500))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN500 _icms = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN500)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nis_csosn = _icms.CSOSN.ToString().Substring(5);
                _dadosImposto.nis_origemmercadoria = (int)_icms.orig;
                _dadosImposto.nis_valorbcstretido = _icms.vBCSTRet;
                _dadosImposto.nis_valoricmsstretido = _icms.vICMSSTRet;
                _dadosImposto.nis_aliquotaicmsstretido = _icms.pST;
                _dadosImposto.nis_valoricmssubstituto = _icms.vICMSSubstituto;
				_dadosImposto.valorfcpst = _icms.vFCPSTRet;
			}
            else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN900))
            {
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN900 _icms = (Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN900)item.imposto.ICMS.TipoICMS;

                _dadosImposto.nis_csosn = _icms.CSOSN.ToString().Substring(5);
                _dadosImposto.nis_modalidadebc = (_icms.modBC != null) ? ((int?)_icms.modBC) : null;
                _dadosImposto.nis_modalidadebcst = (_icms.modBCST != null) ? ((int?)_icms.modBCST) : null;
                _dadosImposto.nis_origemmercadoria = (int)_icms.orig;
                _dadosImposto.nis_perccreditosn = _icms.pCredSN;
                _dadosImposto.nis_percicms = _icms.pICMS;
                _dadosImposto.nis_percicmsst = _icms.pICMSST;
                _dadosImposto.nis_percmvast = _icms.pMVAST;
                _dadosImposto.nis_percreducaobcicms = _icms.pRedBC;
                _dadosImposto.nis_percreducaobcst = _icms.pRedBCST;
                _dadosImposto.nis_valorbcicms = _icms.vBC;
                _dadosImposto.nis_valorbcst = _icms.vBCST;
                _dadosImposto.nis_valorcreditoicmssn = _icms.vCredICMSSN;
                _dadosImposto.nis_valoricms = _icms.vICMS;
                _dadosImposto.nis_valoricmsst = _icms.vICMSST;
				_dadosImposto.valorfcpst = _icms.vFCPST;
            }

            return _dadosImposto;
        }
        /// <summary>
        /// Proportional share: part x amount / whole, rounded to 2 places by ValorHelper. Example:
        /// 300.00 of 1000.00 with 50.00 to split gives 15.00. A zero whole makes the decimal
        /// division throw DivideByZeroException. The callers here invoke it only when the amount to
        /// split is positive.
        /// </summary>
        private decimal CalculaValorProporcional(Decimal valorUnitario, decimal valorRatear, decimal valorTotal)
        {
            return ValorHelper.Arredondar((valorUnitario * valorRatear / valorTotal), 2);
        }
        /// <summary>
        /// Stores an NfItemIcms built from the ICMS DTO, either as read from the XML or as split
        /// among mapped products. A null ST modality or desoneration reason stays null through the
        /// nullable enum casts instead of becoming an enum zero.
        /// </summary>
        private void IncluirNfItemIcmsCompra(IcmsDTO dadosICMS, NotaFiscalItem notaFiscalItem)
        {
            NfItemIcmsRepository _nfItemIcmsRepository = new NfItemIcmsRepository(_contexto);

            NfItemIcms _nfItemIcms =
                new NfItemIcms(
                        notaFiscalItem.nfi_id,
                        (OrigemMercadoria)dadosICMS.nig_origemmercadoria,
                        dadosICMS.nig_cst,
                        Domain.Enuns.ModalidadeBaseCalculo.ValorOperacao,
                        dadosICMS.nig_valorbc,
                        dadosICMS.nig_percicms,
                        dadosICMS.nig_valoricms,
                        ((dadosICMS.nig_modalidadebcst == null) ? (Domain.Enuns.ModalidadeBaseCalculoST?)null : (Domain.Enuns.ModalidadeBaseCalculoST?)dadosICMS.nig_modalidadebcst),
                        dadosICMS.nig_percmvast,
                        dadosICMS.nig_percreducaobcst,
                        dadosICMS.nig_valorbcst,
                        dadosICMS.nig_percicmsst,
                        dadosICMS.nig_valoricmsst,
                        dadosICMS.nig_percreducaobc,
                        dadosICMS.nig_valoricmsdesonerado,
                        ((dadosICMS.nig_motivodesoneracao == null) ? (Domain.Enuns.MotivoDesoneracao?)null : (Domain.Enuns.MotivoDesoneracao?)dadosICMS.nig_motivodesoneracao),
                        dadosICMS.nig_valorbc,
                        dadosICMS.nig_percicmsdiferimento,
                        dadosICMS.nig_valoricmsdiferimento,
                        dadosICMS.nig_valorbcicmsstretido,
                        dadosICMS.nig_valoricmsstretido,
                        dadosICMS.nig_aliquotaicmsstretido,
                        dadosICMS.nig_valoricmssubstituto
                    );


            _nfItemIcmsRepository.Inserir(_nfItemIcms);
            _nfItemIcmsRepository.Salvar();
        }

        /// <summary>
        /// Stores an NfItemIcmsSimples built from the CSOSN DTO, with ValorOperacao as the base
        /// modality. A null ST modality is kept null by the nullable cast.
        /// </summary>
        private void IncluirNfItemIcmsSimplesCompra(CsosnDTO dadosICMS, NotaFiscalItem notaFiscalItem)
        {

            NfItemIcmsSimples _nfItemIcmsSimples =
                new NfItemIcmsSimples(
                        notaFiscalItem.nfi_id,
                        (OrigemMercadoria)dadosICMS.nis_origemmercadoria,
                        dadosICMS.nis_csosn,
                        dadosICMS.nis_percicms,
                        dadosICMS.nis_valoricms,
                        ((dadosICMS.nis_modalidadebcst == null) ? (Domain.Enuns.ModalidadeBaseCalculoST?)null : (Domain.Enuns.ModalidadeBaseCalculoST?)dadosICMS.nis_modalidadebcst),
                        dadosICMS.nis_percmvast,
                        dadosICMS.nis_percreducaobcst,
                        dadosICMS.nis_valorbcst,
                        dadosICMS.nis_percicmsst,
                        dadosICMS.nis_valoricmsst,
                        dadosICMS.nis_valoricmsstretido,
                        dadosICMS.nis_valorbcstretido,
                        ModalidadeBaseCalculo.ValorOperacao,
                        dadosICMS.nis_valorbcicms,
                        dadosICMS.nis_percreducaobcicms,
                        dadosICMS.nis_percicms,
                        dadosICMS.nis_valoricms,
                        dadosICMS.nis_aliquotaicmsstretido,
                        dadosICMS.nis_valoricmssubstituto
                    );

            NfItemIcmsSimplesRepository _nfItemIcmsSimplesRepository = new NfItemIcmsSimplesRepository(_contexto);
            _nfItemIcmsSimplesRepository.Inserir(_nfItemIcmsSimples);
            _nfItemIcmsSimplesRepository.Salvar();
        }

        /// <summary>
        /// Always writes one PIS row and one COFINS row. When the XML detail had no matching group,
        /// the CST and amounts are null.
        /// </summary>
        private void IncluirNfItemPisCofinsCompra(PisCofinsDTO dadosPisCofins, NotaFiscalItem notaFiscalItem)
        {
            NfItemPis _nfItemPis = new NfItemPis(notaFiscalItem.nfi_id, dadosPisCofins.nps_cstpis, dadosPisCofins.nps_valorbcpis, dadosPisCofins.nps_percpis, dadosPisCofins.nps_valorpis, 0, 0);

            NfItemPisRepository _nfItemPisRepository = new NfItemPisRepository(_contexto);
            _nfItemPisRepository.Inserir(_nfItemPis);
            _nfItemPisRepository.Salvar();

            NfItemCofins _nfCofins = new NfItemCofins(notaFiscalItem.nfi_id, dadosPisCofins.nco_cstcofins, dadosPisCofins.nco_valorbccofins, dadosPisCofins.nco_perccofins, dadosPisCofins.nco_valorcofins, 0, 0);

            NfItemCofinsRepository _nfItemCofinsRepository = new NfItemCofinsRepository(_contexto);
            _nfItemCofinsRepository.Inserir(_nfCofins);
            _nfItemCofinsRepository.Salvar();
        }
        private void IncluirNfItemIPICompra(IpiDTO dadosIpi, NotaFiscalItem notaFiscalItem)
        {
            // A row is written only when the XML gave an IPI CST.
            if (dadosIpi.npi_cstipi != null)
            {
                CNPJ _cnpjProdutor = new CNPJ("");
                try
                {
                    // If the CNPJ constructor throws for the producer value, the catch keeps the
                    // same placeholder built before the try, so the IPI row is still written.
                    _cnpjProdutor = new CNPJ(dadosIpi.npi_cnpjprodutor);
                }
                catch (Exception)
                {
                    _cnpjProdutor = new CNPJ("");
                }

                NfItemIpi _nfItemIpi = new NfItemIpi(notaFiscalItem.nfi_id, "", _cnpjProdutor, dadosIpi.npi_codigoselocontrole, dadosIpi.npi_qtdeselos, dadosIpi.npi_cstipi, dadosIpi.npi_valorbcipi, dadosIpi.npi_percaliquotaipi, notaFiscalItem.nfi_qtde, notaFiscalItem.nfi_valorunitario, dadosIpi.npi_valoripi, dadosIpi.npi_codigoenquadramento);

                NfItemIpiRepository _nfItemIpiRepository = new NfItemIpiRepository(_contexto);
                _nfItemIpiRepository.Inserir(_nfItemIpi);
                _nfItemIpiRepository.Salvar();
            }
        }

        /// <summary>
        /// Checks one XML line against its mapped products. The sum of quantity x informed cost,
        /// rounded to cents away from zero, must equal the line's xValorTotalProduto exactly.
        /// </summary>
        private bool ValidarValorTotal(Domain.DTO.API.NotaFiscalEntradaXML.ItensNotaEntradaDTO itemXml)
        {
            decimal _itemTotalXML = itemXml.xValorTotalProduto;
            decimal _itemTotalSistema = 0;
            foreach (Domain.DTO.API.NotaFiscalEntradaXML.ItensSistemaDTO item in itemXml.dadosItensSistema.ToList())
            {
                _itemTotalSistema += (item.nfi_qtde * item.nfi_custoinformado);
            }
            // Any difference, above or below, returns false. Example: 3 x 3.333 = 9.999 rounds to
            // 10.00 and passes against 10.00, while a sum of 9.98 fails.
            if (Math.Round(_itemTotalSistema, 2, MidpointRounding.AwayFromZero) != _itemTotalXML)
            {
                return false;
            }

            return true;
        }
    }
}
