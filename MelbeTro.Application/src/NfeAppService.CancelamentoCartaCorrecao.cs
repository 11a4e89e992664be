/*
 * Cancels an issued electronic invoice or records a correction letter for it by sending the event
 * to the tax authority's event service, then updates local data only if the authority accepts it.
 * Both methods first find the invoice by location id and access key and count the events already
 * stored for that key. On acceptance, each method stores the event record, builds an archived XML
 * from the request event and the response, saves it in a MongoDB repository and emails it to the
 * customer's active addresses that are flagged for invoice mail. Cancellation also reverses the
 * financial and stock records linked to the invoice. Both methods return the authority's response
 * whether or not it was accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using System.Net.Mail;
using MelbeTro.Domain;
using Newtonsoft.Json;
using MelbeTro.Domain.Entities;
using System.Data.Entity;
using System.Data.SqlClient;
using MelbeTro.Application.Reports;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Domain.Services;
using MelbeTro.Agents.NFe;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;
using Consts = MelbeTro.Domain.Enuns;
using NFeeEntities = MelbeTro.Domain.Entities.NFe;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class NfeAppService : Domain.Interfaces.Application.INfeAppService
    {
         /// <summary>
        /// Realiza o cancelamento da NFe
        /// </summary>
        /// <param name="localId">Id da empresa fiscal</param>
        /// <param name="modeloDocumento">Modelo do documento fiscal eletrônico: 55 – NF-e emitida em substituição ao modelo 1 ou 1A - 65 – NFC-e</param>
        public object Cancelar(long localId, string chaveNFe, string justificativaCancelamento, int modeloDocumento = 55)
        {
            // Every repository below is built on this one context, so they share tracked entities
            // and the same database connection settings.
            var ctx = new MelbeTroContext();
            var localRepository = new LocalRepository(ctx);
            var configuracaoServico = ConfiguracaoServicoNFe(localId, modeloDocumento, false);
            var local = localRepository.BuscarPorId(localId);
            var servico = new ServicosNFe(configuracaoServico);
            var notaFiscalRepository = new NotaFiscalRepository(ctx);
            // The invoice must match both the location and the access key, so a key that belongs
            // to another location is not found.
            var notaFiscal = notaFiscalRepository.Buscar(n => n.loc_id == localId && n.ntf_chavenfe == chaveNFe);
                            
            // This check runs before anything is sent, so a missing invoice never reaches the
            // authority.
            if (notaFiscal == null)
            {
                throw new Exception("Documento eletronico não encontrado!");
            }

            var eventosNfeRepository = new EventosNfeRepository(ctx);
            var idPessoa = notaFiscal.pes_id;

            DateTime dhCancelamento = DateTime.Now;
            // The sequence is the number of events already stored for this key plus one. For
            // example, two stored events give 3. If the query throws, the sequence stays 0.
            int sequenciaEvento = 0;

            try
            {
                List<EventosNfe> eventos = eventosNfeRepository.Consultar(e => e.evt_chavenfe == chaveNFe).ToList();
                if (eventos != null)
                {
                    sequenciaEvento = eventos.Count;
                    sequenciaEvento++;
                }
                else
                {
                    sequenciaEvento = 1;
                }
            }
            catch
            {
                sequenciaEvento = 0;
            }

            // The computed sequence is not passed here: the first two arguments are fixed at 1.
            // The sequence is only written to the local event record.
            var retorno = servico.RecepcaoEventoCancelamento(1, 1, notaFiscal.ntf_protocolonfe, notaFiscal.ntf_chavenfe, justificativaCancelamento, local.loc_cnpj.Numero).Retorno;
            
            // Only the first returned event is checked. Any of these four statuses counts as
            // success. An empty list or any other status skips every local change, and the
            // response is simply returned.
            if (retorno.retEvento != null && retorno.retEvento.Any() && ((retorno.retEvento[0].infEvento.cStat == 135) || (retorno.retEvento[0].infEvento.cStat == 101) || (retorno.retEvento[0].infEvento.cStat == 573) || (retorno.retEvento[0].infEvento.cStat == 218)))
            {
                // The invoice is marked cancelled and committed before the reversals below run. If
                // a later step throws, the invoice stays cancelled.
                notaFiscal.SetNtf_status(Convert.ToInt32(Domain.Enuns.StatusNFe.Cancelada));
                notaFiscalRepository.Editar(notaFiscal);
                notaFiscalRepository.Commit();

                // A null purpose is read as 0, so it matches neither branch and skips straight to
                // the steps that run for every purpose.
                if (notaFiscal.ntf_finalidade.GetValueOrDefault() == (int)NotaFiscalFinalidade.AccopladaMovimento)
                {
                    var appMovimento = new AntecipacaoMovimentoAppService();
                    appMovimento.EstornaMoEstornarMovimentoAntecipacao(notaFiscal.ntf_id);
                }
                else if (notaFiscal.ntf_finalidade.GetValueOrDefault() == (int)FinalidadeNfe.DevolucaoMercadoria)
                {
                    // A goods-return invoice reverses its customer/supplier advance and then
                    // cancels its stored return data.
                    var appAntCliForn = new AntecipacaoClienteFornecedorAppService(null);
                    appAntCliForn.EstornaAntecipacaoClienteFornecedor(notaFiscal.ntf_id);

                    var appDev = new NotaFiscalDevolucaoAppService(null);
                    appDev.CancelarDadosDevolucao(localId, notaFiscal.ntf_id);
                }

                // Payables and receivables are cancelled whatever the invoice's purpose.
                var appContasPagarReceber = new ContasPagarReceberAppService(null);
                appContasPagarReceber.CancelarContaPagarReceber(notaFiscal.ntf_id);

                // Commission cancellation and card receipt deletion happen only when the stored
                // model equals the NFe model, not for other document models.
                if (Convert.ToInt32(notaFiscal.ntf_modelo) == Convert.ToInt32(ModeloDocumentoNFe.NFe))
                {
                    var appComissao = new ComissaoAppService(null);
                    appComissao.cancelarComissao(notaFiscal.ntf_id);

                    var appRecebimentoCartao = new RecebimentoCartaoAppService(null);
                    appRecebimentoCartao.ExcluirPorNota(notaFiscal.ntf_id);
                }

                // Stock movements of the invoice are reversed for every accepted cancellation.
                var appNota = new EstoqueAppService(null);
                appNota.CancelarEstoqueNota(notaFiscal.ntf_id);

				// The record pairs the local request time and the computed sequence with the
				// authority's registration time and protocol number.
				var EventosNfe = new EventosNfe(chaveNFe, Consts.TipoRecepcaoEvento.Cancelamento, dhCancelamento, sequenciaEvento, justificativaCancelamento, Convert.ToDateTime(retorno.retEvento[0].infEvento.dhRegEvento), retorno.retEvento[0].infEvento.nProt);
                eventosNfeRepository.Inserir(EventosNfe);
                eventosNfeRepository.Commit();

                // The archived XML combines the request event, rebuilt with the invoice authorisation
                // protocol that was sent, and the authority's response, under the response version.
                var xmlString = FuncoesXml.ClasseParaXmlString(new NFeeEntities.Servicos.Evento.procEventoNFe()
                {
                    versao = retorno.versao,
                    evento = GeraObjetoEventoCancelamentoNfe(configuracaoServico, 1, notaFiscal.ntf_protocolonfe, notaFiscal.ntf_chavenfe, justificativaCancelamento, local.loc_cnpj.Numero, dhCancelamento),
                    retEvento = retorno.retEvento[0]
                });
                                
                // The cancellation XML is stored compressed, keyed by the access key taken from
                // the response.
                MongoDbRepository<XmlCancelamentoNfe> repository = new MongoDbRepository<XmlCancelamentoNfe>();
                repository.Incluir(new XmlCancelamentoNfe()
                {
                    chaveNfe = retorno.retEvento[0].infEvento.chNFe,
                    xmlDeCancelamento = NFeHelper.Zip(xmlString)
                });

                EnviaEmailAppService appEnviaEmail = new EnviaEmailAppService();
                PessoaEmailRepository pesEmailRepository = new PessoaEmailRepository(ctx);
                // Recipients are the invoice's person's addresses that are both active and flagged
                // to receive invoices.
                List<PessoaEmail> pesEmail = pesEmailRepository.Consultar(e => e.pes_id == idPessoa && e.pem_enviarnfe == true && e.pem_ativo == true).ToList();
                List<String> CollectionMail = new List<string>();
                // With no qualifying address, no email is sent, but every change above has already
                // been committed.
                if (pesEmail.Count > 0)
                {
                    foreach (var email in pesEmail)
                    {
                        CollectionMail.Add(email.pem_email.Endereco);
                    }

                    var attachments = new List<ArquivoAnexoEmail>();

                    // The XML attachment is encoded as UTF-8, so accented characters, such as
                    // in the justification, are kept in the attached file.
                    attachments.Add(new ArquivoAnexoEmail
                    {
                        Nome = "Can-" + chaveNFe + ".xml",
                        Tipo = "text/xml",
                        Conteudo = System.Text.Encoding.UTF8.GetBytes(xmlString)
                    });

                    appEnviaEmail.EnviarEmailMelbeTro("Gestor web - Sistema de Gestão",
                        "Notificação de cancelamento da NF-e nº:" + notaFiscal.ntf_numero.ToString() + ".", true, CollectionMail, attachments);
                }
            }
            return retorno;
        }

        /// <summary>
        /// Realiza a carta de correção da NFe
        /// </summary>
        public object EmitirCartaCorrecao(long localId, string chaveNFe, string textoCorrecao)
        {
            var ctx = new MelbeTroContext();
            var localRepository = new LocalRepository(ctx);
            // Correction letters always use document model 55.
            var configuracaoServico = ConfiguracaoServicoNFe(localId, 55, false);
            var servico = new ServicosNFe(configuracaoServico);
            var local = localRepository.BuscarPorId(localId);
            var notaFiscalRepository = new NotaFiscalRepository(ctx);
            var notaFiscal = notaFiscalRepository.Buscar(n => n.loc_id == localId && n.ntf_chavenfe == chaveNFe);
            var idPessoa = notaFiscal.pes_id;

            var eventosNfeRepository = new EventosNfeRepository(ctx);
            var sequenciaEvento = 0;
            DateTime dhCarta = DateTime.Now;

            // The count covers every stored event for the key, cancellations included. For
            // example, one earlier letter gives sequence 2.
            var eventos = eventosNfeRepository.Consultar(e => e.evt_chavenfe == chaveNFe).ToList();
            if (eventos != null)
            {
                sequenciaEvento = eventos.Count;
                sequenciaEvento++;
            }
            else
            {
                sequenciaEvento = 1;
            }
            
            // Unlike cancellation, the computed sequence is sent to the authority here, so it must
            // be the next unused number for the key.
            var retorno = servico.RecepcaoEventoCartaCorrecao(1, sequenciaEvento, notaFiscal.ntf_chavenfe, textoCorrecao, local.loc_cnpj.Numero).Retorno;

            // Only status 135 is accepted for a correction letter.
            if (retorno.retEvento != null && retorno.retEvento.Any() && retorno.retEvento[0].infEvento.cStat == 135)
            {
                var eventosNfe = new EventosNfe(notaFiscal.ntf_chavenfe, Consts.TipoRecepcaoEvento.CartaCorrecao, dhCarta, sequenciaEvento, textoCorrecao, Convert.ToDateTime(retorno.retEvento[0].infEvento.dhRegEvento), retorno.retEvento[0].infEvento.nProt);                
                eventosNfeRepository.Inserir(eventosNfe);
                eventosNfeRepository.Commit();

                var xmlString = FuncoesXml.ClasseParaXmlString(new NFeeEntities.Servicos.Evento.procEventoNFe()
                {
                    versao = retorno.versao,
                    evento = GeraObjetoEventoCceNfe(configuracaoServico, sequenciaEvento, notaFiscal.ntf_chavenfe, textoCorrecao, local.loc_cnpj.Numero, dhCarta),
                    retEvento = retorno.retEvento[0]
                });
                                
                // Letters are stored uncompressed together with their sequence, so several letters
                // for one key can be told apart.
                MongoDbRepository<XmlCartaCorrecaoNfe> repository = new MongoDbRepository<XmlCartaCorrecaoNfe>();
                repository.Incluir(new XmlCartaCorrecaoNfe()
                {
                    chaveNfe = retorno.retEvento[0].infEvento.chNFe,
                    xmlCCe = xmlString,
                    sequenciaEvento = sequenciaEvento
                });
                
                EnviaEmailAppService appEnviaEmail = new EnviaEmailAppService();
                PessoaEmailRepository pesEmailRepository = new PessoaEmailRepository(ctx);
                List<PessoaEmail> pesEmail = pesEmailRepository.Consultar(e => e.pes_id == idPessoa && e.pem_enviarnfe == true && e.pem_ativo == true).ToList();

                if (pesEmail.Count > 0)
                {
                    List<String> CollectionMail = new List<string>();
                    foreach (var email in pesEmail)
                    {
                        CollectionMail.Add(email.pem_email.Endereco);
                    }
                                        
                    // Attachment names carry the sequence. For example, the second letter for a
                    // key is named "CCe" + key + "_2.xml", and its PDF gets the same name ending
                    // in ".pdf".
                    var attachments = new List<ArquivoAnexoEmail>();
                    attachments.Add(new ArquivoAnexoEmail
                    {
                        Nome = "CCe" + chaveNFe + "_" + sequenciaEvento.ToString() + ".xml",
                        Tipo = "text/xml",
                        Conteudo = System.Text.Encoding.UTF8.GetBytes(xmlString)
                    });

                    // The PDF is attached only if the authorised invoice XML is found in MongoDB.
                    // Otherwise the email carries just the XML.
                    var xNF = new MongoDbRepository<XmlNfe>().BuscarPor(n => n.chaveNfe == chaveNFe).DefaultIfEmpty(null).FirstOrDefault();
                    if (xNF != null)
                    {
                        var nfeProc = new MelbeTro.Domain.Entities.NFe.nfeProc();
                        // The uncompressed distribution XML is used when present. Otherwise the
                        // compressed copy is unzipped.
                        var nfeProcDoc = FuncoesXml.XmlStringParaClasse<MelbeTro.Domain.Entities.NFe.nfeProc>(xNF.xmlDistribuicaoNfe ?? NFeHelper.Unzip(xNF.xmlDistribuicao));

                        // The PDF is rendered from the parsed invoice, together with the key and
                        // the sequence of this letter.
                        CceAppService appCce = new CceAppService(nfeProcDoc);

                        attachments.Add(new ArquivoAnexoEmail
                        {
                            Nome = "CCe" + chaveNFe + "_" + sequenciaEvento.ToString() + ".pdf",
                            Tipo = "application/pdf",
                            Conteudo = appCce.Gerar(chaveNFe, sequenciaEvento)
                        });
                    }

                    // This mail goes through the sending path tied to the location's company id,
                    // whereas cancellation mail uses a different sending method.
                    appEnviaEmail.EnviaEmailSistema(local.emp_id, CollectionMail, "Gestor web - Sistema de Gestão",
                        "Notificação de carta de correção da NF-e nº:" + notaFiscal.ntf_numero.ToString() + ".", attachments);
                }
            }

            // A rejected letter returns the response unchanged, with no event stored and no email
            // sent.
            return retorno;
        }
    }
}
