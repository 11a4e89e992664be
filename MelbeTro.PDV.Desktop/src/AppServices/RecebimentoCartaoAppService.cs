/*
 * Records card receipts (RecebimentoCartao rows) for the open cash session in the local database,
 * deletes them, and builds JSON reports from them. Each write method first reads the terminal's
 * PDV data and the open cash-session id. It then builds one receipt per instalment from one of
 * three sources: a dynamic key-value list, a typed DTO list, or the stored terminal payment. Each
 * receipt is saved through the shared repositorio field. When a terminal payment drives the write,
 * the acquirer and the company card brand are found, or created when missing, before any receipt
 * is built, because every receipt needs the brand id. Deletion removes instalment links before
 * their receipt, and the head office variant also queues a deletion request for each receipt,
 * while the two report methods run raw SQL scoped to the open session and serialise the rows with
 * Json.NET.
 */
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Holds no state except repositorio, and each method creates the other app services it needs
    /// on every call, so no method depends on another having run first, apart from
    /// ExcluirPdvEMelbetro calling AtualizarRccId itself.
    /// </summary>
    public class RecebimentoCartaoAppService
    {
        #region 'Propriedades'

        /// <summary>
        /// Created with the instance and used by every insert and delete of RecebimentoCartao in
        /// this class, while instalment links, report queries and the download each open their own
        /// BancoDados.
        /// </summary>
        RepositorioBase<RecebimentoCartao> repositorio = new RepositorioBase<RecebimentoCartao>(new MelbeTro.Data.Local.BancoDados());

        #endregion

        #region 'Métodos Públicos'

        /// <summary>
        /// Saves one RecebimentoCartao per item of an invoice's card list, linked to both the local
        /// and head office invoice and payment ids. Each item must have bce_id,
        /// rcc_parcelarecebimento, rcc_valor, rcc_nsu and rcc_previsaorecebimento, or the dynamic
        /// casts throw. An empty list saves nothing.
        /// </summary>
        public void IncluirRecebimentoNFCe(dynamic listaRecebimentoCartao, int? notaFiscalId, long? ntf_id, int? notaFiscalFormaPgtoId, long? nfp_id, long fpg_id, long? cpg_id)
        {
            var _pdvAppService = new PdvAppService();
            // pdv.loc_id is the second argument of every receipt built below, so all rows from
            // this call carry the same location id.
            var pdv = _pdvAppService.RetornaDadosPdv();

            var _consultaControleAppService = new ControleCaixaAppService();
            // The cast throws when no cash session is open, so no receipt can be recorded outside
            // an open session.
            var _controleCaixaId = (int)_consultaControleAppService.ListaControleCaixaAberto();

            // Each item yields one receipt, and its values are cast straight to long, int, decimal
            // and string, so an item whose key holds another type throws on that item after the
            // items before it have already gone through repositorio.Incluir.
            foreach (var item in listaRecebimentoCartao)
            {
                // Convert.ToDateTime parses text by the machine's current culture, so a date such
                // as 05/06 is read as day-month or month-day depending on the regional settings of
                // the terminal.
                DateTime _rcc_previsaorecebimento = Convert.ToDateTime(item["rcc_previsaorecebimento"]);

                // This call passes fifteen arguments, with no launch date and no acquirer. Both
                // invoice ids and both payment-row ids go in as received. The flag after the
                // forecast date is false, as it is for every receipt built in this class.
                var rec = new RecebimentoCartao(
                                                null,
                                                pdv.loc_id,
                                                ntf_id,
                                                notaFiscalId,
                                                (long)item["bce_id"],
                                                (int)item["rcc_parcelarecebimento"],
                                                (decimal)item["rcc_valor"],
                                                (string)item["rcc_nsu"],
                                                _rcc_previsaorecebimento,
                                                false,
                                                nfp_id,
                                                notaFiscalFormaPgtoId,
                                                _controleCaixaId,
                                                fpg_id,
                                                cpg_id
                                               );
                // Each item is inserted inside the loop, one call per receipt, with no list kept
                // or returned to the caller.
                repositorio.Incluir(rec);
            }
        }

        /// <summary>
        /// Records a card-terminal payment by resolving the acquirer and the card brand, creating
        /// each one if it is missing, and then saving receipts according to the payment type.
        /// </summary>
        public void IncluirRecebimentoIntegracaoPagto(int? notaFiscalId, int? notaFiscalFormaPgtoId, dynamic dadosPagto, long fpg_id, long? cpg_id)
        {
            var _pdvAppService = new PdvAppService();
            var pdv = _pdvAppService.RetornaDadosPdv();

            var _consultaControleAppService = new ControleCaixaAppService();
            // As in IncluirRecebimentoNFCe, this cast throws when no session is open, before any
            // lookup or insert below runs.
            var _controleCaixaId = (int)_consultaControleAppService.ListaControleCaixaAberto();

            // TryGetValue leaves parcelas and integrapgto null when the key is absent. Using
            // parcelas then fails only on the branches that iterate it, and integrapgto.id fails
            // straight away.
            dynamic parcelas;
            ((IDictionary<string, object>)dadosPagto).TryGetValue("parcelas", out parcelas);

            dynamic integrapgto;
            ((IDictionary<string, object>)dadosPagto).TryGetValue("integrapgto", out integrapgto);

            // The stored terminal payment is read once here, and everything after it (acquirer,
            // brand, authorization, type and submethod) comes from that one object.
            IntegraPagtoAppService _integraPagtoAppService = new IntegraPagtoAppService();

            // Every brand, acquirer and value below comes from the stored terminal payment, not
            // from dadosPagto.
            IntegraPagto pagtoIntegrado = _integraPagtoAppService.BuscaPagamento(integrapgto["id"]);

            AdquirenteCartaoAppService _adquirenteCartaoAppService = new AdquirenteCartaoAppService();

            // Looks up the acquirer by name and CNPJ and creates it on first use, so later
            // payments through the same acquirer reuse one row.
            AdquirenteCartao adquirenteCartao = _adquirenteCartaoAppService.Buscar(pagtoIntegrado.imp_adquirinte, pagtoIntegrado.imp_cnpjadquirente);
            if (adquirenteCartao == null)
            {
                // The object returned by Incluir takes the place of the empty lookup result from
                // here on: its adq_id and Id are copied onto each receipt, and its adq_cnpj feeds
                // brand creation below.
                adquirenteCartao = _adquirenteCartaoAppService.Incluir(pagtoIntegrado.imp_adquirinte, pagtoIntegrado.imp_cnpjadquirente);
            }

            BandeiraCartaoEmpresaAppService _bandeiraCartaoEmpresaAppService = new BandeiraCartaoEmpresaAppService();
            // Company brands are listed by the brand text stored on the terminal payment, and when
            // several match, the first in the returned order is the one whose bce_id every receipt
            // gets.
            var bandeiraEmpresa = _bandeiraCartaoEmpresaAppService.Listar(pagtoIntegrado.imp_bandeiracartao);
            // bce_id must be resolved before the loops below, because each receipt casts it to
            // long and the cast throws while it is still null.
            long? bce_id = null;
            if (bandeiraEmpresa.Count() > 0)
            {
                bce_id = bandeiraEmpresa.First().bce_id;
            }
            else
            {
                // The CNPJ for a new brand is taken from the acquirer just found or created, so a
                // brand first seen through one acquirer is registered under that acquirer's CNPJ.
                var cnpj = adquirenteCartao.adq_cnpj;
                // When the acquirer has no CNPJ, the brand is registered under the shop's own
                // CNPJ.
                if (string.IsNullOrEmpty(cnpj))
                {
                    LocalAppService _localAppService = new LocalAppService();
                    cnpj = _localAppService.RetornaDadosLocal().loc_cnpj;
                }

                // If Incluir returns null, bce_id stays null, and the (long) cast in whichever
                // branch builds a receipt then throws. A payment type other than 2 or 3 builds
                // none and so returns normally.
                var band = _bandeiraCartaoEmpresaAppService.Incluir(pagtoIntegrado.imp_bandeiracartao, cnpj);
                if (band != null)
                {
                    bce_id = band.bce_id;
                }
            }

            // Type 2 takes one receipt per instalment from "parcelas". Type 3 with submethod 1
            // takes one single instalment for the full terminal value, due the next day. Any other
            // type-3 submethod falls back to the instalment list. Any other type records nothing.
            if (pagtoIntegrado.imp_tipopgto == 2)
            {
                // The instalment rows come from dadosPagto rather than from the stored payment, so
                // number, value and due date are the caller's, while brand, acquirer and
                // authorization code are the terminal's.
                foreach (var item in parcelas)
                {
                    // Here the keys are prc_datavencimento, prc_numeroparcela and prc_valor,
                    // unlike the rcc_ keys read from items by IncluirRecebimentoNFCe and the
                    // dynamic Incluir overload.
                    DateTime _rcc_previsaorecebimento = Convert.ToDateTime(item["prc_datavencimento"]);

                    // The head office invoice id and the nfp_id position are null, and only the
                    // local invoice id and the local payment-row id are set. The terminal
                    // authorization code fills the position where IncluirRecebimentoNFCe puts the
                    // item's NSU.
                    RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                  pdv.loc_id,
                                                                  null,
                                                                  notaFiscalId,
                                                                  (long)bce_id,
                                                                  (int)item["prc_numeroparcela"],
                                                                  (decimal)ValorHelper.Arredondar(item["prc_valor"], 2),
                                                                  pagtoIntegrado.imp_autorizacao,
                                                                  _rcc_previsaorecebimento,
                                                                  false,
                                                                  null,
                                                                  notaFiscalFormaPgtoId,
                                                                  _controleCaixaId,
                                                                  fpg_id,
                                                                  cpg_id,
                                                                  DateTime.Now,
                                                                  adquirenteCartao.adq_id,
                                                                  adquirenteCartao.Id
                                                                 );
                    // Saved one per instalment, and nothing is collected or returned, so callers
                    // that need the rows must query for them.
                    repositorio.Incluir(rec);
                }
            }
            else if (pagtoIntegrado.imp_tipopgto == 3)
            {
                // Submethod 1 is the only one that ignores parcelas in this method, whereas
                // TratarDadosRecebimentoCartao and the dynamic Incluir treat submethod 3 as the
                // list case instead.
                if (pagtoIntegrado.imp_submetodopgto == 1)
                {
                    // A single-instalment type-3 payment is expected one day after the moment it
                    // is recorded. For example, a sale at 10:00 on the 5th is expected at 10:00 on
                    // the 6th.
                    var _rcc_previsaorecebimento = DateTime.Now.AddDays(1);

                    // The instalment number is fixed at 1 and the value is the terminal's
                    // imp_valor rounded, so a 150.00 payment gives one receipt of 150.00 whatever
                    // parcelas holds.
                    RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                  pdv.loc_id,
                                                                  null,
                                                                  notaFiscalId,
                                                                  (long)bce_id,
                                                                  1,
                                                                  ValorHelper.Arredondar(pagtoIntegrado.imp_valor, 2),
                                                                  pagtoIntegrado.imp_autorizacao,
                                                                  _rcc_previsaorecebimento,
                                                                  false,
                                                                  null,
                                                                  notaFiscalFormaPgtoId,
                                                                  _controleCaixaId,
                                                                  fpg_id,
                                                                  cpg_id,
                                                                  DateTime.Now,
                                                                  adquirenteCartao.adq_id,
                                                                  adquirenteCartao.Id
                                                                 );
                    repositorio.Incluir(rec);
                }
                else
                {
                    // This branch repeats the type-2 construction exactly, so a change to the
                    // type-2 receipt needs the same change here to keep the two in step.
                    foreach (var item in parcelas)
                    {
                        DateTime _rcc_previsaorecebimento = Convert.ToDateTime(item["prc_datavencimento"]);

                        RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                      pdv.loc_id,
                                                                      null,
                                                                      notaFiscalId,
                                                                      (long)bce_id,
                                                                      (int)item["prc_numeroparcela"],
                                                                      (decimal)ValorHelper.Arredondar(item["prc_valor"], 2),
                                                                      pagtoIntegrado.imp_autorizacao,
                                                                      _rcc_previsaorecebimento,
                                                                      false,
                                                                      null,
                                                                      notaFiscalFormaPgtoId,
                                                                      _controleCaixaId,
                                                                      fpg_id,
                                                                      cpg_id,
                                                                      DateTime.Now,
                                                                      adquirenteCartao.adq_id,
                                                                      adquirenteCartao.Id
                                                                     );
                        repositorio.Incluir(rec);
                    }
                }
            }
        }

        /*
         * Método responsável por tratar a lista de recebimento e retornar a lista tratada.
         */
        public List<RecebimentoCartao> TratarDadosRecebimentoCartao(List<AntecipacaoClienteFornecedorPdvDTO.RecebimentoCartaoDTO> listaRecebimentoCartao , long fpg_id, long? cpg_id, int? idNotoFiscalFpgto = null , IntegraPagto _integraPagto = null)
        {
            // Receives each receipt right after its insert call and is returned at the end, so an
            // empty result means no receipt was saved.
            List<RecebimentoCartao> inserido = new List<RecebimentoCartao>();
            var _pdvAppService = new PdvAppService();
            // The terminal data and the open session id are read before the payment method, so
            // with no open session the call throws before the payment method is even looked up.
            var pdv = _pdvAppService.RetornaDadosPdv();

            // busca o Controle ativo no novo
            var _consultaControleAppService = new ControleCaixaAppService();
            var _controleCaixaId = (int)_consultaControleAppService.ListaControleCaixaAberto();

            var _formaPagamentoAppService = new FormaPagamentoAppService();
            // The lookup result is read without a null check, so fpg_id must name an existing
            // payment method, otherwise reading fpg_tipointegracao fails.
            var _cartao = _formaPagamentoAppService.GetFormaPagamento(fpg_id);

            // A payment method with an integration type takes brand, NSU and acquirer from the
            // terminal payment. A method without one takes them from each item of the list.
            var _tipoIntegracao = _cartao.fpg_tipointegracao;

            if (_tipoIntegracao != null)
            {
                
                // With an integration type but no _integraPagto, neither branch below runs, so
                // nothing is saved and the returned list is empty.
                if (_integraPagto != null)
                {
                    // busca na nossa base de dados, se não encontrar inclui
                    AdquirenteCartaoAppService _adquirenteCartaoAppService = new AdquirenteCartaoAppService();

                    // The acquirer is matched on name and CNPJ together, so the same name with a
                    // different CNPJ is treated as a separate acquirer and gets its own row.
                    AdquirenteCartao adquirenteCartao = _adquirenteCartaoAppService.Buscar(_integraPagto.imp_adquirinte, _integraPagto.imp_cnpjadquirente);
                    if (adquirenteCartao == null)
                    {
                        adquirenteCartao = _adquirenteCartaoAppService.Incluir(_integraPagto.imp_adquirinte, _integraPagto.imp_cnpjadquirente);
                    }

                    // busca na nossa base de dados, se não encontrar inclui
                    BandeiraCartaoEmpresaAppService _bandeiraCartaoEmpresaAppService = new BandeiraCartaoEmpresaAppService();
                    var bandeiraEmpresa = _bandeiraCartaoEmpresaAppService.Listar(_integraPagto.imp_bandeiracartao);
                    long? bce_id = null;
                    if (bandeiraEmpresa.Count() > 0)
                    {
                        bce_id = bandeiraEmpresa.First().bce_id;
                    }
                    else
                    {
                        // A new brand is registered under the acquirer's CNPJ as given, with no
                        // fallback to the shop CNPJ.
                        var band = _bandeiraCartaoEmpresaAppService.Incluir(_integraPagto.imp_bandeiracartao, adquirenteCartao.adq_cnpj);
                        if (band != null)
                        {
                            // The brand is listed again after being created, and the new id is
                            // taken from that list rather than from the returned object.
                            bandeiraEmpresa = _bandeiraCartaoEmpresaAppService.Listar(_integraPagto.imp_bandeiracartao);
                            bce_id = bandeiraEmpresa.First().bce_id;
                        }
                    }

                    // utiliza o que veio no json e inclui no recebimento de cartão
                    if (_integraPagto.imp_tipopgto == 2)
                    {
                        // Items are typed DTOs here. rcc_parcelarecebimento is read through
                        // .Value, which throws when it is null. rcc_valor passes through
                        // Convert.ToDecimal and is rounded before saving.
                        foreach (var item in listaRecebimentoCartao)
                        {
                            var vr_rcc_valor = Convert.ToDecimal(item.rcc_valor);
                            var _rcc_previsaorecebimento = Convert.ToDateTime(item.rcc_previsaorecebimento);

                            // Both invoice positions are null, and idNotoFiscalFpgto fills the
                            // same position that IncluirRecebimentoNFCe gives
                            // notaFiscalFormaPgtoId, not the invoice id.
                            RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                          pdv.loc_id,
                                                                          null,
                                                                          null,
                                                                          (long)bce_id,
                                                                          item.rcc_parcelarecebimento.Value,
                                                                          ValorHelper.Arredondar(vr_rcc_valor, 2),
                                                                          _integraPagto.imp_autorizacao,
                                                                          _rcc_previsaorecebimento,
                                                                          false,
                                                                          null,
                                                                          idNotoFiscalFpgto,
                                                                          _controleCaixaId,
                                                                          fpg_id,
                                                                          cpg_id,
                                                                          DateTime.Now,
                                                                          adquirenteCartao.adq_id,
                                                                          adquirenteCartao.Id
                                                                         );
                            repositorio.Incluir(rec);

                            // Added after repositorio.Incluir returns, so an entity reaches the
                            // returned list only once its insert call has completed.
                            inserido.Add(rec);
                        }
                    }
                    else if (_integraPagto.imp_tipopgto == 3)
                    {
                        // Here only submethod 3 uses the per-instalment list. Every other type-3
                        // submethod records the whole terminal value as one instalment due the
                        // next day. IncluirRecebimentoIntegracaoPagto tests submethod 1 for the
                        // single case instead.
                        if (_integraPagto.imp_submetodopgto == 3)
                        {
                            // Same construction as the type-2 branch, with instalment number,
                            // value and forecast date taken from each DTO and the authorization
                            // code from the terminal payment.
                            foreach (var item in listaRecebimentoCartao)
                            {
                                var vr_rcc_valor = Convert.ToDecimal(item.rcc_valor);
                                var _rcc_previsaorecebimento = Convert.ToDateTime(item.rcc_previsaorecebimento);

                                RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                              pdv.loc_id,
                                                                              null,
                                                                              null,
                                                                              (long)bce_id,
                                                                              item.rcc_parcelarecebimento.Value,
                                                                              ValorHelper.Arredondar(vr_rcc_valor, 2),
                                                                              _integraPagto.imp_autorizacao,
                                                                              _rcc_previsaorecebimento,
                                                                              false,
                                                                              null,
                                                                              idNotoFiscalFpgto,
                                                                              _controleCaixaId,
                                                                              fpg_id,
                                                                              cpg_id,
                                                                              DateTime.Now,
                                                                              adquirenteCartao.adq_id,
                                                                              adquirenteCartao.Id
                                                                             );
                                repositorio.Incluir(rec);

                                inserido.Add(rec);
                            }
                        }
                        else
                        {
                            // The whole terminal value is recorded as instalment 1, due one day
                            // from now.
                            var _rcc_previsaorecebimento = DateTime.Now.AddDays(1);

                            // Example: imp_valor 89.90 with submethod 2 gives one receipt,
                            // instalment 1, value 89.90, expected tomorrow at the current time.
                            // listaRecebimentoCartao is not read at all here.
                            RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                          pdv.loc_id,
                                                                          null,
                                                                          null,
                                                                          (long)bce_id,
                                                                          1,
                                                                          ValorHelper.Arredondar(_integraPagto.imp_valor, 2),
                                                                          _integraPagto.imp_autorizacao,
                                                                          _rcc_previsaorecebimento,
                                                                          false,
                                                                          null,
                                                                          idNotoFiscalFpgto,
                                                                          _controleCaixaId,
                                                                          fpg_id,
                                                                          cpg_id,
                                                                          DateTime.Now,
                                                                          adquirenteCartao.adq_id,
                                                                          adquirenteCartao.Id
                                                                         );
                            repositorio.Incluir(rec);

                            inserido.Add(rec);
                        }
                    }
                }
            }
            else
            {
                // inclui
                foreach (var item in listaRecebimentoCartao)
                {
                    // Without integration, brand, NSU and value are taken from the item as entered
                    // and saved without rounding. The acquirer and launch-date fields stay null.
                    var _rcc_previsaorecebimento = Convert.ToDateTime(item.rcc_previsaorecebimento);

                    // The manual branch of the dynamic Incluir overload passes DateTime.Now as the
                    // launch date, but this one passes null, so receipts saved here carry no
                    // launch date.
                    RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                  pdv.loc_id,
                                                                  null,
                                                                  null,
                                                                  (long)item.bce_id,
                                                                  (int)item.rcc_parcelarecebimento,
                                                                  item.rcc_valor,
                                                                  item.rcc_nsu,
                                                                  _rcc_previsaorecebimento,
                                                                  false,
                                                                  null,
                                                                  idNotoFiscalFpgto,
                                                                  _controleCaixaId,
                                                                  fpg_id,
                                                                  cpg_id,
                                                                  null,
                                                                  null,
                                                                  null
                                                                 );
                    repositorio.Incluir(rec);

                    inserido.Add(rec);
                }
            }
            // Returned in insertion order and possibly empty, never null, since the list is
            // created at the start.
            return inserido;
        }

        /*
         * Método responsável por realizar as inserções do objeto que vem do modal de baixa.
         */
        public List<RecebimentoCartao> Incluir(dynamic listaRecebimentoCartao, long fpg_id, long? cpg_id, int? idNotaFiscal = null, IntegraPagto _integraPagto = null)
        {
            // This overload follows the same paths as TratarDadosRecebimentoCartao, but it reads
            // items by string key and puts idNotaFiscal in the local-invoice position, not the
            // payment-row position.
            List<RecebimentoCartao> inserido = new List<RecebimentoCartao>();
            var _pdvAppService = new PdvAppService();
            var pdv = _pdvAppService.RetornaDadosPdv();

            // busca o Controle ativo no novo
            var _consultaControleAppService = new ControleCaixaAppService();
            // With no open session this cast throws before the payment method, acquirer or brand
            // lookups run, so nothing is created.
            var _controleCaixaId = (int)_consultaControleAppService.ListaControleCaixaAberto();

            var _formaPagamentoAppService = new FormaPagamentoAppService();
            var _cartao = _formaPagamentoAppService.GetFormaPagamento(fpg_id);

            // A non-null integration type selects the terminal branch, and a null one selects the
            // manual branch, which takes brand and NSU from each item.
            var _tipoIntegracao = _cartao.fpg_tipointegracao;

            if (_tipoIntegracao != null)
            {
                if (_integraPagto != null)
                {
                    // busca na nossa base de dados, se não encontrar inclui
                    AdquirenteCartaoAppService _adquirenteCartaoAppService = new AdquirenteCartaoAppService();

                    AdquirenteCartao adquirenteCartao = _adquirenteCartaoAppService.Buscar(_integraPagto.imp_adquirinte, _integraPagto.imp_cnpjadquirente);
                    if (adquirenteCartao == null)
                    {
                        // Creating the acquirer here means a later call through the same acquirer
                        // name and CNPJ finds this row and does not create another one.
                        adquirenteCartao = _adquirenteCartaoAppService.Incluir(_integraPagto.imp_adquirinte, _integraPagto.imp_cnpjadquirente);
                    }

                    // busca na nossa base de dados, se não encontrar inclui
                    BandeiraCartaoEmpresaAppService _bandeiraCartaoEmpresaAppService = new BandeiraCartaoEmpresaAppService();
                    var bandeiraEmpresa = _bandeiraCartaoEmpresaAppService.Listar(_integraPagto.imp_bandeiracartao);
                    long? bce_id = null;
                    if (bandeiraEmpresa.Count() > 0)
                    {
                        bce_id = bandeiraEmpresa.First().bce_id;
                    }
                    else
                    {
                        // The new brand uses the acquirer's adq_cnpj as it is, with none of the
                        // fallback to the shop CNPJ that IncluirRecebimentoIntegracaoPagto
                        // applies.
                        var band = _bandeiraCartaoEmpresaAppService.Incluir(_integraPagto.imp_bandeiracartao, adquirenteCartao.adq_cnpj);
                        if (band != null)
                        {
                            // The id comes from a fresh Listar rather than from band, and First
                            // throws if that list comes back empty.
                            bce_id = _bandeiraCartaoEmpresaAppService.Listar(_integraPagto.imp_bandeiracartao).First().bce_id;
                        }
                    }

                    // utiliza o que veio no json e inclui no recebimento de cartão
                    if (_integraPagto.imp_tipopgto == 2)
                    {
                        foreach (var item in listaRecebimentoCartao)
                        {
                            // Convert.ToDecimal is used here and the value is rounded, while the
                            // manual branch below casts with (decimal) and saves the value as
                            // given.
                            decimal vr_rcc_valor = Convert.ToDecimal(item["rcc_valor"]);
                            DateTime _rcc_previsaorecebimento = Convert.ToDateTime(item["rcc_previsaorecebimento"]);

                            // idNotaFiscal fills the local-invoice position that
                            // IncluirRecebimentoIntegracaoPagto gives notaFiscalId, while the
                            // payment-row position that TratarDadosRecebimentoCartao fills stays
                            // null here.
                            RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                          pdv.loc_id,
                                                                          null,
                                                                          idNotaFiscal,
                                                                          (long)bce_id,
                                                                          (int)item["rcc_parcelarecebimento"],
                                                                          ValorHelper.Arredondar(vr_rcc_valor, 2),
                                                                          _integraPagto.imp_autorizacao,
                                                                          _rcc_previsaorecebimento,
                                                                          false,
                                                                          null ,
                                                                          null,
                                                                          _controleCaixaId,
                                                                          fpg_id,
                                                                          cpg_id,
                                                                          DateTime.Now,
                                                                          adquirenteCartao.adq_id,
                                                                          adquirenteCartao.Id
                                                                         );
                            // The insert comes before the Add, so the caller gets back the same
                            // objects that were passed to the repository.
                            repositorio.Incluir(rec);
                            inserido.Add(rec);
                        }
                    }
                    else if (_integraPagto.imp_tipopgto == 3)
                    {
                        // Only submethod 3 expands the list. Any other type-3 submethod stores the
                        // full terminal value as a single instalment.
                        if (_integraPagto.imp_submetodopgto == 3)
                        {
                            // One receipt per item, built like the type-2 branch, with the
                            // authorization code from the terminal payment in place of any NSU the
                            // item holds.
                            foreach (var item in listaRecebimentoCartao)
                            {
                                decimal vr_rcc_valor = Convert.ToDecimal(item["rcc_valor"]);
                                DateTime _rcc_previsaorecebimento = Convert.ToDateTime(item["rcc_previsaorecebimento"]);

                                RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                              pdv.loc_id,
                                                                              null,
                                                                              idNotaFiscal,
                                                                              (long)bce_id,
                                                                              (int)item["rcc_parcelarecebimento"],
                                                                              ValorHelper.Arredondar(vr_rcc_valor, 2),
                                                                              _integraPagto.imp_autorizacao,
                                                                              _rcc_previsaorecebimento,
                                                                              false,
                                                                              null,
                                                                              null,
                                                                              _controleCaixaId,
                                                                              fpg_id,
                                                                              cpg_id,
                                                                              DateTime.Now,
                                                                              adquirenteCartao.adq_id,
                                                                              adquirenteCartao.Id
                                                                             );
                                repositorio.Incluir(rec);
                                inserido.Add(rec);
                            }
                        }
                        else
                        {
                            // The forecast is the current moment plus one day. For example, a
                            // payment recorded at 18:30 on the 10th is expected at 18:30 on the
                            // 11th.
                            var _rcc_previsaorecebimento = DateTime.Now.AddDays(1);

                            // The terminal's total imp_valor, rounded, is stored as instalment 1,
                            // and listaRecebimentoCartao is not read in this branch.
                            RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                          pdv.loc_id,
                                                                          null,
                                                                          idNotaFiscal,
                                                                          (long)bce_id,
                                                                          1,
                                                                          ValorHelper.Arredondar(_integraPagto.imp_valor, 2),
                                                                          _integraPagto.imp_autorizacao,
                                                                          _rcc_previsaorecebimento,
                                                                          false,
                                                                          null,
                                                                          null,
                                                                          _controleCaixaId,
                                                                          fpg_id,
                                                                          cpg_id,
                                                                          DateTime.Now,
                                                                          adquirenteCartao.adq_id,
                                                                          adquirenteCartao.Id
                                                                         );
                            repositorio.Incluir(rec);
                            inserido.Add(rec);
                        }
                    }
                }
            }
            else
            {
                // inclui
                foreach (var item in listaRecebimentoCartao)
                {
                    // No integration: brand, instalment, value and NSU come from each item as
                    // entered, and the acquirer positions stay null.
                    DateTime _rcc_previsaorecebimento = Convert.ToDateTime(item["rcc_previsaorecebimento"]);

                    // The value is cast with (decimal) and not rounded, and unlike
                    // TratarDadosRecebimentoCartao this branch stamps DateTime.Now as the launch
                    // date.
                    RecebimentoCartao rec = new RecebimentoCartao(null,
                                                                  pdv.loc_id,
                                                                  null,
                                                                  idNotaFiscal,
                                                                  (long)item["bce_id"],
                                                                  (int)item["rcc_parcelarecebimento"],
                                                                  (decimal)item["rcc_valor"],
                                                                  (string)item["rcc_nsu"],
                                                                  _rcc_previsaorecebimento,
                                                                  false,
                                                                  null,
                                                                  null,
                                                                  _controleCaixaId,
                                                                  fpg_id,
                                                                  cpg_id,
                                                                  DateTime.Now,
                                                                  null,
                                                                  null
                                                                 );
                    // Saved one per item, and an item that fails its cast throws after earlier
                    // items were already inserted.
                    repositorio.Incluir(rec);

                    inserido.Add(rec);
                }
            }
            return inserido;
        }

        /// <summary>
        /// Saves one advance-payment receipt, with no payment method or condition, and then one
        /// RecebimentoCartaoParcela per settled instalment. Every link points at rec.Id, so the
        /// receipt must be saved first for its Id to be set.
        /// </summary>
        public RecebimentoCartao Incluir(RecebimentoCartao2DTO recebimentoCartao, long? ntf_id, int? notaFiscalId, int? parcelaId)
        {
            var _pdvAppService = new PdvAppService();
            var pdv = _pdvAppService.RetornaDadosPdv();

            var _consultaControleAppService = new ControleCaixaAppService();
            // The receipt is tied to the open session like every other receipt here, so with no
            // session open the cast throws and nothing is saved.
            var _controleCaixaId = (int)_consultaControleAppService.ListaControleCaixaAberto();

            List<RecebimentoCartao> recCartao = new List<RecebimentoCartao>();
            // Brand, instalment number, value, NSU and forecast date are copied from the DTO
            // without casting or rounding, and the launch date and both acquirer positions are
            // null as well.
            RecebimentoCartao rec = new RecebimentoCartao(null,
                                                          pdv.loc_id,
                                                          ntf_id,
                                                          notaFiscalId,
                                                          recebimentoCartao.bce_id,
                                                          recebimentoCartao.rcc_parcelarecebimento,
                                                          recebimentoCartao.rcc_valor,
                                                          recebimentoCartao.rcc_nsu,
                                                          recebimentoCartao.rcc_previsaorecebimento,
                                                          false,
                                                          null,
                                                          null,
                                                          _controleCaixaId,
                                                          null,
                                                          null,
                                                          null,
                                                          null,
                                                          null
                                                         );
            repositorio.Incluir(rec);
            recCartao.Add(rec);

            // An empty recebimentoCartaoParcela list leaves the receipt saved with no links.
            foreach (var itemParcela in recebimentoCartao.recebimentoCartaoParcela)
            {

                // The same parcelaId goes on every link, while prc_id comes from each item.
                RecebimentoCartaoParcela recCarParc = new RecebimentoCartaoParcela(
                                                                                    rec.Id,
                                                                                    parcelaId,
                                                                                    itemParcela.rcp_valor,
                                                                                    null,
                                                                                    itemParcela.prc_id,
                                                                                    itemParcela.rcp_valorjuros,
                                                                                    itemParcela.rcp_valormulta,
                                                                                    itemParcela.rcp_valordesconto,
                                                                                    null
                                                                                  );
                // A new repository and BancoDados are opened for each link, separate from
                // repositorio, so the links are not written through the receipt's repository.
                RepositorioBase<RecebimentoCartaoParcela> repRecebimentoCartaoParcela = new RepositorioBase<RecebimentoCartaoParcela>(new MelbeTro.Data.Local.BancoDados());
                repRecebimentoCartaoParcela.Incluir(recCarParc);
            }
            // Returns the saved receipt itself, whose Id the links above point to.
            return rec;
        }

        /// <summary>
        /// Deletes locally only and queues nothing for the head office, unlike ExcluirPdvEMelbetro.
        /// The in-memory filter needs a non-null argument to match a row, so passing both ids as
        /// null deletes nothing.
        /// </summary>
        public void Excluir(int? notaFiscalId, long? ntf_id)
        {
            // A receipt matches when either the local invoice id or the head office invoice id is
            // equal, so a row saved with only one of the two is still found.
            var recebimentosCartao = repositorio.Consultar<RecebimentoCartao>(rc => rc.NotaFiscalId == notaFiscalId || rc.ntf_id == ntf_id, null).ToList()
                .Where(rc => (notaFiscalId != null && rc.NotaFiscalId == notaFiscalId) || (ntf_id != null && rc.ntf_id == ntf_id)).ToList();
            // Each matching receipt is removed completely, links first and then the row itself,
            // before the next one is touched.
            foreach (var rec in recebimentosCartao)
            {
                // Links to instalments are removed before the receipt itself, so no child row
                // outlives its parent.
                RepositorioBase<RecebimentoCartaoParcela> repRecebimentoCartaoParcela = new RepositorioBase<RecebimentoCartaoParcela>(new MelbeTro.Data.Local.BancoDados());
                // Links are found by recebimentoCartaoId equal to the local Id, the same key that
                // the RecebimentoCartao2DTO overload sets from rec.Id.
                var recebimentosCartaoParcelas = repRecebimentoCartaoParcela.Consultar<RecebimentoCartaoParcela>(rcp => rcp.recebimentoCartaoId == rec.Id, null).ToList();

                foreach (var recCartParc in recebimentosCartaoParcelas)
                {
                    repRecebimentoCartaoParcela.Deletar(recCartParc);
                }

                // The receipt row goes last, after all of its instalment links have been deleted.
                repositorio.Deletar(rec);
            }
        }

        /// <summary>
        /// Deletes like Excluir, and also queues and tries to send one head office deletion per
        /// receipt, keyed by rcc_id. Both ids null match nothing, so nothing is deleted or queued.
        /// </summary>
        public void ExcluirPdvEMelbetro(int? notaFiscalId, long? ntf_id)
        {
            // The download runs first so that local rows carry the head office rcc_id that the
            // deletion request below is built from; with no connection the rows keep whatever
            // rcc_id they already had.
            AtualizarRccId();

            // Whatever the first predicate matches, the in-memory Where keeps a row only when a
            // non-null argument equals its column. Example: notaFiscalId 12 with ntf_id null keeps
            // rows with NotaFiscalId 12 and drops any row matched only because its ntf_id is null.
            var recebimentosCartao = repositorio.Consultar<RecebimentoCartao>(rc => rc.NotaFiscalId == notaFiscalId || rc.ntf_id == ntf_id, null).ToList()
                .Where(rc => (notaFiscalId != null && rc.NotaFiscalId == notaFiscalId) || (ntf_id != null && rc.ntf_id == ntf_id)).ToList();
            foreach (var rec in recebimentosCartao)
            {
                // Instalment links are deleted before their parent receipt so that no
                // RecebimentoCartaoParcela row is left pointing at a removed RecebimentoCartao.
                RepositorioBase<RecebimentoCartaoParcela> repRecebimentoCartaoParcela = new RepositorioBase<RecebimentoCartaoParcela>(new MelbeTro.Data.Local.BancoDados());
                // Links are read and deleted by the local Id before any request is built, so they
                // are removed whether or not the send below goes through.
                var recebimentosCartaoParcelas = repRecebimentoCartaoParcela.Consultar<RecebimentoCartaoParcela>(rcp => rcp.recebimentoCartaoId == rec.Id, null).ToList();

                foreach (var recCartParc in recebimentosCartaoParcelas)
                {
                    repRecebimentoCartaoParcela.Deletar(recCartParc);
                }

                // A POST whose route names the receipt by its head office rcc_id, not by the local
                // Id, which is why the rcc_id refresh at the start matters.
                SincronizacaoDadosPendentes sincroniza = new SincronizacaoDadosPendentes(
                                                                                            string.Format("RecebimentoCartao/Excluir?recebimentoCartaoId={0}", rec.rcc_id),
                                                                                            "POST",
                                                                                            "",
                                                                                            ""
                                                                                        );


                SincronizaDadosAppService _sincronizaDadosAppService = new SincronizaDadosAppService();
                // Incluir stores the request first, so sincroniza.Id is set by the time Enviar
                // reads it.
                _sincronizaDadosAppService.Incluir(sincroniza);
                // The request is stored in the pending queue before the send is tried, so it stays
                // queued for a later send if this one does not go through.
                _sincronizaDadosAppService.Enviar(sincroniza.Id);



                // The local row is deleted after the request is queued, so its rcc_id has already
                // been copied into the request URL.
                repositorio.Deletar(rec);
            }
        }

        /// <summary>
        /// Builds the open session's card totals, one entry per brand, each holding that brand's
        /// per-payment-method sums, and returns them as JSON. With no receipts in the session the
        /// result is an empty JSON array.
        /// </summary>
        public string RetornaResumoRecebimentoCartaoCaixa()
        {
            var _consultaControleAppService = new ControleCaixaAppService();
            // ccxId is spliced into the SQL text of both queries, so the brand list and every
            // per-brand list read the same session.
            var ccxId = _consultaControleAppService.ListaControleCaixaAberto();

            // Each row holds a brand id and the brand name reached through BandeiraCartaoEmpresa
            // to BandeiraCartao, and the inner joins leave out receipts whose bce_id has no row in
            // those tables.
            string comandoSql = " select RecebimentoCartao.bce_id, BandeiraCartao.bnd_nome\r\n" +
                                "                            from RecebimentoCartao\r\n" +
                                "                            inner join BandeiraCartaoEmpresa on (RecebimentoCartao.bce_id = BandeiraCartaoEmpresa.bce_id)\r\n" +
                                "                            inner join BandeiraCartao on (BandeiraCartaoEmpresa.bnd_id = BandeiraCartao.bnd_id)\r\n" +
                                "                            where RecebimentoCartao.controleCaixaId = " + ccxId;
            // Grouping by bce_id gives one row per company brand, so the per-brand query below
            // runs once for each brand.
            comandoSql += " group by RecebimentoCartao.bce_id";

            RepositorioBase<ResumoBandeiraCartaoDTO> resBandCartaoRepo = new RepositorioBase<ResumoBandeiraCartaoDTO>(new MelbeTro.Data.Local.BancoDados());
            RepositorioBase<ResumoRecebimentoCartaoDTO> resRecCartaoRepo = new RepositorioBase<ResumoRecebimentoCartaoDTO>(new MelbeTro.Data.Local.BancoDados());

            // Every brand row then gets its recebimentos from one more query, so N brands cost N +
            // 1 queries in all.
            List<ResumoBandeiraCartaoDTO> resultado = resBandCartaoRepo.ComandoSql(comandoSql).ToList();
            foreach (ResumoBandeiraCartaoDTO itemBand in resultado)
            {
                // Sums rcc_valor per payment method within one brand and session. The inner join
                // on FormaPagamento drops rows with no fpg_id, such as those from the
                // RecebimentoCartao2DTO overload, while the left join keeps rows with no
                // condition. Example: credit receipts of 50.00 and 30.00 on one brand give one row
                // of 80.00.
                string comandoSqlItem = string.Format(" select RecebimentoCartao.fpg_id, FormaPagamento.fpg_descricao, RecebimentoCartao.cpg_id, CondicaoPagamento.cpg_descricao,\r\n" +
                                           "                                           sum(RecebimentoCartao.rcc_valor) as rcc_valor\r\n" +
                                           "                                           from RecebimentoCartao\r\n" +
                                           "                                           inner join BandeiraCartaoEmpresa on (RecebimentoCartao.bce_id = BandeiraCartaoEmpresa.bce_id)\r\n" +
                                           "                                           inner join BandeiraCartao on (BandeiraCartaoEmpresa.bnd_id = BandeiraCartao.bnd_id)\r\n" +
                                           "                                           inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)\r\n" +
                                           "                                           left join CondicaoPagamento on (RecebimentoCartao.cpg_id = CondicaoPagamento.cpg_id)\r\n" +
                                           "                                           where RecebimentoCartao.controleCaixaId = {0} and RecebimentoCartao.bce_id = {1}\r\n" +
                                           "                                           group by RecebimentoCartao.fpg_id"
                                         , ccxId,
                                           itemBand.bce_id
                                          );

                // The nested list is set on the brand row itself, so the JSON below nests each
                // brand's totals under recebimentos.
                itemBand.recebimentos = resRecCartaoRepo.ComandoSql(comandoSqlItem).ToList();
            }

            // Serialises the brand rows with their nested lists, and an empty session gives an
            // empty array.
            return JsonConvert.SerializeObject(resultado);
        }

        /// <summary>
        /// Lists the open session's card receipts as JSON, with the instalments settled by each.
        /// Invoice receipts are summed per invoice. Advance receipts have no invoice and are summed
        /// per settled instalment and NSU.
        /// </summary>
        public string RetornaDetalhamentoRecebimentoCartaoCaixa()
        {
            var _consultaControleAppService = new ControleCaixaAppService();
            var ccxId = _consultaControleAppService.ListaControleCaixaAberto();

            // The first part inner-joins NotaFiscal, so only receipts whose invoice is in the
            // local NotaFiscal table appear, summed per invoice. The second part starts from
            // RecebimentoCartaoParcela, so an advance receipt with no link row is absent, and a
            // receipt linked to two different instalments appears twice, each with its full
            // rcc_valor. The final order by launch date applies to both parts together.
            string comandoSqlItem = string.Format(" select RecebimentoCartao.bce_id, BandeiraCartao.bnd_nome, RecebimentoCartao.fpg_id, FormaPagamento.fpg_descricao, RecebimentoCartao.cpg_id, CondicaoPagamento.cpg_descricao,\r\n" +
                                          "                                          sum(RecebimentoCartao.rcc_valor) as rcc_valor, \r\n" +
                                          "                                          RecebimentoCartao.rcc_datalancamento, RecebimentoCartao.rcc_nsu, NotaFiscal.ntf_numero\r\n" +
                                          "                                          ,RecebimentoCartao.Id\r\n" +
                                          "                                          from RecebimentoCartao\r\n" +
                                          "                                          inner join NotaFiscal on (RecebimentoCartao.NotaFiscalId = NotaFiscal.Id)\r\n" +
                                          "                                          inner join BandeiraCartaoEmpresa on (RecebimentoCartao.bce_id = BandeiraCartaoEmpresa.bce_id)\r\n" +
                                          "                                          inner join BandeiraCartao on (BandeiraCartaoEmpresa.bnd_id = BandeiraCartao.bnd_id)\r\n" +
                                          "                                          inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)\r\n" +
                                          "                                          left join CondicaoPagamento on (RecebimentoCartao.cpg_id = CondicaoPagamento.cpg_id)\r\n" +
                                          "                                          where RecebimentoCartao.controleCaixaId = {0} and RecebimentoCartao.NotaFiscalId is not null\r\n" +
                                          "                                          group by RecebimentoCartao.NotaFiscalId\r\n" +
                                          "                                          \r\n" +
                                          "                                          union all\r\n" +
                                          "                                          \r\n" +
                                          "                                          select distinct RecebimentoCartao.bce_id, BandeiraCartao.bnd_nome, RecebimentoCartao.fpg_id, FormaPagamento.fpg_descricao, RecebimentoCartao.cpg_id, CondicaoPagamento.cpg_descricao,\r\n" +
                                          "                                          sum(RecebimentoCartao.rcc_valor) as rcc_valor, \r\n" +
                                          "                                          RecebimentoCartao.rcc_datalancamento, RecebimentoCartao.rcc_nsu, null as ntf_numero\r\n" +
                                          "                                          ,RecebimentoCartao.Id\r\n" +
                                          "                                          from RecebimentoCartaoParcela\r\n" +
                                          "                                          inner join RecebimentoCartao on (RecebimentoCartaoParcela.recebimentoCartaoId = RecebimentoCartao.Id)\r\n" +
                                          "                                          inner join BandeiraCartaoEmpresa on (RecebimentoCartao.bce_id = BandeiraCartaoEmpresa.bce_id)\r\n" +
                                          "                                          inner join BandeiraCartao on (BandeiraCartaoEmpresa.bnd_id = BandeiraCartao.bnd_id)\r\n" +
                                          "                                          inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)\r\n" +
                                          "                                          left join CondicaoPagamento on (RecebimentoCartao.cpg_id = CondicaoPagamento.cpg_id)\r\n" +
                                          "                                          where RecebimentoCartao.controleCaixaId = {0} and RecebimentoCartao.NotaFiscalId is null\r\n" +
                                          "                                          group by RecebimentoCartaoParcela.prc_id, RecebimentoCartao.rcc_nsu\r\n" +
                                          "                                          order by RecebimentoCartao.rcc_datalancamento;"
                                        , ccxId
                                         );

            RepositorioBase<DetalhementoRecebimentoCartaoDTO> resRecCartaoRepo = new RepositorioBase<DetalhementoRecebimentoCartaoDTO>(new MelbeTro.Data.Local.BancoDados());
            RepositorioBase<DetalhamentoRecebimentoCartaoParcelaDTO> parcRepo = new RepositorioBase<DetalhamentoRecebimentoCartaoParcelaDTO>(new MelbeTro.Data.Local.BancoDados());

            // Each row's Id is the value the query returns for its group, and it is what the
            // instalment lookup below is keyed on.
            List<DetalhementoRecebimentoCartaoDTO> itens = resRecCartaoRepo.ComandoSql(comandoSqlItem).ToList();
            foreach (DetalhementoRecebimentoCartaoDTO itemBand in itens)
            {
                // Invoice receipts have no RecebimentoCartaoParcela rows, so their parcelas list
                // comes back empty.
                string comandoParcelaSql = " select ContaPagarReceber.cpr_numerodocumento, Parcela.prc_numeroparcela, Parcela.prc_codigobarras \r\n" +
                                           "                                                                 from RecebimentoCartaoParcela\r\n" +
                                           "                                                                 inner join RecebimentoCartao on (RecebimentoCartaoParcela.recebimentoCartaoId = RecebimentoCartao.Id)\r\n" +
                                           "                                                                 inner join Parcela on (Parcela.prc_id = RecebimentoCartaoParcela.prc_id)\r\n" +
                                           "                                                                 inner join ContaPagarReceber on (ContaPagarReceber.cpr_id = Parcela.cpr_id)\r\n" +
                                           "                                                                 where RecebimentoCartaoParcela.recebimentoCartaoId = " + itemBand.Id.ToString();
                // Fills each row's parcelas with document number, instalment number and barcode of
                // the instalments the receipt settled, through Parcela and ContaPagarReceber.
                itemBand.parcelas = parcRepo.ComandoSql(comandoParcelaSql).ToList();
            }
            // Serialises the rows with their nested instalment lists, and a session with no
            // receipts gives an empty array.
            return JsonConvert.SerializeObject(itens);
        }

        /// <summary>
        /// Downloads the head office's card receipts into the local base, when online, so that
        /// rcc_id is filled in on local rows.
        /// </summary>
        public void AtualizarRccId()
        {
            // With no connection nothing is downloaded, and the local rcc_id values stay as they
            // are.
            if (Internet.Conectado())
            {
                // A BancoDados of its own, separate from repositorio's, carries the transaction
                // for the download.
                var _banco = new MelbeTro.Data.Local.BancoDados();
                // The download and its writes run in one transaction, so the local
                // RecebimentoCartao rows are replaced as a whole or not at all.
                _banco.BeginTransaction();
                // The download service gets this same BancoDados, so its writes take place inside
                // the transaction opened above.
                DownloadDadosService download = new DownloadDadosService(_banco);
                download.Download<RecebimentoCartao>(null);
                // Commit is reached only when Download returns without throwing.
                _banco.Commit();
            }
        }


        #endregion
    }
}
