/*
 * Builds the recipient block of an NFC-e for a web point of sale and submits an already signed
 * NFC-e XML for synchronous authorization. GetDestinatarioPdvWeb reads the local's NFe
 * configuration to pick the recipient name, then copies the address from the NotaFiscal with
 * accents removed. EmissaoNFCePdvWeb validates the signature, deserializes the XML, refuses model
 * NFe documents and sends a one-note batch. If the reply carries no protocol, it queries one by
 * access key. An authorized result is stored as nfeProc XML in a MongoDB repository, and the batch
 * reply is returned in every case.
 */
using MelbeTro.Agents.NFe;
using MelbeTro.Agents.NFe.Retorno;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {
        #region NFCe Pdv Web

        protected dest GetDestinatarioPdvWeb(long idLocal, NotaFiscal notaFiscal)
        {
            #region Destinatário
            var localRepository = new LocalConfigNFeRepository(new MelbeTroContext());

            // The configuration is read on each call with a new context, so changes to the local's
            // settings apply to the next emission.
            var localConfig = localRepository.Buscar(c => c.loc_id == idLocal);
            var destinatario = new dest(_versaoServico);
            // When lcn_ambienteemissao equals 2, the fixed name below replaces the buyer's name
            // from the note.
            if (localConfig.lcn_ambienteemissao == 2)
            {
                destinatario.xNome = "CONSUMIDOR NÃO IDENTIFICADO";
            }
            else
            {
                destinatario.xNome = notaFiscal.ntf_nomedest;
            }
            destinatario.CPF = notaFiscal.ntf_cnpjcpfdest;
            destinatario.indIEDest = indIEDest.NaoContribuinte;

            // Email is optional in the recipient block, so it is set only when the note has a
            // non-empty address.
            if (!string.IsNullOrEmpty(notaFiscal.ntf_emaildest.Endereco))
            {
                destinatario.email = notaFiscal.ntf_emaildest.Endereco;
            }

            destinatario.enderDest = new enderDest()
            {
                CEP = notaFiscal.ntf_cepdest.CodigoCep,
                cMun = notaFiscal.ntf_codigoibgemundest,
                cPais = 1058,
                nro = string.IsNullOrEmpty(notaFiscal.ntf_numeroenderecodest) ? "SN" : notaFiscal.ntf_numeroenderecodest,
                UF = notaFiscal.ntf_ufdest,
                xBairro = TextoHelper.RemoverAcentos(notaFiscal.ntf_bairrodest),
                xLgr = TextoHelper.RemoverAcentos(notaFiscal.ntf_logradourodest),
                xMun = TextoHelper.RemoverAcentos(notaFiscal.ntf_municipiodest),
                xPais = TextoHelper.RemoverAcentos(notaFiscal.ntf_paisdest)
            };
            #endregion
            return destinatario;
        }

        public retEnviNFe EmissaoNFCePdvWeb(long codigoLocal, string conteudoXmlNfce)
        {
            #region Emissão

            // The service is configured for model 65, matching the model check below.
            var notaFiscalService = new ServicosNFe(ConfiguracaoServicoNFe(codigoLocal, 65, false));
            var listNFe = new List<NFe>();

            // The signature is checked before parsing, so an invalid file throws before anything
            // is sent.
            var assinaturaValida = FuncoesXml.ValidarAssinaturaXml(conteudoXmlNfce);
            if (!assinaturaValida)
                throw new Exception("A assinatura digital do arquivo XML da NFC-e não é valida!");

            var nfe = FuncoesXml.XmlStringParaClasse<NFe>(conteudoXmlNfce);

            // Only the NFe model is refused here; any other model value continues to
            // authorization.
            if (nfe.infNFe.ide.mod == ModeloDocumentoNFe.NFe)
                throw new Exception("Para emissão de uma NFC-e, o modelo do documento fiscal deve ser 65.");

            listNFe.Add(nfe);

            // A synchronous batch of one note, so the reply can carry that note's protocol
            // directly.
            var retorno = notaFiscalService.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, listNFe, false).Retorno;

            nfeProc nfeProc = null;

            if (retorno.protNFe.Count > 0)
                nfeProc = new nfeProc()
                {
                    NFe = nfe,
                    protNFe = retorno.protNFe[0],
                    versao = retorno.versao
                };
            else
            {
                // Substring(3) drops the first three characters of infNFe.Id, leaving the access
                // key the protocol query takes.
                var consulta = notaFiscalService.NfeConsultaProtocolo(nfe.infNFe.Id.Substring(3));

                nfeProc = new nfeProc()
                {
                    NFe = nfe,
                    protNFe = consulta.Retorno.protNFe,
                    versao = consulta.Retorno.versao
                };
            }

            // Any status code other than 100, 150 or 110 leaves the note as rejected.
            var statusEmissao = StatusNFe.Rejeitada;

            // The status is read from the protocol held in nfeProc, whether it came in the batch
            // reply or from the later query, otherwise from the batch reply's own cStat.
            switch (nfeProc.protNFe != null && nfeProc.protNFe.infProt != null ? nfeProc.protNFe.infProt.cStat : retorno.cStat)
            {
                case 150:
                case 100:
                    statusEmissao = StatusNFe.Autorizada;
                    break;
                case 110:
                    statusEmissao = StatusNFe.Denegada;
                    break;

                default:
                    break;
            }


            if (statusEmissao == StatusNFe.Autorizada)
            {
                // The stored XML is the note joined with its protocol, not the XML as received.
                var xmlString = FuncoesXml.ClasseParaXmlString(nfeProc);

                var mongoRepositor = new MongoDbRepository<XmlNfe>();

                mongoRepositor.Incluir(new XmlNfe()
                {
                    chaveNfe = nfeProc.protNFe.infProt.chNFe,
                    xmlDistribuicaoNfe = xmlString
                });
            }

            // The batch reply is returned even when the protocol came from the later query, so its
            // protNFe list may be empty.
            return retorno;
            #endregion
        }
        #endregion
    }
}
