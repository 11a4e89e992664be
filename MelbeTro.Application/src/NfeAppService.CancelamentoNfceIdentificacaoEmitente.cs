/*
 * Cancels NFC-e invoices with the tax authority and builds the identification, issuer,
 * additional-information, intermediary and referenced-invoice blocks of an invoice. CancelarNfce
 * sends a cancellation event through ServicosNFe. When the first returned event has one of four
 * listed status codes, it stores the event and archives a zipped XML of the request and response
 * pair. It then marks the stored invoice cancelled and calls other application services to undo
 * its receivables, commissions, card receipts, cheques, stock and advance movements. The Get*
 * builders read repositories over the class's _contexto field and the configuration from
 * ConfiguracaoServicoNFe, and return filled objects for the caller to assemble.
 * GerarCodigoNumerico supplies the random eight-digit cNF used by both identification builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Agents.NFe;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;
using System.Data.Entity;
using System.IO.Compression;
using System.Security.Cryptography;


namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {
        /// <summary>
        /// Returns the authority's response object whatever its status. Nothing is stored or undone
        /// unless the first retEvento carries cStat 135, 101, 573 or 218; with any other code, or
        /// no retEvento at all, the caller only receives the response.
        /// </summary>
        public object CancelarNfce(long localId, string chave, string protocolo, string justificativaCancelamento)
        {           
            // This local is also named _contexto, so it hides the class field. Every repository in
            // this method, and the RecebimentoCartaoAppService below, works on this new context
            // rather than the one the builder methods use.
            var _contexto = new MelbeTroContext();
            var repositoryNotaFiscal = new NotaFiscalRepository(_contexto);
            var repositoryLocal = new LocalRepository(_contexto);
            var repositoryEvento = new EventosNfeRepository(_contexto);

            // With no protocol passed in, it is read from the stored invoice with this key, so
            // such an invoice must exist in that case.
            if(string.IsNullOrEmpty(protocolo))
            {
              protocolo = repositoryNotaFiscal.Buscar(nf => nf.ntf_chavenfe == chave).ntf_protocolonfe;
            }

            // The service configuration is always built for the NFC-e model here, whatever model
            // the stored invoice has.
            var configuracaoServico = ConfiguracaoServicoNFe(localId, (int)ModeloDocumentoNFe.NFCe, false);
            var local = repositoryLocal.BuscarPorId(localId);
            var servicoNfe = new ServicosNFe(configuracaoServico);

            var dataCancelamento = DateTime.Now;
            // The sequence number is the count of every stored event for this key, of any type,
            // plus one. For example, two earlier events give sequence 3.
            var eventos = repositoryEvento.Consultar(e => e.evt_chavenfe == chave).ToList();
            int nSequencial = 0;

            if (eventos != null)
            {
                nSequencial = eventos.Count;
            }

            nSequencial = nSequencial + 1;

            // Only the Retorno part of the call result is used. The same sequence, protocol, key,
            // justification and CNPJ are passed again below to rebuild the request event for
            // archiving.
            var retornoCancelamentoSefaz = servicoNfe.RecepcaoEventoCancelamento(1, nSequencial, protocolo, chave, justificativaCancelamento, local.loc_cnpj.Numero).Retorno;

            // Only the first entry of retEvento is examined; any further entries are ignored.
            if (retornoCancelamentoSefaz.retEvento != null && retornoCancelamentoSefaz.retEvento.Any() && (retornoCancelamentoSefaz.retEvento[0].infEvento.cStat == 135 || retornoCancelamentoSefaz.retEvento[0].infEvento.cStat == 101 || retornoCancelamentoSefaz.retEvento[0].infEvento.cStat == 573 || retornoCancelamentoSefaz.retEvento[0].infEvento.cStat == 218))
            {
                // The event records the local time taken before the call, together with the
                // authority's registration time (dhRegEvento) and protocol (nProt). It is
                // committed before the XML is archived and the invoice is updated, so it stays
                // stored even if a later step fails.
                var evento = new EventosNfe(chave, TipoRecepcaoEvento.Cancelamento, dataCancelamento, nSequencial, justificativaCancelamento, Convert.ToDateTime(retornoCancelamentoSefaz.retEvento[0].infEvento.dhRegEvento), retornoCancelamentoSefaz.retEvento[0].infEvento.nProt);
                repositoryEvento.Inserir(evento);
                repositoryEvento.Commit();

                // The archived document pairs a regenerated request event, with the invoice
                // authorisation protocol that was sent, with the authority's response.
                var xmlCanecelar = Domain.Services.FuncoesXml.ClasseParaXmlString(new procEventoNFe()
                {
                    versao = retornoCancelamentoSefaz.versao,
                    evento = GeraObjetoEventoCancelamentoNfe(configuracaoServico, 1, protocolo, chave, justificativaCancelamento, local.loc_cnpj.Numero, dataCancelamento),
                    retEvento = retornoCancelamentoSefaz.retEvento[0]
                });

                // The archive goes to a separate MongoDB repository. It is keyed by the chNFe
                // echoed in the response and holds the XML compressed with NFeHelper.Zip.
                var repositoryCancelamentoNfe = new MongoDbRepository<XmlCancelamentoNfe>();
                repositoryCancelamentoNfe.Incluir(new XmlCancelamentoNfe()
                {
                    chaveNfe = retornoCancelamentoSefaz.retEvento[0].infEvento.chNFe,
                    xmlDeCancelamento = NFeHelper.Zip(xmlCanecelar)
                });

                // The invoice is matched by both location and key. If none matches, the event and
                // archive stay stored, but no status change or reversal runs.
                var nota = repositoryNotaFiscal.Buscar(n => n.loc_id == localId && n.ntf_chavenfe == chave);

                if(nota != null)
                {
                    // The status is committed before any reversal service runs. If one of them
                    // throws, the invoice remains Cancelada, while the reversals after the failing
                    // call do not happen.
                    nota.SetNtf_status((int)StatusNFe.Cancelada);
                    repositoryNotaFiscal.Editar(nota);                               
                    repositoryNotaFiscal.Commit();

                    // This service, like the commission, cheque and stock services below, is built
                    // with null, unlike RecebimentoCartaoAppService, which receives this method's
                    // context.
                    var ContasPagarBusiness = new ContasPagarReceberAppService(null);
                    ContasPagarBusiness.CancelarContaPagarReceber(nota.ntf_id);

                    // Both sides are converted to int before comparing. Commissions and card
                    // receipts are undone only when the stored invoice's model is NFC-e.
                    if(Convert.ToInt32(nota.ntf_modelo) == Convert.ToInt32(ModeloDocumentoNFe.NFCe))
                    {
                        var comissaoAppService = new ComissaoAppService(null);
                        comissaoAppService.cancelarComissao(nota.ntf_id);

                        var recebimentoCartaoAppService = new RecebimentoCartaoAppService(_contexto);
                        recebimentoCartaoAppService.ExcluirPorNota(nota.ntf_id);
                    }

                    var repositoryMovimentoContaCorrente = new MovimentoContaCorrenteRepository(_contexto);

                    // Only one current-account movement is looked up per invoice. Its id is what
                    // DevolverChequeCliente receives.
                    var rs_MoviCorrente = repositoryMovimentoContaCorrente.Buscar(mo => mo.ntf_id == nota.ntf_id);
                    if (rs_MoviCorrente != null)
                    {
                        var _chequeService = new ChequeAppService(null);
                        _chequeService.DevolverChequeCliente(rs_MoviCorrente.mcc_id);
                    }

                    var estoqueAppservice = new EstoqueAppService(null);
                    estoqueAppservice.CancelarEstoqueNota(nota.ntf_id);

                    var antecipacaoMovimentoAppService = new AntecipacaoMovimentoAppService();
                    antecipacaoMovimentoAppService.EstornaMoEstornarMovimentoAntecipacao(nota.ntf_id);

                }
            }

            return retornoCancelamentoSefaz;
        }

        /// <summary>
        /// Each text is trimmed first, then stripped of accents, then of special characters. This
        /// order runs the character filter on text that has already been de-accented.
        /// </summary>
        protected Domain.Entities.NFe.Informacoes.Observacoes.infAdic GetInfoAdicional(string infoAdicionalFisco, string infoComplementar)
        {
            return new Domain.Entities.NFe.Informacoes.Observacoes.infAdic()
            {
                infAdFisco = TextoHelper.RemoverCaracteresEspeciais(TextoHelper.RemoverAcentos(TextoHelper.RemoveEspacoInicioFinal(infoAdicionalFisco))),
                infCpl = TextoHelper.RemoverCaracteresEspeciais(TextoHelper.RemoverAcentos(TextoHelper.RemoveEspacoInicioFinal(infoComplementar)))
            };
        }

        /// <summary>
        /// Returns the same fixed values on every call; nothing from the invoice is read.
        /// </summary>
        protected Domain.Entities.NFe.Informacoes.infIntermed GetInfIntermed()
        {
            return new Domain.Entities.NFe.Informacoes.infIntermed() { CNPJ = "00000000000000", idCadIntTran = "NOME INDICADOR" };
        }

        /// <summary>
        /// Produces one NFref per referenced entry, in input order, copying only dfr_chave. An
        /// empty list gives an empty result.
        /// </summary>
        protected List<Domain.Entities.NFe.Informacoes.Identificacao.NFref> GetNotaReferenciada(List<NfeCteReferenciada> notasReferenciadas)
        {
            var listaNfRef = new List<Domain.Entities.NFe.Informacoes.Identificacao.NFref>();
            foreach (var nfReferenciada in notasReferenciadas)
            {
                var nfRef = new Domain.Entities.NFe.Informacoes.Identificacao.NFref();
                nfRef.refNFe = nfReferenciada.dfr_chave;
                listaNfRef.Add(nfRef);
            }
            return listaNfRef;
        }

        /// <summary>
        /// Works out natOp, indPres and finNFe from the stored finality and operation, then fills
        /// the ide block. Returns and one further note type can take idDest from
        /// notaFiscalDevolucao.
        /// </summary>
        protected Domain.Entities.NFe.Informacoes.Identificacao.ide GetIdentificacao(NotaFiscal notaFiscal, List<NotaFiscalFormaPgto> formaPagamentoNF, NotaFiscal notaFiscalDevolucao = null)
        {
            var repositoryLocal = new LocalRepository(_contexto);
            var repositoryLocalConfigNFe = new LocalConfigNFeRepository(_contexto);
            var repositoryOperacaoFiscal = new OperacaoFiscalRepository(_contexto);
            var repositorySerieFiscal = new SerieFiscalRepository(_contexto);
            var repositoryCondicaoPagamento = new CondicaoPagamentoRepository(_contexto);
            var repositoryTipoOperacao = new TipoOperacaoRepository(_contexto);
            var repositoryPessoaFisica = new PessoaFisicaRepository(_contexto);
            var repositoryPessoaJuridica = new PessoaJuridicaRepository(_contexto);
            var repositoryPessoaFisicaInscEstadual = new PessoaFisicaInscEstadualRepository(_contexto);


            var naturezaOperacao = "";
            // These defaults remain in effect if ntf_finalidade matches none of the four cases
            // below.
            var indicadorPresenca = (int)PresencaComprador.NaoSeAplica;
            var finalidadeNfe = (FinalidadeNfe)Convert.ToInt32(FinalidadeNfe.NFeNormal);
            OperacaoFiscal auxOperacaoFiscal = null;

            // The fiscal operation is loaded only when ope_id is set. The normal/complementary
            // branch reads it only in that case.
            if (notaFiscal.ope_id.HasValue)
            {
                auxOperacaoFiscal = repositoryOperacaoFiscal.Buscar(op => op.loc_id == notaFiscal.loc_id && op.ope_id == notaFiscal.ope_id.Value);
            }

            var indicadorPresencaDb = notaFiscal.ntf_indicadorpresenca;

            // ntf_finalidade must have a value; .Value throws otherwise.
            switch ((FinalidadeNfe)notaFiscal.ntf_finalidade.Value)
            {
                case FinalidadeNfe.NFeNormal:
                case FinalidadeNfe.NFeComplementar:
                    {
                        // Without an operation, the note goes out as a normal transfer, even if it
                        // was stored as complementary.
                        if (!notaFiscal.ope_id.HasValue)
                        {
                            naturezaOperacao = "TRANSFERÊNCIA";
                            indicadorPresenca = (int)PresencaComprador.NaoSeAplica;
                            finalidadeNfe = FinalidadeNfe.NFeNormal;
                        }
                        else
                        {
                            // With an operation, finNFe comes from the operation type's
                            // tip_finalidadenfe, not from the stored ntf_finalidade. The presence
                            // indicator is taken from the invoice.
                            var tipoOperacao = repositoryTipoOperacao.BuscarPorId(auxOperacaoFiscal.tip_id);
                            naturezaOperacao = auxOperacaoFiscal.ope_descricao;
                            indicadorPresenca = indicadorPresencaDb;
                            finalidadeNfe = (FinalidadeNfe)Convert.ToInt32(tipoOperacao.tip_finalidadenfe);
                        }

                        break;
                    }
                case FinalidadeNfe.NFeAjuste:
                    {
                        naturezaOperacao = "NOTA FISCAL DE AJUSTE";
                        finalidadeNfe = FinalidadeNfe.NFeAjuste;
                        indicadorPresenca = (int)PresencaComprador.NaoSeAplica;

                        break;
                    }
                case FinalidadeNfe.DevolucaoMercadoria:
                    {
                        // Estorno-type return notes get their own natOp text; every other return
                        // note gets the generic return text.
                        naturezaOperacao = notaFiscal.ntf_tiponota == (int)TipoNota.Estorno ? "999 - Estorno de NF-e não cancelada no prazo legal" : "DEVOLUÇÃO DE MERCADORIAS"; 
                        finalidadeNfe = FinalidadeNfe.DevolucaoMercadoria;
                        indicadorPresenca = (int)PresencaComprador.NaoSeAplica;

                        break;
                    }
            }

            var configuracaoServico = ConfiguracaoServicoNFe(notaFiscal.loc_id, Convert.ToInt32(notaFiscal.ntf_modelo), false);
            var configuracoesEmissaoNFe = repositoryLocalConfigNFe.Buscar(c => c.loc_id == notaFiscal.loc_id);
            var local = repositoryLocal.BuscarPorId(notaFiscal.loc_id);
            var serieFiscal = repositorySerieFiscal.BuscarPorId(Convert.ToInt32(notaFiscal.ser_id.Value));
            var logradouroCidade = _logradouroCidadeService.BuscarLogradouroCidade(local.lcd_id, 0);

            var ide = new Domain.Entities.NFe.Informacoes.Identificacao.ide();
            ide.cUF = configuracaoServico.cUF;
            ide.cNF = GerarCodigoNumerico();
            ide.natOp = naturezaOperacao;

            // indPag is filled only when the service version is not 3.10. It starts as vista, and
            // any payment whose condition has installments switches it to prazo for good. For
            // example, a cash payment plus a three-installment condition gives prazo.
            if(this._versaoServico != VersaoServico.ve310)
            {
                ide.indPag = IndicadorPagamento.ipVista;
                foreach (var forma in formaPagamentoNF)
                {
                    if (forma.cpg_id != null)
                    {
                        var condicaoPagamento = repositoryCondicaoPagamento.BuscarPorId(forma.cpg_id.Value);
                        repositoryCondicaoPagamento.carregarDadosRelacionados(condicaoPagamento, "Parcelamentos");

                        if (condicaoPagamento.Parcelamentos.Count > 0)
                        {
                            ide.indPag = IndicadorPagamento.ipPrazo;
                        }
                    }
                }

                if(formaPagamentoNF.Count() == 0)
                {
                    ide.indPag = IndicadorPagamento.ipVista; 
                }
            }

            ide.mod = configuracaoServico.ModeloDocumento;
            ide.serie = serieFiscal.ser_numero;
            ide.nNF = notaFiscal.ntf_numero;
            // Uses the server's local clock, with the UTC offset appended by the zzz specifier.
            ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            ide.tpNF = (TipoNFe)notaFiscal.ntf_tipooperacao;

            // For note types other than Devolucao and 4, idDest normally comes from the invoice.
            // For those two types, it comes from the referenced return invoice when one is given.
            if(notaFiscal.ntf_tiponota != (int)TipoNota.Devolucao && notaFiscal.ntf_tiponota != 4)
            {
                // A stored destination of 2 with a presential buyer is recomputed. An empty
                // recipient state registration gives doInterna, and a filled one gives
                // doInterestadual.
                if (notaFiscal.ntf_identificadordestino == 2 && indicadorPresencaDb == (int)PresencaComprador.Presencial) {
                    if(string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual))
                    {
                        ide.idDest = DestinoOperacao.doInterna;
                    }
                    else
                    {
                        ide.idDest = DestinoOperacao.doInterestadual;
                    }
                }
                else {
                    ide.idDest = (DestinoOperacao)notaFiscal.ntf_identificadordestino;
                }
            }
            else
            {
                if (notaFiscalDevolucao != null)
                {
                    ide.idDest = (DestinoOperacao)notaFiscalDevolucao.ntf_identificadordestino;
                }
                else
                {
                    ide.idDest = (DestinoOperacao)notaFiscal.ntf_identificadordestino;
                }
            }

            ide.tpImp = TipoImpressao.tiRetrato;
            ide.cMunFG = logradouroCidade.cid_ibge.Value;
            ide.tpEmis = configuracaoServico.tpEmis;
            ide.tpAmb = configuracaoServico.tpAmb;
            ide.finNFe = finalidadeNfe;
            ide.indFinal = (ConsumidorFinal)notaFiscal.ntf_consumidorfinal;
            ide.indPres = (PresencaComprador)indicadorPresenca;

            // indIntermed is set only for the four non-presential presence values. Even then, it
            // requires the NT2020.006 record to exist and its start date to have passed.
            // Environment 2 checks the homologation start date, and any other environment checks
            // the production date. Otherwise the field is left unset.
            if (indicadorPresenca == (int)PresencaComprador.NaoPresencialInternet ||
               indicadorPresenca == (int)PresencaComprador.NaoPresencialTeleatendimento ||
               indicadorPresenca == (int)PresencaComprador.EntregaADomicilio ||
               indicadorPresenca == (int)PresencaComprador.NaoPresencialOutros) {

                var normaTecnicaSefaz = _normaTecnicaService.Buscar("NT2020.006", null, null);
                if (normaTecnicaSefaz != null)
                {
                    if (configuracoesEmissaoNFe.lcn_ambienteemissao == 2)
                    {
                        if (normaTecnicaSefaz.nts_datainiciohomologacao <= DateTime.Now.ToLocalTime())
                        {
                            ide.indIntermed = IndicadorIntermediador.indSemIntermediador;
                        }
                    }
                    else if (normaTecnicaSefaz.nts_datainicioproducao <= DateTime.Now.ToLocalTime())
                    {
                        ide.indIntermed = IndicadorIntermediador.indSemIntermediador;
                    }
                }
            }

            ide.procEmi = global::MelbeTro.Domain.Enuns.ProcessoEmissao.AplicativoContribuinte;
            ide.verProc = "Gestor web";

            // Any non-normal emission type needs a stored contingency date and time; .Value throws
            // if it is missing. The contingency reason is copied alongside it.
            if (ide.tpEmis != TipoEmissao.Normal)
            {
                ide.dhCont = configuracoesEmissaoNFe.lcn_datahoracontingencia.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
                ide.xJust = configuracoesEmissaoNFe.lcn_motivocontingencia;
            }

            return ide;            
        }

        /// <summary>
        /// Builds the NFC-e ide block with fixed values: internal destination, final consumer,
        /// presential sale, no intermediary and normal finality. natOp is VENDA unless a fiscal
        /// operation is linked, in which case its description is used.
        /// </summary>
        protected Domain.Entities.NFe.Informacoes.Identificacao.ide GetIdentificacaoNfce(NotaFiscal notaFiscal, List<NotaFiscalFormaPgto> formaPagamentoNF)
        {
            var repositoryLocal = new LocalRepository(_contexto);
            var repositoryLocalConfigNFe = new LocalConfigNFeRepository(_contexto);
            var repositoryOperacaoFiscal = new OperacaoFiscalRepository(_contexto);
            var repositorySerieFiscal = new SerieFiscalRepository(_contexto);
            var repositoryCondicaoPagamento = new CondicaoPagamentoRepository(_contexto);
            var repositoryTipoOperacao = new TipoOperacaoRepository(_contexto);
            var repositoryPessoaFisica = new PessoaFisicaRepository(_contexto);
            var repositoryPessoaJuridica = new PessoaJuridicaRepository(_contexto);
            var repositoryPessoaFisicaInscEstadual = new PessoaFisicaInscEstadualRepository(_contexto);

            var configuracaoServico = ConfiguracaoServicoNFe(notaFiscal.loc_id, Convert.ToInt32(notaFiscal.ntf_modelo), false);
            var configuracoesEmissaoNFe = repositoryLocalConfigNFe.Buscar(c => c.loc_id == notaFiscal.loc_id);
            var local = repositoryLocal.BuscarPorId(notaFiscal.loc_id);
            var serieFiscal = repositorySerieFiscal.BuscarPorId(Convert.ToInt32(notaFiscal.ser_id.Value));
            var logradouroCidade = _logradouroCidadeService.BuscarLogradouroCidade(local.lcd_id, 0);

            var naturezaOperacao = "VENDA";
            if (notaFiscal.ope_id.HasValue)
            {
                var buscaOperacao = repositoryOperacaoFiscal.Buscar(op => op.loc_id == notaFiscal.loc_id && op.ope_id == notaFiscal.ope_id.Value);
                naturezaOperacao = buscaOperacao.ope_descricao;
            }

            var ide = new Domain.Entities.NFe.Informacoes.Identificacao.ide();
            ide.cUF = configuracaoServico.cUF;
            ide.cNF = GerarCodigoNumerico();
            ide.natOp = naturezaOperacao;
            ide.mod = configuracaoServico.ModeloDocumento;
            ide.serie = serieFiscal.ser_numero;
            ide.nNF = notaFiscal.ntf_numero;
            ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            ide.tpNF = (TipoNFe)notaFiscal.ntf_tipooperacao;
            ide.idDest = DestinoOperacao.doInterna;
            ide.cMunFG = logradouroCidade.cid_ibge.Value;
            ide.tpImp = TipoImpressao.tiNFCe;
            ide.tpEmis = configuracaoServico.tpEmis;
            // cDV is set to 0 here; this method does not compute the check digit.
            ide.cDV = 0;
            ide.tpAmb = configuracaoServico.tpAmb;
            ide.finNFe = FinalidadeNfe.NFeNormal;
            ide.indFinal = ConsumidorFinal.cfConsumidorFinal;
            ide.indPres = PresencaComprador.Presencial;
            ide.indIntermed = IndicadorIntermediador.indSemIntermediador;
            ide.procEmi = global::MelbeTro.Domain.Enuns.ProcessoEmissao.AplicativoContribuinte;
            ide.verProc = "Gestor web";

            // Same indPag rule as in GetIdentificacao: vista by default, and prazo as soon as any
            // payment condition has installments.
            if (this._versaoServico != VersaoServico.ve310)
            {
                ide.indPag = IndicadorPagamento.ipVista;
                foreach (var forma in formaPagamentoNF)
                {
                    if (forma.cpg_id != null)
                    {
                        var condicaoPagamento = repositoryCondicaoPagamento.BuscarPorId(forma.cpg_id.Value);
                        repositoryCondicaoPagamento.carregarDadosRelacionados(condicaoPagamento, "Parcelamentos");

                        if (condicaoPagamento.Parcelamentos.Count > 0)
                        {
                            ide.indPag = IndicadorPagamento.ipPrazo;
                        }
                    }
                }

                if (formaPagamentoNF.Count() == 0)
                {
                    ide.indPag = IndicadorPagamento.ipVista;
                }
            }

            if (ide.tpEmis != TipoEmissao.Normal)
            {
                ide.dhCont = configuracoesEmissaoNFe.lcn_datahoracontingencia.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
                ide.xJust = configuracoesEmissaoNFe.lcn_motivocontingencia;
            }

            return ide;
        }

        /// <summary>
        /// Four bytes from the cryptographic generator form an unsigned value from 0 to 4294967295.
        /// Taking it modulo 100000000 keeps it in 0..99999999, and D8 pads it to eight digits. For
        /// example, 123 becomes "00000123", and 4294967295 becomes "94967295".
        /// </summary>
        private static string GerarCodigoNumerico()
        {
            var bytes = new byte[4];
            using (var gerador = RandomNumberGenerator.Create())
            {
                gerador.GetBytes(bytes);
            }
            return (BitConverter.ToUInt32(bytes, 0) % 100000000).ToString("D8");
        }

        /// <summary>
        /// Builds the issuer block from the location, its company and the location's address
        /// record. The CNPJ and state registration come from the location, while the names and tax
        /// regime come from the company.
        /// </summary>
        protected Domain.Entities.NFe.Informacoes.Emitente.emit GetEmitente(long localId) 
        {
            var empresaRepository = new EmpresaRepository(_contexto);
            var localRepository = new LocalRepository(_contexto);

            var emit = new  Domain.Entities.NFe.Informacoes.Emitente.emit();


            var local = localRepository.BuscarPorId(localId);
            var empresa = empresaRepository.BuscarPorId(local.emp_id);
            var logradouroCidade = new LogradouroCidadeAppService(_contexto).BuscarLogradouroCidade(local.lcd_id, 0);

            emit.CNPJ = local.loc_cnpj.Numero; 
            emit.xNome = empresa.emp_razaosocial;
            emit.xFant = empresa.emp_nomefantasia;
            emit.enderEmit = new Domain.Entities.NFe.Informacoes.Emitente.enderEmit();
            // cMun is parsed from the text form of cid_ibge, and cPais from pse_codigobacen.
            // int.Parse throws a FormatException if the country code is not purely numeric.
            emit.enderEmit.cMun = long.Parse(logradouroCidade.cid_ibge.ToString());
            emit.enderEmit.cPais = int.Parse(logradouroCidade.pse_codigobacen);
            emit.enderEmit.fone = null;
            // fone stays null for an empty telephone. Otherwise long.Parse requires the stored
            // number to contain only digits.
            if(!string.IsNullOrEmpty(local.loc_telefone))
            {
                emit.enderEmit.fone = long.Parse(local.loc_telefone);
            }
            emit.enderEmit.CEP = logradouroCidade.cep_cep;
            emit.enderEmit.nro = local.loc_numeroestabelecimento;
            emit.enderEmit.UF =  logradouroCidade.est_sigla;
            emit.enderEmit.xCpl = local.loc_complemento;
            emit.enderEmit.xLgr = logradouroCidade.log_logradouro;
            emit.enderEmit.xMun = logradouroCidade.cid_descricao;
            emit.enderEmit.xPais = logradouroCidade.pse_nome;
            emit.enderEmit.xBairro = logradouroCidade.bai_nome;
            emit.IE = local.loc_inscricaoestadual.NumeroInscricaoEstadual;           
            // CRT is a direct cast of the stored regime number, so stored values must match the
            // CRT enum's numbering.
            emit.CRT = (CRT)empresa.emp_regimetributario;

            return emit;
        }
    }
}
