/*
 * Builds an NF-e from an ERP note with its items, payments and referenced documents, then signs
 * it, validates it, sends it for synchronous authorization and records the outcome. Before
 * signing, EmitirNota composes the identification, issuer, recipient, items, totals, transport,
 * additional-information text, billing and intermediary sections. It reads instance fields:
 * _contexto, _versaoServico, _icmsTot, _retTrib and _valoreRetencao. After the return, the status
 * is mapped and saved on the ERP record, and a support ticket is opened with an exception thrown
 * when cStat is above 200. On success, the distribution XML is zipped and stored, and it may be
 * emailed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Observacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Helpers;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Security.Claims;
using System.Text;
using System.Web;
using System.Data.Entity;
using MelbeTro.Agents.NFe;
using ProdIBPT = MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.det;


namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {
        /// <summary>
        /// Returns the raw batch return from NFeAutorizacao, even when the protocol came from a
        /// later consultation. It throws when model 55 validation finds errors, when the final
        /// cStat is above 200, or when no protocol was obtained. notasReferenciadas must not be
        /// null, because its Count is read. listaParcelas is used only when it is non-null and has
        /// items. informacaoAdicionalFisco, when given, replaces the infAdic built here.
        /// </summary>
        public MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao.retEnviNFe EmitirNota(MelbeTro.Domain.Entities.NotaFiscal notaFiscal, List<MelbeTro.Domain.Entities.NotaFiscalItem> itensNota, List<MelbeTro.Domain.Entities.NotaFiscalFormaPgto> formaPagamentoNF, List<MelbeTro.Domain.Entities.NfeCteReferenciada> notasReferenciadas, dynamic listaParcelas = null, string informacaoAdicionalFisco = null)
        {

            // Every repository here is built on the same _contexto, so the edit saved later
            // through repositoryNF runs in the same context as the lookups.
            // cadastroNotaFiscalRepository and repositoryNF are separate instances over that one
            // context.
            var cadastroEmpresaRepository = new EmpresaRepository(_contexto);
            var cadastroLocalRepository = new LocalRepository(_contexto);
            var cadastroNotaFiscalRepository = new NotaFiscalRepository(_contexto);
            var cadastroClienteRepository = new ClienteRepository(_contexto);
            var cadastroFornecedorRepository = new FornecedorRepository(_contexto);
            var cadastroConfigNFeRepository = new LocalConfigNFeRepository(_contexto);
            var repositoryNF = new NotaFiscalRepository(_contexto);

            // configNFe is read here but used only to build infNFeSupl for model "65".
            var configNFe = cadastroConfigNFeRepository.Buscar(c => c.loc_id == notaFiscal.loc_id);


            // The service configuration depends on the location and the numeric model; it supplies
            // tpAmb for the homologation check and drives every ServicosNFe call below.
            var configuracaoServico = ConfiguracaoServicoNFe(notaFiscal.loc_id, Convert.ToInt32(notaFiscal.ntf_modelo),false);
            var _servicosNFe = new ServicosNFe(configuracaoServico);
            var listaNFe = new List<MelbeTro.Domain.Entities.NFe.NFe>();
            var nfe = new MelbeTro.Domain.Entities.NFe.NFe();
            var infNFe = new MelbeTro.Domain.Entities.NFe.Informacoes.infNFe();
            // The same _versaoServico field also decides whether the pag group is filled, so the
            // version string and the payment section stay consistent.
            infNFe.versao = Auxiliar.VersaoServicoParaString(_versaoServico);

            MelbeTro.Domain.Entities.NotaFiscal nfReferenciada = null;
            // Only the first referenced document's key is used to load nfReferenciada. That note
            // is passed only to the model 55 identification, while NFref below is built from the
            // whole list.
            if (notasReferenciadas.Count > 0)
            {
                var chaveOriginal = notasReferenciadas.First().dfr_chave;
                nfReferenciada = cadastroNotaFiscalRepository.Buscar(nf => nf.ntf_chavenfe == chaveOriginal);
            }

            /*
               IDENTIFICAÇÃO DO OBJETO DA NF-E
            */
            if (notaFiscal.ntf_modelo == "55")
            {
                // Only models "55" and "65" assign ide. Later steps read ide.indPres, ide.indFinal
                // and ide.indIntermed, so the model must be one of these two.
                infNFe.ide = GetIdentificacao(notaFiscal, formaPagamentoNF, nfReferenciada);
            }
            if (notaFiscal.ntf_modelo == "65")
            {
                infNFe.ide = GetIdentificacaoNfce(notaFiscal, formaPagamentoNF);
            }
            if (notaFiscal.ntf_modelo == "55")
            {
                // NFref is set after ide is built, so it overwrites whatever GetIdentificacao left
                // in that property.
                infNFe.ide.NFref = GetNotaReferenciada(notasReferenciadas);
            }
            /*
                EMITENTE DA NOTA FISCAL
            */
            infNFe.emit = GetEmitente(notaFiscal.loc_id);
            /*
                PAGAMENTO
            */
            if (_versaoServico == VersaoServico.ve400)
            {
                // The pag group is produced only for version ve400; with any other version
                // infNFe.pag stays unset.
                infNFe.pag = GetPagamentoNfe(formaPagamentoNF);
            }
            /*
             *  DESTINATARIO
             */
            if (!string.IsNullOrEmpty(notaFiscal.ntf_cnpjcpfdest))
            {
                // dest is filled only when a CPF/CNPJ exists; without one the note has no
                // recipient group.
                infNFe.dest = GetDestinatario(notaFiscal);

                // In homologation, the recipient name is replaced with the fixed text, whatever
                // name GetDestinatario produced.
                if (configuracaoServico.tpAmb == TipoAmbiente.taHomologacao)
                {
                    infNFe.dest.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                }
            }
            /*
                ITENS DA NOTA FISCAL
            */
            infNFe.det = GetItens(notaFiscal, itensNota, (int)infNFe.ide.indPres);

            new NfItemRetencaoTributoRepository(_contexto);

            // The totals reuse the shared _icmsTot field. The tribute loop further down adds
            // vTotTrib to that same field before the XML is produced.
            infNFe.total = new MelbeTro.Domain.Entities.NFe.Informacoes.Total.total
            {
                ICMSTot = _icmsTot,
            };
            // One text segment is added for each retention whose value is not null. The rate shown
            // is value ÷ base × 100, rounded to 2 places; for example, base 1000 and value 15 give
            // 1.5.
            var msgRetencoes = "";


            // retTrib goes into the total only when at least one of the five retentions is
            // present; otherwise the group is left out.
            if (_retTrib.vIRRF is not null
                    || _retTrib.vRetCOFINS is not null
                    || _retTrib.vRetPIS is not null
                    || _retTrib.vRetPrev is not null
                    || _retTrib.vRetCSLL is not null)
            {
                infNFe.total.retTrib = _retTrib;

                if (_retTrib.vIRRF is not null)
                {
                    msgRetencoes =
                            msgRetencoes +
                            " Retencao IRRF Bc.: " +
                            ValorHelper.Arredondar(_valoreRetencao.bcIrrf, 2) +
                            " Aliquota.: " +
                            ValorHelper.Arredondar((_valoreRetencao.vlIrrf / _valoreRetencao.bcIrrf) * 100, 2) +
                            "% Valor.: " +
                            ValorHelper.Arredondar(_valoreRetencao.vlIrrf, 2);
                }

                if (_retTrib.vRetCOFINS is not null)
                {
                    msgRetencoes =
                            msgRetencoes +
                            " Retencao COFINS Bc.: " +
                            ValorHelper.Arredondar(_valoreRetencao.bcCofins, 2) +
                            " Aliquota.: " +
                            ValorHelper.Arredondar((_valoreRetencao.vlCofins / _valoreRetencao.bcCofins) * 100, 2) +
                            "% Valor.: " +
                            ValorHelper.Arredondar(_valoreRetencao.vlCofins, 2);
                }

                if (_retTrib.vRetPIS is not null)
                {
                    msgRetencoes =
                            msgRetencoes +
                            " Retencao PIS Bc.: " +
                            ValorHelper.Arredondar(_valoreRetencao.bcPis, 2) +
                            " Aliquota.: " +
                            ValorHelper.Arredondar((_valoreRetencao.vlPis / _valoreRetencao.bcPis) * 100, 2) +
                            "% Valor.: " +
                            ValorHelper.Arredondar(_valoreRetencao.vlPis, 2);
                }

                if (_retTrib.vRetPrev is not null)
                {
                    msgRetencoes =
                            msgRetencoes +
                            " Retencao INSS Bc.: " +
                            ValorHelper.Arredondar(_valoreRetencao.bcInss, 2) +
                            " Aliquota.: " +
                            ValorHelper.Arredondar((_valoreRetencao.vlInss / _valoreRetencao.bcInss) * 100, 2) +
                            "Valor.: " +
                            ValorHelper.Arredondar(_valoreRetencao.vlInss, 2);
                }

                if (_retTrib.vRetCSLL is not null)
                {
                    msgRetencoes =
                            msgRetencoes +
                            " Retencao CSLL Bc.: " +
                            ValorHelper.Arredondar(_valoreRetencao.bcCsll, 2) +
                            " Aliquota.: " +
                            ValorHelper.Arredondar((_valoreRetencao.vlCsll / _valoreRetencao.bcCsll) * 100, 2) +
                            "% Valor.: " +
                            ValorHelper.Arredondar(_valoreRetencao.vlCsll, 2);
                }
            }


            // The transport group is built from the note alone and does not depend on the totals
            // or items computed above.
            infNFe.transp = GetTransporte(notaFiscal);

            var msgIcmsInterestadual = "";
            // The interstate DIFAL text is produced only when all of these hold: ntf_tiponota is
            // not 2, ntf_identificadordestino is 2, ntf_tipooperacao is 1, the recipient has no
            // state registration number, and presence is outside the establishment or home
            // delivery. The decimals are concatenated with the current culture's default
            // formatting.
            if (notaFiscal.ntf_tiponota != 2 && notaFiscal.ntf_identificadordestino == 2 && notaFiscal.ntf_tipooperacao == 1 && string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual) && (infNFe.ide.indPres == PresencaComprador.PresencialForaDoEstabelecimento || infNFe.ide.indPres == PresencaComprador.EntregaADomicilio))
            {
                // The FCP amount appears in the text only when vFCPUFDest is positive; otherwise
                // only the destination and origin DIFAL values are listed.
                if (infNFe.total.ICMSTot.vFCPUFDest > 0)
                {
                    msgIcmsInterestadual = @"Valores totais do ICMS Interestadual: DIFAL da UF de Destino R$ " + infNFe.total.ICMSTot.vICMSUFDest
                        + @" + FCP R$ " + infNFe.total.ICMSTot.vFCPUFDest + @"; DIFAL da UF de Origem "
                        + infNFe.total.ICMSTot.vICMSUFRemet;
                }
                else
                {
                    msgIcmsInterestadual = @"Valores totais do ICMS Interestadual: DIFAL da UF de Destino R$ " +
                        infNFe.total.ICMSTot.vICMSUFDest + @"; DIFAL da UF de Origem " +
                        infNFe.total.ICMSTot.vICMSUFRemet;
                }
            }

            // Location and company are loaded here for the Simples check and, later, for the
            // support ticket fields.
            var local = cadastroLocalRepository.BuscarPorId(notaFiscal.loc_id);
            var empresa = cadastroEmpresaRepository.BuscarPorId(local.emp_id);
            //  Regime de Tributacao igual a Simples Nacional
            var mensagemCabecalhoSimples = "";

            var credICMS = "";
            decimal creditoICMSOperacao = 0;
            decimal percentualCreditoICMSOperacao = 0;

            // The Simples header applies only to model "55" notes; for model "65", or any other
            // company regime, it stays empty.
            if (notaFiscal.ntf_modelo == "55" && empresa.emp_regimetributario == 1) // Emitente Simples
            {
                mensagemCabecalhoSimples = "DOCUMENTO EMITIDO POR ME OU EPP OPTANTE PELO SIMPLES NACIONAL, NAO GERA DIREITO A CREDITO FISCAL DE ICMS E DE IPI";

                if (notaFiscal.pes_id is not null)
                {
                    int? regimeTributarioDestinatario = null;

                    // Both lookups run, but the client record wins when both exist; the supplier
                    // record is used only when there is no client.
                    var destinatarioCliente = cadastroClienteRepository.Buscar(c => c.pes_id == notaFiscal.pes_id);
                    var destinatarioFornecedor = cadastroFornecedorRepository.Buscar(f => f.pes_id == notaFiscal.pes_id);

                    //  Se for cliente verifica o campo cli_regimetributariofiscal
                    if (destinatarioCliente is not null)
                    {
                        regimeTributarioDestinatario = destinatarioCliente.cli_regimetributariofiscal;
                    }
                    else
                    {   //  Do contrário, se for fornecedor verifica o campo for_regimetributariofiscal
                        if (destinatarioFornecedor is not null)
                        {
                            regimeTributarioDestinatario = destinatarioFornecedor.for_regimetributariofiscal;
                        }
                    }

                    //  Mensagem de Regulamentação - LC 123/06
                    //  Destinatário marcado com tributo igual a Simples Nacional
                    if (regimeTributarioDestinatario == 3)
                    {
                        foreach (var itens in itensNota)
                        {
                            // Each item's Simples ICMS row is loaded with its own repository
                            // instance.
                            var itemIcmsSimples = new NfItemIcmsSimplesRepository(_contexto).Buscar(s => s.nfi_id == itens.nfi_id);

                            // CSOSN 101 ou 201
                            if (itemIcmsSimples.nis_csosn == "101" || itemIcmsSimples.nis_csosn == "201")
                            {
                                creditoICMSOperacao = creditoICMSOperacao + itemIcmsSimples.nis_valorcreditoicmssn!.Value;

                                if (itemIcmsSimples.nis_perccreditosn > 0)
                                {
                                    percentualCreditoICMSOperacao = itemIcmsSimples.nis_perccreditosn!.Value;
                                }
                            }
                        }

                        // When there is credit, the header loses its ICMS phrase and credICMS adds
                        // the credit amount and rate. With no credit, the original full header
                        // remains.
                        if (creditoICMSOperacao > 0)
                        {
                            mensagemCabecalhoSimples =
                                "DOCUMENTO EMITIDO POR ME OU EPP OPTANTE PELO SIMPLES NACIONAL, NAO GERA DIREITO A CREDITO FISCAL DE IPI.";
                            credICMS = "  -  PERMITE O APROVEITAMENTO DO CREDITO DE ICMS NO VALOR DE R$ " +
                                           creditoICMSOperacao +
                                           "; CORRESPONDENTE A ALIQUOTA DE " +
                                           percentualCreditoICMSOperacao +
                                           "%, NOS TERMOS DO ART. 23 DA LEI COMPLEMENTAR N. 123, DE 2006.";
                        }
                    }
                }
            }

            var exigenciasMensagemTributo = "";
            decimal _totalTributoFederal = 0;
            decimal _totalTributoEstadual = 0;
            decimal _totalTributoMunicipal = 0;
            var _chavexml = "";

            // The approximate-tribute text is built only when ntf_tipooperacao is 1. _chavexml
            // ends as the IBPT key of the last item in the list, whatever its CFOP.
            if (notaFiscal.ntf_tipooperacao == 1)
            {
                foreach (var item in itensNota)
                {
                    // This sum of nullable decimals is null if any part is null, so the "> 0" test
                    // then fails and the item is skipped, even though the ?? 0 below would have
                    // treated the nulls as zero.
                    var totalTributosItem = item.nfi_valoribptfederal + item.nfi_valoribptestadual + item.nfi_valoribptmunicipal;
                    _chavexml = item.nfi_chaveibpt;

                    // int.Parse throws on a non-numeric CFOP. Only CFOPs above 5000 count toward
                    // the totals.
                    if (int.Parse(item.nfi_cfop.CodigoCfop) > 5000)
                    {
                        if (totalTributosItem > 0)
                        {
                            _icmsTot.vTotTrib += totalTributosItem.Value;
                            _totalTributoFederal += (item.nfi_valoribptfederal ?? 0);
                            _totalTributoEstadual += (item.nfi_valoribptestadual ?? 0);
                            _totalTributoMunicipal += (item.nfi_valoribptmunicipal ?? 0);
                        }
                    }
                }

                //  Calcula Detalhado Tributos Federal, Estadual, Municipal NCM e NBS
                var valorTributosAprox = string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", _totalTributoFederal);
                // The pt-BR "N" format uses a dot for thousands and a comma for decimals with two
                // places, so 1234.5 becomes "1.234,50".
                var valorTributosAproxEstadual = string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", _totalTributoEstadual);

                // The municipal part is mentioned only when its total is positive; otherwise the
                // message lists federal and state only.
                if (_totalTributoMunicipal > 0)
                {
                    var valorTributosAproxMunicipal =
                        string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", _totalTributoMunicipal);

                    exigenciasMensagemTributo = $"Valor Aproximado dos Tributos R$: {valorTributosAprox} Tributo Federal, R$: {valorTributosAproxEstadual} Tributo Estadual e R$: {valorTributosAproxMunicipal} Tributo Municipal Fonte: IBPT/empresometro.com.br    {_chavexml} |";
                }
                else
                {
                    exigenciasMensagemTributo = $"Valor Aproximado dos Tributos R$: {valorTributosAprox} Tributo Federal, R$: {valorTributosAproxEstadual} Tributo Estadual Fonte: IBPT/empresometro.com.br     {_chavexml} |";
                }
            }

            var mensagemRegulamentacaoICMS = "";
            decimal valorBcRetorno = 0;
            decimal valorRetorno = 0;

            // With the normal regime, items whose ICMS is exactly ICMS60 are counted; otherwise
            // exactly ICMSSN500 is counted. The GetType comparison does not match derived types.
            if (infNFe.emit.CRT == CRT.RegimeNormal) // CRT = 3
            {
                var detRegMais = infNFe.det.Where(i => ((i.imposto.ICMS.TipoICMS).GetType() == typeof(ICMS60)));
                if (detRegMais.Count() > 0)
                {
                    foreach (var dI in detRegMais)
                    {
                        // Non-final consumers use the retained ST base and value; final consumers
                        // use the effective base and value.
                        if (infNFe.ide.indFinal == ConsumidorFinal.cfNao)
                        {
                            valorBcRetorno +=
                                CheckValue.CheckDecimal(((ICMS60)dI.imposto.ICMS.TipoICMS).vBCSTRet, 0);

                            valorRetorno += CheckValue.CheckDecimal(((ICMS60) dI.imposto.ICMS.TipoICMS).vICMSSTRet, 0);
                        }
                        else
                        {
                            valorBcRetorno +=
                                CheckValue.CheckDecimal(((ICMS60)dI.imposto.ICMS.TipoICMS).vBCEfet, 0);

                            valorRetorno +=
                                CheckValue.CheckDecimal(((ICMS60)dI.imposto.ICMS.TipoICMS).vICMSEfet, 0);
                        }
                    }

                    // The BC and VALOR totals are formatted with the current culture's default
                    // decimal text, not the pt-BR format used for the tribute message.
                    mensagemRegulamentacaoICMS =
                            String.Format(
                                " ICMS RETIDO POR S.T. ANTERIORMENTE. BC:{0} VALOR:{1}" +
                                    " Conforme livro III art.28,I do RICMS/RS |",
                                valorBcRetorno, valorRetorno);
                }
            }
            else
            {
                var detRegMenor = infNFe.det.Where(i => ((i.imposto.ICMS.TipoICMS).GetType() == typeof(ICMSSN500)));
                if (detRegMenor.Count() > 0)
                {
                    foreach (var dI in detRegMenor)
                    {
                        if (infNFe.ide.indFinal == ConsumidorFinal.cfNao)
                        {
                            valorBcRetorno +=
                                CheckValue.CheckDecimal(((ICMSSN500)dI.imposto.ICMS.TipoICMS).vBCSTRet, 0);

                            valorRetorno +=
                                CheckValue.CheckDecimal(((ICMSSN500)dI.imposto.ICMS.TipoICMS).vICMSSTRet, 0);
                        }
                        else
                        {
                            valorBcRetorno +=
                                CheckValue.CheckDecimal(((ICMSSN500)dI.imposto.ICMS.TipoICMS).vBCEfet, 0);

                            valorRetorno +=
                                CheckValue.CheckDecimal(((ICMSSN500)dI.imposto.ICMS.TipoICMS).vICMSEfet, 0);
                        }
                    }

                    mensagemRegulamentacaoICMS =
                            String.Format(
                                " ICMS RETIDO POR S.T. ANTERIORMENTE. BC:{0} VALOR:{1}" +
                                    " Conforme livro III art.28,I do RICMS/RS |",
                                valorBcRetorno, valorRetorno);
                }
            }

            var infoAdicional = new infAdic();
            // The order of concatenation fixes the order of the messages in infCpl, with the
            // user's complementary text always last.
            string infFormatado = mensagemCabecalhoSimples
                                  + credICMS
                                  + msgIcmsInterestadual
                                  + mensagemRegulamentacaoICMS
                                  + msgRetencoes
                                  + exigenciasMensagemTributo + notaFiscal.ntf_infcomplementar;

            // Line breaks become "|". Colons, hyphens, en dashes and underscores become spaces, so
            // "Bc.: 100" turns into "Bc.  100" and "R$:" into "R$ ".
            infFormatado = infFormatado.Replace("\n", "|");
            infFormatado = infFormatado.Replace(":", " ");
            infFormatado = infFormatado.Replace("-", " ");
            infFormatado = infFormatado.Replace("–", " ");
            infFormatado = infFormatado.Replace("_", " ");
            // Trimming, accent removal and special-character removal run in that order, innermost
            // first, on the replaced text.
            infoAdicional.infCpl = TextoHelper.RemoverCaracteresEspeciais(
                                                    TextoHelper.RemoverAcentos(
                                                        TextoHelper.RemoveEspacoInicioFinal(infFormatado)));

            infNFe.infAdic = infoAdicional;

            if (!string.IsNullOrEmpty(informacaoAdicionalFisco))
            {
                // When fisco information is given, the whole infAdic is rebuilt from infFormatado
                // after the replacements but without the trimming and accent/character removal
                // applied to infCpl above.
                infNFe.infAdic = GetInfoAdicional(informacaoAdicionalFisco, infFormatado);

            }

            if (listaParcelas != null && listaParcelas.Count > 0)
            {
                // valorDinheiro sums the payments whose form has fpg_tipoavistaaprazo equal to 1.
                // For example, payments of 50 and 30 of that type give 80 for GetParcelas.
                decimal valorDinheiro = 0;
                foreach (var dup in formaPagamentoNF)
                {
                    if (dup.FormaPagamento.fpg_tipoavistaaprazo == 1)
                    {
                        valorDinheiro = valorDinheiro + dup.nfp_valor;
                    }
                }
                // Billing is added only for model "55", even when installments were passed for
                // another model.
                if (notaFiscal.ntf_modelo == "55")
                {
                    infNFe.cobr = GetParcelas(Convert.ToString(notaFiscal.ntf_numero), listaParcelas, valorDinheiro, 0);
                }
            }

            if (infNFe.ide.indIntermed == MelbeTro.Domain.Enuns.IndicadorIntermediador.indComIntermediador)
            {
                infNFe.infIntermed = this.GetInfIntermed();
            }

            nfe.infNFe = infNFe;

            // Signing happens before infNFeSupl is built, because GetInfNFeSupl receives the
            // already signed NFe. xmlstr is taken afterwards, so it includes both the signature
            // and the supplement.
            ExtNFe.Assina(nfe, configuracaoServico);

            
            if (notaFiscal.ntf_modelo == "65")
            {
                nfe.infNFeSupl = GetInfNFeSupl(configNFe, configuracaoServico, nfe);
            }

            var xmlstr = ExtNFe.ObterXmlString(nfe);

            listaNFe.Add(nfe);

            if (notaFiscal.ntf_modelo == "55")
            {
                // Local validation runs only for model "55". Its exception text starts with ntf_id
                // followed by "|", before anything is sent.
                var nfeValidacaoAppService = new NfeValidacaoAppService();

                var lstErrors = nfeValidacaoAppService.validaNfe(nfe);
                if (lstErrors.Count > 0)
                {
                    throw new Exception(notaFiscal.ntf_id + "|" + this.ValidarMensagemNota(lstErrors));
                }
            }

            // A new batch number is generated for each call, and the batch holds this single NFe
            // sent synchronously.
            var retorno =
                _servicosNFe.NFeAutorizacao(
                        GeradorNumeroLoteNFe.Gerar(), 
                        MelbeTro.Domain.Enuns.IndicadorSincronizacao.Sincrono, 
                        listaNFe, 
                        false).Retorno;

            MelbeTro.Domain.Entities.NFe.nfeProc nPro = null;

            // A protocol in the batch return is used directly. Otherwise, only for cStat 204 or
            // 539, the protocol is consulted by the key formed from infNFe.Id minus its first
            // three characters.
            if (retorno.protNFe.Count > 0)
            {
                nPro = new MelbeTro.Domain.Entities.NFe.nfeProc()
                {
                    NFe = nfe,
                    protNFe = retorno.protNFe[0],
                    versao = retorno.versao
                };

            }
            else if ((retorno.cStat == 204) || (retorno.cStat == 539))
            {
                var retProtocolo = _servicosNFe.NfeConsultaProtocolo($"{nfe.infNFe.Id.Substring(3)}");
                nPro = new MelbeTro.Domain.Entities.NFe.nfeProc()
                {
                    NFe = nfe,
                    protNFe = retProtocolo.Retorno.protNFe,
                    versao = retProtocolo.Retorno.versao
                };

            }

            // The protocol status, returned or queried, takes priority over the batch status.
            int cStatRetorno = nPro is not null ? nPro.protNFe.infProt.cStat : retorno.cStat;

            // The note is reloaded through the repository, so the status, key and protocol are
            // written to the tracked record.
            var notaErpFiscal = repositoryNF.BuscarPorId(notaFiscal.ntf_id);

            // Only the two authorized codes map to Autorizada and UsoDenegado maps to Denegada;
            // every other code, including batch-level ones, is saved as Rejeitada.
            switch (cStatRetorno)
            {
                case (int)MelbeTro.Domain.Enuns.TipoAutorizacaoNFe.NfeAutorizada:
                case (int)MelbeTro.Domain.Enuns.TipoAutorizacaoNFe.NfeAutorizadaForaPrazo:
                    notaErpFiscal.SetNtf_status((int)MelbeTro.Domain.Enuns.StatusNFe.Autorizada);
                    break;
                case (int)MelbeTro.Domain.Enuns.TipoAutorizacaoNFe.UsoDenegado:
                    notaErpFiscal.SetNtf_status((int)MelbeTro.Domain.Enuns.StatusNFe.Denegada);
                    break;
                default:
                    notaErpFiscal.SetNtf_status((int)MelbeTro.Domain.Enuns.StatusNFe.Rejeitada);
                    break;
            }

            // Without a protocol, only the batch reason and code are stored. With one, the key,
            // protocol number, reason and cStat all come from infProt.
            if (nPro is null)
            {
                notaErpFiscal.SetNtf_xmotivo(retorno.xMotivo);
                notaErpFiscal.SetNtf_cstat(cStatRetorno);
            }
            else
            {
                notaErpFiscal.SetNtf_chaveNfe(nPro.protNFe.infProt.chNFe);
                notaErpFiscal.SetNtf_protocolonfe(nPro.protNFe.infProt.nProt);
                notaErpFiscal.SetNtf_xmotivo(nPro.protNFe.infProt.xMotivo);
                notaErpFiscal.SetNtf_cstat(nPro.protNFe.infProt.cStat);
            }
            // The status is saved before any of the exceptions below, so a rejection stays
            // recorded even though the caller receives an exception.
            repositoryNF.Editar(notaErpFiscal);
            repositoryNF.Salvar();

            //  Abre chamado de suporte caso cStat esteja na faixa de rejeição do retorno SEFAZ
            if (cStatRetorno > 200)
            {
                var abrirChamado = new AberturaChamadoDTO();
                abrirChamado.emp_id = empresa.emp_id;
                abrirChamado.loc_id = local.loc_id;
                abrirChamado.ambiente = "API Gestor web - Emissão de NF-e";
                abrirChamado.descricao = $"Ticket gerado automaticamente pelo Gestor web - Erro ao emitir NF-e: cStat = {cStatRetorno}; xMotivo = {notaFiscal.ntf_xmotivo}; Xml da NF-e em anexo.";
                abrirChamado.origem_ticket = "Gestor web - API";
                // The user id comes from the "UsuarioID" claim of ClaimsPrincipal.Current and is
                // converted to Int64.
                var usuID = ClaimsPrincipal.Current.Claims.Where(c => c.Type == "UsuarioID").DefaultIfEmpty(null).FirstOrDefault();
                abrirChamado.usu_id = Convert.ToInt64(usuID.Value);
                // The attachment is the signed XML built before sending, encoded as a base64 data
                // URI with the application/xml type.
                var streamXmlNfe = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlstr));
                abrirChamado.anexos = new List<AnexoChamadoDTO>();
                abrirChamado.anexos.Add(new AnexoChamadoDTO()
                {
                    id = Guid.NewGuid().ToString(),
                    nomeArquivo = "NFe" + notaFiscal.ntf_chavenfe + ".xml",
                    nome = "Arquivo Xml da NF-e",
                    tipoArquivo = "application/xml",
                    base64 = "data:application/xml;base64," + Convert.ToBase64String(streamXmlNfe.ToArray())
                });
                var helpDesk = new HelpDeskAppService();
                var retornoHelpDesk = helpDesk.AbrirChamado(MelbeTro.Domain.Enuns.SistemaHelpDesk.GestorAPI, abrirChamado);
                // The exception message carries the code and the ticket protocol number returned
                // by the help desk.
                throw new Exception($"{cStatRetorno} - {notaFiscal.ntf_xmotivo} | Ticket de suporte gerado automaticamente: {retornoHelpDesk.numeroProtocolo}");
            }

            // A code of 200 or below with no protocol still ends in an exception carrying the
            // batch reason.
            if (nPro is null)
            {
                throw new Exception($"{cStatRetorno} - {retorno.xMotivo}");
            }

            //  Gravar Xml Distribuição Nfe
            var xmlDistribuicao = MelbeTro.Domain.Services.FuncoesXml.ClasseParaXmlString(nPro);
            var xmlNfeRepository = new MelbeTro.Data.Repositories.MongoDbRepository<MelbeTro.Domain.Entities.XmlNfe>();

            var xmlNfe = new MelbeTro.Domain.Entities.XmlNfe();
            xmlNfe.chaveNfe = nPro.protNFe.infProt.chNFe;
            xmlNfe.xmlDistribuicao = MelbeTro.Helpers.NFeHelper.Zip(xmlDistribuicao);
            xmlNfeRepository.Incluir(xmlNfe);

            //  Enviar Automaticamente XML NFe
            if (notaFiscal.ntf_status == (int)StatusNFe.Autorizada && !string.IsNullOrEmpty(notaFiscal.ntf_emaildest.Endereco))
            {
                EnviarEmailNFe(empresa, notaFiscal, nPro.NFe.infNFe.total.ICMSTot.vNF, xmlDistribuicao);
            }


            // The batch return is returned even when nPro was filled from the protocol
            // consultation.
            return retorno; 
        }
    }
}
