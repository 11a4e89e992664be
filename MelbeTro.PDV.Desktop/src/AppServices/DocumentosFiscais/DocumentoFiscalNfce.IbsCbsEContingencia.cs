/*
 * Builds the per-item IBS/CBS tax group from a local database row, sums item IS and IBS/CBS values
 * into document totals, calls the HTTP API to emit NF-e XML, check service status and fetch a
 * fiscal note, and resends or converts NFC-e notes kept locally in contingency. In
 * EnviarNfceEmContingencia, GetNotaFiscal may first update the local status. If the note is still
 * in contingency, its stored XML is decoded. Normal-emission notes are then re-dated and
 * re-signed, sent to the NFC-e or NF-e endpoint, and an accepted result is stored as a zipped
 * nfeProc. EnviarTransformarNFCeComoDavLS instead turns a contingency note into a non-fiscal
 * record. Each method opens its own repositories and BancoDados context per call.
 */
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Agents.NFe;
using MelbeTro.Agents.NFe.Retorno;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado;
using InformacoesIbsCbs = MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Cbs;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Ibs;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Entities.NFe.Servicos.Status;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using System.Net.Http;
using System.Text;
using System.IO.Compression;
using System.Drawing.Imaging;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using MelbeTro.PDV.Desktop.DTO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Domain.Entities.NFe.Protocolo;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        private Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.IBSCBS GetIbsCbs(int notaFiscalItemId)
        {
            // A new BancoDados context is opened on each call, and Buscar looks up the IBS/CBS row
            // by the item id.
            var repositorioItemIbsCbs = new RepositorioBase<NfItemIbsCbs>(new BancoDados());
            var itemIbsCbs = repositorioItemIbsCbs.Buscar(ic => ic.NotaFiscalItemId == notaFiscalItemId);

            // Null means the item has no IBS/CBS data. Once a row exists, every nullable rate or
            // value column below falls back to 0 instead.
            if (itemIbsCbs == null)
            {
                return null;
            }

            // State IBS group. gDif and gRed stay null unless their deciding percentage column is
            // filled (see CriarDiferimento and CriarReducao).
            var gIBSUF = new InformacoesIbsCbs.InformacoesIbs.gIBSUF
            {
                pIBSUF = itemIbsCbs.nic_aliqibsuf ?? 0,
                gDif = CriarDiferimento(itemIbsCbs.nic_percdifibsuf, itemIbsCbs.nic_valordifibsuf),
                gRed = CriarReducao(itemIbsCbs.nic_aliqefetibsuf, itemIbsCbs.nic_percreducibsuf),
                vIBSUF = itemIbsCbs.nic_valoribsuf ?? 0
            };

            // Municipal IBS group, built from the municipal columns by the same rules as the state
            // group.
            var gIBSMun = new InformacoesIbsCbs.InformacoesIbs.gIBSMun
            {
                pIBSMun = itemIbsCbs.nic_aliqibsmun ?? 0,
                gDif = CriarDiferimento(itemIbsCbs.nic_percdifibsmun, itemIbsCbs.nic_valordifibsmun),
                gRed = CriarReducao(itemIbsCbs.nic_aliqefetibsmun, itemIbsCbs.nic_percreducibsmun),
                vIBSMun = itemIbsCbs.nic_valoribsmun ?? 0
            };

            // CBS group, built from the CBS columns by the same rules as the IBS groups.
            var gCBS = new InformacoesIbsCbs.InformacoesCbs.gCBS
            {
                pCBS = itemIbsCbs.nic_aliqcbs ?? 0,
                gDif = CriarDiferimento(itemIbsCbs.nic_percdifcbs, itemIbsCbs.nic_valordifcbs),
                gRed = CriarReducao(itemIbsCbs.nic_aliqefetcbs, itemIbsCbs.nic_percreduccbs),
                vCBS = itemIbsCbs.nic_valorcbs ?? 0
            };

            // vIBS is derived, not read: state 12.50 plus municipal 3.10 gives 15.60, and a null
            // part counts as 0.
            var gIBSCBS = new InformacoesIbsCbs.gIBSCBS
            {
                vBC = itemIbsCbs.nic_valorbcibscbs ?? 0,
                gIBSUF = gIBSUF,
                gIBSMun = gIBSMun,
                vIBS = (itemIbsCbs.nic_valoribsuf ?? 0) + (itemIbsCbs.nic_valoribsmun ?? 0),
                gCBS = gCBS
            };

            // Montar o objeto IBSCBS principal
            return new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.IBSCBS
            {
                CST = EnumHelper.ParseXmlEnum<CSTIBSCBS>(itemIbsCbs.cst_codigo),
                cClassTrib = itemIbsCbs.cct_codigo,
                gIBSCBS = gIBSCBS
            };

        }
        //auxiliares.
        private InformacoesIbsCbs.gDif CriarDiferimento(decimal? pAliqDif, decimal? vDif)
        {
            // Presence depends only on the deferral percentage. With pAliqDif 40 and vDif null,
            // the group is built with pDif 40 and vDif 0.
            if (!pAliqDif.HasValue) return null;
            return new InformacoesIbsCbs.gDif
            {
                pDif = pAliqDif.GetValueOrDefault(),
                vDif = vDif.GetValueOrDefault()
            };
        }
        /// <summary>
        /// Builds the reduction group or returns null.
        /// </summary>
        private InformacoesIbsCbs.gRed CriarReducao(decimal? pAliqEfet, decimal? pRedAliq)
        {
            // Presence depends on the reduction percentage, not the effective rate. A null
            // pAliqEfet with pRedAliq 60 yields pAliqEfet 0 and pRedAliq 60.
            if (!pRedAliq.HasValue) return null;
            return new InformacoesIbsCbs.gRed
            {
                pAliqEfet = pAliqEfet.GetValueOrDefault(),
                pRedAliq = pRedAliq.GetValueOrDefault()
            };
        }
        /// <summary>
        /// Totals the selective tax (IS) over the document items.
        /// </summary>
        private Domain.Entities.NFe.Informacoes.Total.ISTot GetTotalizadoresIS(List<Domain.Entities.NFe.Informacoes.Detalhe.det> det)
        {
            // The null-conditional on imposto skips items that have no tax block at all, as well
            // as items without an IS group.
            var listaIS = det.Where(x => x.imposto?.IS != null).ToList();

            if (!listaIS.Any())
            {
                // Null, not a zero total, when no item carries IS.
                return null;
            }
            // For example, items with vIS 1.20 and 0.80 give vIS 2.00.
            return new Domain.Entities.NFe.Informacoes.Total.ISTot
            {
                vIS = listaIS.Sum(x => x.imposto.IS.vIS)
            };
        }
        /// <summary>
        /// Builds the IBS/CBS total block from the item groups that GetIbsCbs fills.
        /// </summary>
        private Domain.Entities.NFe.Informacoes.Total.IbsCbs.IBSCBSTot GetTotalizadoresIbsCbs(List<Domain.Entities.NFe.Informacoes.Detalhe.det> det)
        {
            // Only items with an IBSCBS group count. With none, the method returns null rather
            // than a block of zeros.
            var listaIbsCbs = det.Where(x => x.imposto?.IBSCBS != null).ToList();

            if (!listaIbsCbs.Any())
            {
                return null;
            }
            // State totals sum deferred values and item state IBS. Any missing nested group adds
            // 0, and vDevTrib is fixed at 0.
            var gIBSUFTotal = new Domain.Entities.NFe.Informacoes.Total.IbsCbs.Ibs.gIBSUFTotal
            {
                vDif = listaIbsCbs.Sum(x => x.imposto.IBSCBS.gIBSCBS?.gIBSUF?.gDif?.vDif ?? 0),
                vDevTrib = 0,                      
                vIBSUF = listaIbsCbs.Sum(x => x.imposto.IBSCBS.gIBSCBS?.gIBSUF?.vIBSUF ?? 0)
            };

            // Municipal totals follow the same pattern as the state totals.
            var gIBSMunTotal = new Domain.Entities.NFe.Informacoes.Total.IbsCbs.Ibs.gIBSMunTotal
            {
                vDif = listaIbsCbs.Sum(x => x.imposto.IBSCBS.gIBSCBS?.gIBSMun?.gDif?.vDif ?? 0),
                vDevTrib = 0,
                vIBSMun = listaIbsCbs.Sum(x => x.imposto.IBSCBS.gIBSCBS?.gIBSMun?.vIBSMun ?? 0)
            };
            // In vIBS an item counts only when both its municipal and state values exist. If
            // either is null, the lifted addition gives null and the item adds 0. Presumed-credit
            // fields are fixed at 0.
            var gIBSTotal = new Domain.Entities.NFe.Informacoes.Total.IbsCbs.Ibs.gIBSTotal()
            {
                gIBSUF = gIBSUFTotal,
                gIBSMun = gIBSMunTotal,
                vIBS = listaIbsCbs.Sum(x => (x.imposto.IBSCBS.gIBSCBS?.gIBSMun?.vIBSMun + x.imposto.IBSCBS.gIBSCBS?.gIBSUF?.vIBSUF) ?? 0),
                vCredPres = 0,
                vCredPresCondSus = 0,
            };
            // CBS totals sum deferred values and item CBS. Return and presumed-credit fields are
            // fixed at 0.
            var gCBSTotal = new Domain.Entities.NFe.Informacoes.Total.IbsCbs.Cbs.gCBSTotal
            {
                vDif = listaIbsCbs.Sum(x => x.imposto.IBSCBS.gIBSCBS?.gCBS?.gDif?.vDif ?? 0),
                vDevTrib = 0,
                vCBS = listaIbsCbs.Sum(x => x.imposto.IBSCBS.gIBSCBS?.gCBS?.vCBS ?? 0),
                vCredPres = 0,
                vCredPresCondSus = 0,
            };
            // The base vBCIBSCBS is the sum of each item's vBC, with missing groups adding 0.
            return new Domain.Entities.NFe.Informacoes.Total.IbsCbs.IBSCBSTot
            {
                vBCIBSCBS = listaIbsCbs.Sum(x => x.imposto.IBSCBS.gIBSCBS?.vBC ?? 0),
                gIBS = gIBSTotal,                     
                gCBS = gCBSTotal,
            };
        }

        /// <summary>
        /// Posts the NF-e XML as a multipart form to the API's EmitirNFePdv route and returns the
        /// first element of the JSON array in the reply.
        /// </summary>
        private retEnviNFe EfetuarRequisicaoNfe(string xmlNfe)
        {
            // The XML goes as UTF-8, as the API reads it (NfeAppService.EmitirNFePdv), so its signature holds.
            var utf8 = new UTF8Encoding();
            byte[] stringToArray = utf8.GetBytes(xmlNfe);

            MultipartFormDataContent form = new MultipartFormDataContent();
            ByteArrayContent conteudoXml = new ByteArrayContent(stringToArray);

            conteudoXml.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("text/xml");
            // The XML bytes go as a single part named xmlChave, with file name chaveNfe.xml and
            // content type text/xml.
            form.Add(conteudoXml, "xmlChave", "chaveNfe.xml");

            var http = new MelbeTro.PDV.Desktop.Util.Http();

            var path = Program.ApiMelbeTro + "nfe/EmitirNFePdv";

            // The post runs before the try, so only the status check and deserialization below are
            // covered by the catch.
            var response = http.Post(path, form, true);

            try
            {
                if (response.Item1 == System.Net.HttpStatusCode.OK)
                {
                    var json = new System.Web.Script.Serialization.JavaScriptSerializer();

                    var retorno = json.Deserialize<List<retEnviNFe>>(response.Item2);

                    // First throws on an empty array. That exception, like a parse failure, ends
                    // in the catch and yields an empty retEnviNFe.
                    return retorno.First();
                }
                else
                {
                    // A non-OK status also yields an empty retEnviNFe. Callers must check protNFe
                    // before reading a protocol.
                    return new retEnviNFe();
                }

            }
            catch (Exception ex)
            {
                return new retEnviNFe();
            }
        }

        /// <summary>
        /// Shows a warning toast on the main window for a note authorized with alerts.
        /// </summary>
        private void ExibirAlertaAutorizacao(long numeroNota, string motivo, List<MensagemSefaz> alertas)
        {
            var formPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];
            // No toast is shown when FormPrincipal is not among the open forms.
            if (formPrincipal == null) return;

            // Alerts are joined as "cMsg - xMsg" with " | " between them, for example "A1 - x | A2
            // - y". With a null or empty list, motivo is shown instead.
            string mensagemAlerta = alertas != null && alertas.Count > 0
                ? string.Join(" | ", alertas.Select(a => a.cMsg + " - " + a.xMsg))
                : motivo;

            // The text is escaped for JavaScript, so quotes in SEFAZ messages cannot break the
            // single-quoted literal passed to EvaluateJs.
            string mensagemNota = System.Web.HttpUtility.JavaScriptStringEncode(
                "Nota nº " + numeroNota + " autorizada com alerta: " + mensagemAlerta);

            formPrincipal.EvaluateJs("$.growl({ message: '" + mensagemNota + "' }, { type: 'warning', allow_dismiss: true, placement: { from: 'top', align: 'right' }, delay: 8000, offset: { x: 20, y: 85 } });");
        }

        /// <summary>
        /// Queries the service status for model 65 by default. Offline, on a non-OK reply or on any
        /// exception, it returns an empty retConsStatServ.
        /// </summary>
        private retConsStatServ StatusServicoNfce(int modeloDocumento = 65)
        {
            if (Internet.Conectado())
            {
                try
                {
                    var http = new MelbeTro.PDV.Desktop.Util.Http();

                    var path = Program.ApiMelbeTro + "nfe/StatusServico?modeloDocumento=" + modeloDocumento.ToString();

                    var response = http.Get(path, true);

                    if (response.Item1 == System.Net.HttpStatusCode.OK)
                    {
                        var json = new System.Web.Script.Serialization.JavaScriptSerializer();

                        // The body is read first as an array. If the array is empty, the same body
                        // is read again as a single object.
                        var retornoLista = json.Deserialize<List<retConsStatServ>>(response.Item2);

                        if (retornoLista.Count > 0)
                        {
                            return retornoLista.FirstOrDefault();
                        }
                        else
                        {
                            return json.Deserialize<retConsStatServ>(response.Item2);
                        }
                    }
                    else
                    {
                        return new retConsStatServ();
                    }
                }
                catch (Exception ex)
                {
                    return new retConsStatServ();
                }
            }
            else
            {
                return new retConsStatServ();
            }
        }


        /// <summary>
        /// Fetches the server copy of a fiscal note by id. It returns null when offline, when
        /// Program.connectionApi is false, or on a non-OK status.
        /// </summary>
        private NotaDTO GetNotaFiscal(long notaFiscalId)
        {
            if (Internet.Conectado() && Program.connectionApi == true)
            {
                var http = new MelbeTro.PDV.Desktop.Util.Http();

                var url = Program.ApiMelbeTro + "notafiscal/GetNotaFiscal?ntf_id=" + notaFiscalId;

                var response = http.Get(url, true);

                if (response.Item1 == System.Net.HttpStatusCode.OK)
                {
                    var json = new JavaScriptSerializer();

                    // No try wraps this call, so a deserialization error reaches the caller.
                    return json.Deserialize<NotaDTO>(response.Item2);

                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Converts a contingency NFC-e into a non-fiscal record. Notes in any other status are
        /// left untouched, yet get the same success text.
        /// </summary>
        public override string EnviarTransformarNFCeComoDavLS(string chave)
        {
            var repositorioNotaFiscal = new RepositorioBase<NotaFiscal>(new BancoDados());

            var notaFiscal = repositorioNotaFiscal.Buscar(x => x.ntf_chavenfe == chave);

            if (notaFiscal.ntf_status == (int)StatusNotaFiscalPdv.Contingencia)
            {
                var repositorioXmlNfce = new RepositorioBase<XmlNfe>(new BancoDados());
                var xmlNfe = repositorioXmlNfce.Buscar(x => x.xml_chave == chave);
                var xml = "";
                
                // Stored XML is unzipped only when xml_compactado is true. When it is false or
                // null, the bytes are decoded as UTF-8.
                if (xmlNfe.xml_compactado.HasValue)
                {
                    if (xmlNfe.xml_compactado.Value)
                    {
                        xml = NFeHelper.Unzip(xmlNfe.xml_arquivo);
                    }
                    else
                    {
                        xml = Encoding.UTF8.GetString(xmlNfe.xml_arquivo);
                    }
                }
                else

                {
                    xml = Encoding.UTF8.GetString(xmlNfe.xml_arquivo);
                }

                retEnviNFe retorno = null;
                NFe nota = null;
                try

                {
                    // The stored XML may be a bare NFe or a processed nfeProc. A failed bare parse
                    // falls back to nfeProc and takes its NFe.
                    nota = FuncoesXml.XmlStringParaClasse<NFe>(xml);
                }
                catch (Exception ex)
                {
                    nota = FuncoesXml.XmlStringParaClasse<nfeProc>(xml).NFe;
                }
                
                // The original access key is copied to ntf_infcomplementar before the key field is
                // overwritten.
                notaFiscal.ntf_docfiscal = false;
                notaFiscal.ntf_infcomplementar = notaFiscal.ntf_chavenfe;
                // The replacement key is "99" plus the note number left-padded to 42 digits.
                // Number 123 gives 44 characters: 99, then 39 zeros, then 123.
                notaFiscal.ntf_chavenfe = 99.ToString() + notaFiscal.ntf_numero.ToString().PadLeft(42, '0');
                notaFiscal.ntf_modelo = "00";
                notaFiscal.ntf_protocolonfe = null;
                notaFiscal.ntf_status = (int)StatusNotaFiscalPdv.Autorizada;
                
                // The converted record is saved before the sync payload is built.
                repositorioNotaFiscal.Editar(notaFiscal);
                
                // The payload gets the edited record, a null SEFAZ return and the infNFe parsed
                // from the stored XML.
                montaJSONNFCeParaSincronizarMelbeTro(notaFiscal, retorno, nota.infNFe);


                return "OK|Nota Fiscal de Consumidor Enviada!";

            }
            else
            {
                return "OK|Nota Fiscal de Consumidor Enviada!";
            }
        }

        /// <summary>
        /// Retries sending a note stored in contingency and, on an accepted result, stores the
        /// protocol and marks the note authorized.
        /// </summary>
        public override void EnviarNfceEmContingencia(string chave)
        {
            //como pode ter sido uma nota que foi recebido o protocolo, não importou, fica aqui esse bloco de codigo.
            var repositorioNotaFiscal = new RepositorioBase<NotaFiscal>(new BancoDados());

            var notaFiscal = repositorioNotaFiscal.Buscar(x => x.ntf_chavenfe == chave);

            if (notaFiscal != null)
            {
                if (notaFiscal.ntf_id != null)
                {
                    // Asks the API for its copy of the note, by the local ntf_id.
                    var notaMelbeTro = this.GetNotaFiscal(notaFiscal.ntf_id.Value);

                    // Status and protocol are copied only when the API reports status 1. The
                    // status check below can then skip the resend.
                    if (notaMelbeTro?.ntf_status == 1)
                    {
                        notaFiscal.ntf_status = notaMelbeTro.ntf_status;
                        notaFiscal.ntf_protocolonfe = notaMelbeTro.ntf_protocolonfe;
                        repositorioNotaFiscal.Editar(notaFiscal);
                    }
                }
            }

            // The null-conditional skips everything when no local note matches the key.
            if (notaFiscal?.ntf_status == (int)StatusNotaFiscalPdv.Contingencia)
            {
                var repositorioXmlNfce = new RepositorioBase<XmlNfe>(new BancoDados());
                var xmlNfce = repositorioXmlNfce.Buscar(x => x.xml_chave == chave);

                if (xmlNfce != null)
                {
                    var xml = "";

                    if (xmlNfce.xml_compactado.HasValue)
                    {
                        if (xmlNfce.xml_compactado.Value)
                        {
                            xml = NFeHelper.Unzip(xmlNfce.xml_arquivo);
                        }
                        else
                        {
                            xml = Encoding.UTF8.GetString(xmlNfce.xml_arquivo);
                        }
                    }
                    else

                    {
                        xml = Encoding.UTF8.GetString(xmlNfce.xml_arquivo);
                    }

                    // Unlike the conversion path, only a bare NFe is parsed here, with no nfeProc
                    // fallback.
                    var nota = FuncoesXml.XmlStringParaClasse<NFe>(xml);

                    string xmlParaEnviar;

                    retEnviNFe retorno;

                    // Only normal-emission notes get a fresh dhEmi (format yyyy-MM-ddTHH:mm:sszzz,
                    // with UTC offset). They are re-signed because dhEmi sits inside the signed
                    // infNFe. Notes of other emission types keep their original date and
                    // signature.
                    if (nota.infNFe.ide.tpEmis == Domain.Enuns.TipoEmissao.Normal)
                    {
                        nota.infNFe.ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"); //Re-Atribui a Data de Emissão atual
                        var configuracaoServico = ConfiguracaoServicoNFe((int)nota.infNFe.ide.mod, false);
                        var servicosNFe = new ServicosNFe(configuracaoServico);
                        ExtNFe.Assina(nota, configuracaoServico);
                    }

                    xmlParaEnviar = ExtNFe.ObterXmlString(nota);

                    // The document model chooses the endpoint: NFC-e goes to EfetuarRequisicao,
                    // every other model to EfetuarRequisicaoNfe.
                    if (nota.infNFe.ide.mod == Domain.Enuns.ModeloDocumentoNFe.NFCe)
                    {
                        retorno = EfetuarRequisicao(xmlParaEnviar);
                    }
                    else
                    {
                        retorno = EfetuarRequisicaoNfe(xmlParaEnviar);
                    }


                    // A reply without protNFe, including the empty result on failure, leaves both
                    // local records unchanged.
                    if (retorno.protNFe != null)
                    {
                        nfeProc procVenda = null;

                        // For codes 100, 150 and 120, the returned protocol is wrapped with the
                        // note in an nfeProc.
                        if (retorno.protNFe[0].infProt.cStat == 100 || retorno.protNFe[0].infProt.cStat == 150 || retorno.protNFe[0].infProt.cStat == 120)
                        {
                            procVenda = new nfeProc
                            {
                                NFe = nota,
                                protNFe = retorno.protNFe[0],
                                versao = retorno.versao
                            };
                        }
                        else if (retorno.protNFe[0].infProt.cStat == 204)
                        {
                            // For code 204, the protocol is queried by the access key taken from
                            // infNFe.Id, and that protocol is used instead.
                            var servicos = new ServicosNFe(ConfiguracaoServicoNFe((int)nota.infNFe.ide.mod, false));
                            var retornoConsProtocolo = servicos.NfeConsultaProtocolo(DFeHelper.ExtrairChaveAcesso(nota.infNFe.Id));

                            procVenda = new nfeProc
                            {
                                NFe = nota,
                                protNFe = retornoConsProtocolo.Retorno.protNFe,
                                versao = retornoConsProtocolo.Retorno.versao
                            };

                            // The consulted protocol replaces the returned one, so the nProt saved
                            // below comes from the query.
                            retorno.protNFe[0] = retornoConsProtocolo.Retorno.protNFe;
                        }

                        // Code 204 is accepted here because its nfeProc was built from the queried
                        // protocol. Any other code leaves the note in contingency.
                        if (retorno.protNFe[0].infProt.cStat == 100 || retorno.protNFe[0].infProt.cStat == 150 || retorno.protNFe[0].infProt.cStat == 120 || retorno.protNFe[0].infProt.cStat == 204)
                        {

                            // The processed XML is zipped, and xml_compactado is set to true, so
                            // the readers above unzip it.
                            var xmlGeradoCompactado = NFeHelper.Zip(FuncoesXml.ClasseParaXmlString(procVenda));

                            // The XML row is cleared of the offline-contingency flag and saved
                            // before the note record is updated.
                            xmlNfce.xml_contingenciaoffline = false;
                            xmlNfce.xml_arquivo = xmlGeradoCompactado;
                            xmlNfce.xml_compactado = true;
                            repositorioXmlNfce.Editar(xmlNfce);

                            notaFiscal.ntf_status = (int)StatusNotaFiscalPdv.Autorizada;
                            notaFiscal.ntf_protocolonfe = retorno.protNFe[0].infProt.nProt;
                            repositorioNotaFiscal.Editar(notaFiscal);

                            // Runs only after both the XML row and the note record have been saved
                            // as authorized.
                            EditarNotaEmitidaEmContingencia(notaFiscal, retorno);
                        }

                    }
                }
            }


        }
    }
}
