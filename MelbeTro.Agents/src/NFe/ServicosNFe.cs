/*
 * Calls the NF-e web services. Each public method fills a request object from the configuration
 * and its arguments and serializes it with FuncoesXml; events and number-range cancellation are
 * signed first. The XML then goes to Enviar, which takes the URL from Enderecador and sends
 * through NfeServicoSoap. Enviar returns the NF-e element of the reply plus the full envelope, and
 * the caller parses the element into its response class and wraps all of it in a Retorno type.
 * Status, authorization and range cancellation go to the configured cUF; protocol query,
 * cancellation and correction go to the key's state; manifestation and distribution go to the
 * national environment. The certificate is read from the configured file once, on first use, and
 * shared by every later call on the instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using MelbeTro.Agents.NFe.Retorno;
using MelbeTro.Agents.NFe.WSDL;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Entities.NFe.Servicos.Consulta;
using MelbeTro.Domain.Entities.NFe.Servicos.DistribuicaoDFe;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;
using MelbeTro.Domain.Entities.NFe.Servicos.Inutilizacao;
using MelbeTro.Domain.Entities.NFe.Servicos.Status;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Services.AssinaturaXml;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Helpers;

namespace MelbeTro.Agents.NFe
{
    /// <summary>
    /// Cliente dos web services da NF-e/NFC-e (SEFAZ da UF do emitente e Ambiente Nacional):
    /// monta a mensagem do leiaute, assina o que o leiaute pede assinado com o certificado A1 da
    /// configuração, envia por SOAP 1.2 ao endereço do Enderecador e lê a resposta na sua classe.
    /// </summary>
    public class ServicosNFe
    {
        /// <summary>
        /// Used by Enviar to find, inside the Body content, the first element of the NF-e layout
        /// namespace.
        /// </summary>
        private const string NamespaceNFe = "http://www.portalfiscal.inf.br/nfe";
        private readonly ConfiguracaoServico _cFgServico;
        /// <summary>
        /// Cache filled by Certificado on first access; it stays null while the configuration has
        /// no certificate file.
        /// </summary>
        private X509Certificate2 _certificado;

        public ServicosNFe(ConfiguracaoServico cFgServico)
        {
            _cFgServico = cFgServico;
        }

        private X509Certificate2 Certificado
        {
            get
            {
                // Loaded only when the configuration names a file; otherwise null is returned,
                // Enviar passes null on, and NfeServicoSoap sends without a client certificate. If
                // ObterDeArquivo throws, the field stays null and the next access tries again.
                if (_certificado == null && _cFgServico.Certificado?.arquivo != null)
                    _certificado = CertificadoDigital.ObterDeArquivo(_cFgServico.Certificado);
                return _certificado;
            }
        }

        private X509Certificate2 CertificadoAssinatura
        {
            get
            {
                // Signing cannot go on without a certificate, so events and range cancellation
                // fail here, before anything is sent.
                if (Certificado == null)
                    throw new Exception("Certificado digital não informado na configuração do serviço.");
                return Certificado;
            }
        }

        #region Status, autorização e consulta

        public RetornoNfeStatusServico NfeStatusServico()
        {
            string versao = Auxiliar.VersaoServicoParaString(_cFgServico.VersaoNfeStatusServico);
            var pedido = new consStatServ { versao = versao, tpAmb = _cFgServico.tpAmb, cUF = _cFgServico.cUF };

            var envio = FuncoesXml.ClasseParaXmlString(pedido);
            // Sent to the configured state; the header's versaoDados is the same string as the
            // request's versao.
            var resposta = Enviar(ServicoNFe.NfeStatusServico, "nfeStatusServicoNF", _cFgServico.cUF, versao, envio);
            return new RetornoNfeStatusServico(envio, resposta.Item1, resposta.Item2, FuncoesXml.XmlStringParaClasse<retConsStatServ>(resposta.Item1));
        }

        /// <summary>
        /// Envia um lote de NF-e já assinadas. No modo síncrono (um documento) o protocolo vem em
        /// protNFe; no assíncrono vem o recibo e o protocolo se consulta depois pela chave.
        /// </summary>
        public RetornoNFeAutorizacao NFeAutorizacao(int idLote, IndicadorSincronizacao indSinc, List<Domain.Entities.NFe.NFe> nFes, bool compactarMensagem = false)
        {
            string versao = Auxiliar.VersaoServicoParaString(_cFgServico.VersaoNFeAutorizacao);
            var pedido = new enviNFe { versao = versao, idLote = idLote, indSinc = indSinc, NFe = nFes };

            var envio = FuncoesXml.ClasseParaXmlString(pedido);
            // With compactarMensagem the Zip operation is called, and Enviar compresses the XML
            // with NFeHelper.Zip and sends it base64-encoded in nfeDadosMsgZip instead of as XML.
            var resposta = Enviar(ServicoNFe.NFeAutorizacao, compactarMensagem ? "nfeAutorizacaoLoteZip" : "nfeAutorizacaoLote", _cFgServico.cUF, versao, envio, compactarMensagem);
            var retorno = FuncoesXml.XmlStringParaClasse<retEnviNFe>(resposta.Item1);
            // A response without protNFe gets an empty list, so callers can loop over it without a
            // null check.
            if (retorno.protNFe == null)
                retorno.protNFe = new List<Domain.Entities.NFe.Protocolo.protNFe>();
            return new RetornoNFeAutorizacao(envio, resposta.Item1, resposta.Item2, retorno);
        }

        /// <summary>Situação da NF-e pela chave: o protocolo de autorização e os eventos registrados.</summary>
        public RetornoNfeConsultaProtocolo NfeConsultaProtocolo(string chave)
        {
            string versao = Auxiliar.VersaoServicoParaString(_cFgServico.VersaoNfeConsultaProtocolo);
            var pedido = new consSitNFe { versao = versao, tpAmb = _cFgServico.tpAmb, chNFe = chave };

            var envio = FuncoesXml.ClasseParaXmlString(pedido);
            // The state comes from the key, not the configuration, so a note issued under another
            // state is queried at that state's service.
            var resposta = Enviar(ServicoNFe.NfeConsultaProtocolo, "nfeConsultaNF", EstadoDaChave(chave), versao, envio);
            return new RetornoNfeConsultaProtocolo(envio, resposta.Item1, resposta.Item2, FuncoesXml.XmlStringParaClasse<retConsSitNFe>(resposta.Item1));
        }

        #endregion

        #region Eventos

        public RetornoRecepcaoEvento RecepcaoEventoCancelamento(int idlote, int sequenciaEvento, string protocoloAutorizacao, string chaveNFe, string justificativa, string cpfcnpj)
        {
            var detalhe = new detEvento { nProt = protocoloAutorizacao, xJust = justificativa };
            // Cancellation goes to the key's state; the detail carries the authorization protocol
            // and the justification.
            return RecepcaoEvento(ServicoNFe.RecepcaoEventoCancelmento, idlote, EstadoDaChave(chaveNFe), 110111, sequenciaEvento, chaveNFe, cpfcnpj, detalhe);
        }

        public RetornoRecepcaoEvento RecepcaoEventoCartaCorrecao(int idlote, int sequenciaEvento, string chaveNFe, string correcao, string cpfcnpj)
        {
            var detalhe = new detEvento { xCorrecao = correcao };
            return RecepcaoEvento(ServicoNFe.RecepcaoEventoCartaCorrecao, idlote, EstadoDaChave(chaveNFe), 110110, sequenciaEvento, chaveNFe, cpfcnpj, detalhe);
        }

        public RetornoRecepcaoEvento RecepcaoEventoConfirmacaoOperacao(int idlote, int sequenciaEvento, string chaveNFe, string cpfcnpj)
        {
            // This and the three manifestation methods below go to the national environment
            // (EstadoIBGE.AN) and differ only in the event type code; only OperacaoNaoRealizada
            // adds a justification.
            return RecepcaoEvento(ServicoNFe.RecepcaoEventoManifestacaoDestinatario, idlote, EstadoIBGE.AN, 210200, sequenciaEvento, chaveNFe, cpfcnpj, new detEvento());
        }

        public RetornoRecepcaoEvento RecepcaoEventoCienciaOperacao(int idlote, int sequenciaEvento, string chaveNFe, string cpfcnpj)
        {
            return RecepcaoEvento(ServicoNFe.RecepcaoEventoManifestacaoDestinatario, idlote, EstadoIBGE.AN, 210210, sequenciaEvento, chaveNFe, cpfcnpj, new detEvento());
        }

        public RetornoRecepcaoEvento RecepcaoEventoDesconhecimentoOperacao(int idlote, int sequenciaEvento, string chaveNFe, string cpfcnpj)
        {
            return RecepcaoEvento(ServicoNFe.RecepcaoEventoManifestacaoDestinatario, idlote, EstadoIBGE.AN, 210220, sequenciaEvento, chaveNFe, cpfcnpj, new detEvento());
        }

        public RetornoRecepcaoEvento RecepcaoEventoOperacaoNaoRealizada(int idlote, int sequenciaEvento, string chaveNFe, string justificativa, string cpfcnpj)
        {
            var detalhe = new detEvento { xJust = justificativa };
            return RecepcaoEvento(ServicoNFe.RecepcaoEventoManifestacaoDestinatario, idlote, EstadoIBGE.AN, 210240, sequenciaEvento, chaveNFe, cpfcnpj, detalhe);
        }

        private RetornoRecepcaoEvento RecepcaoEvento(ServicoNFe servico, int idlote, EstadoIBGE orgao, int tpEvento, int sequenciaEvento, string chaveNFe, string cpfcnpj, detEvento detalhe)
        {
            // The version is resolved for this specific service, and detalhe.versao, the event's
            // versao and verEvento all take that same string.
            string versao = Auxiliar.VersaoServicoParaString(servico, _cFgServico.VersaoRecepcaoEvento);
            detalhe.versao = versao;
            // Id is "ID" + tpEvento + key + sequence in two digits: tpEvento 110110 with sequence
            // 3 gives "ID110110", the key, then "03"; a sequence of 100 or more gives three
            // digits. dhEvento is local time with its UTC offset appended by zzz, such as -03:00.
            var infEvento = new infEventoEnv
            {
                Id = "ID" + tpEvento + chaveNFe + sequenciaEvento.ToString("00"),
                cOrgao = orgao,
                tpAmb = _cFgServico.tpAmb,
                chNFe = chaveNFe,
                dhEvento = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"),
                tpEvento = tpEvento,
                nSeqEvento = sequenciaEvento,
                verEvento = versao,
                detEvento = detalhe
            };
            // Exactly 11 characters is taken as a CPF and any other length as a CNPJ; a null
            // cpfcnpj throws NullReferenceException here.
            if (cpfcnpj.Length == 11)
                infEvento.CPF = cpfcnpj;
            else
                infEvento.CNPJ = cpfcnpj;

            var evento = new evento { versao = versao, infEvento = infEvento };
            // The signature is computed from the event as built at this point, referenced by
            // infEvento.Id, so every infEvento field has to be set before this call.
            evento.Signature = Assinador.ObterAssinatura(evento, infEvento.Id, CertificadoAssinatura);

            // The batch always holds just this one event.
            var pedido = new envEvento { versao = versao, idLote = idlote, evento = new List<evento> { evento } };
            var envio = FuncoesXml.ClasseParaXmlString(pedido);
            var resposta = Enviar(servico, "nfeRecepcaoEvento", orgao, versao, envio);
            var retorno = FuncoesXml.XmlStringParaClasse<retEnvEvento>(resposta.Item1);
            // An absent retEvento becomes an empty list, so the loop below and callers never meet
            // null.
            if (retorno.retEvento == null)
                retorno.retEvento = new List<retEvento>();

            // O evento registrado (135, 136 ou 155) vai com o seu retorno no procEventoNFe.
            var procEventos = new List<procEventoNFe>();
            // Responses with any other cStat stay only in retorno. Each registered one is matched
            // back to the sent event by key, event type and sequence; with one event per batch
            // there is at most one match.
            foreach (var retEvento in retorno.retEvento.Where(r => r.infEvento != null && (r.infEvento.cStat == 135 || r.infEvento.cStat == 136 || r.infEvento.cStat == 155)))
            {
                var enviado = pedido.evento.FirstOrDefault(e => e.infEvento.chNFe == retEvento.infEvento.chNFe && e.infEvento.tpEvento == retEvento.infEvento.tpEvento
                    && e.infEvento.nSeqEvento == retEvento.infEvento.nSeqEvento);
                if (enviado != null)
                    procEventos.Add(new procEventoNFe { versao = versao, evento = enviado, retEvento = retEvento });
            }
            // procEventos is empty when nothing was registered; the sent and received strings are
            // kept either way.
            return new RetornoRecepcaoEvento(envio, resposta.Item1, resposta.Item2, retorno, procEventos);
        }

        #endregion

        #region Inutilização e distribuição

        /// <summary>Inutiliza a faixa de números de uma série; o pedido vai assinado.</summary>
        public RetornoNfeInutilizacao NfeInutilizacao(string cnpj, int ano, ModeloDocumentoNFe modelo, int serie, int numeroInicial, int numeroFinal, string justificativa)
        {
            string versao = Auxiliar.VersaoServicoParaString(_cFgServico.VersaoNfeInutilizacao);
            // Two-digit year: 2024 % 100 = 24 gives "24", and 2005 gives 5, padded to "05".
            string anoTexto = (ano % 100).ToString("00");
            // Id joins "ID", cUF in two digits, the year text, the CNPJ, the model in two digits,
            // the series in three and both numbers in nine. Series 1 with range 10 to 12 yields
            // "001", "000000010" and "000000012"; wider values are not cut, so they lengthen the
            // Id.
            var infInut = new infInutEnv
            {
                Id = "ID" + ((int)_cFgServico.cUF).ToString("00") + anoTexto + cnpj + ((int)modelo).ToString("00") + serie.ToString("000")
                    + numeroInicial.ToString("000000000") + numeroFinal.ToString("000000000"),
                tpAmb = _cFgServico.tpAmb,
                cUF = _cFgServico.cUF,
                ano = anoTexto,
                CNPJ = cnpj,
                mod = modelo,
                serie = serie,
                nNFIni = numeroInicial,
                nNFFin = numeroFinal,
                xJust = justificativa
            };
            var pedido = new inutNFe { versao = versao, infInut = infInut };
            // Signed over infInut by its Id once every field is set; the signature is serialized
            // with the request below.
            pedido.Signature = Assinador.ObterAssinatura(pedido, infInut.Id, CertificadoAssinatura);

            var envio = FuncoesXml.ClasseParaXmlString(pedido);
            var resposta = Enviar(ServicoNFe.NfeInutilizacao, "nfeInutilizacaoNF", _cFgServico.cUF, versao, envio);
            return new RetornoNfeInutilizacao(envio, resposta.Item1, resposta.Item2, FuncoesXml.XmlStringParaClasse<retInutNFe>(resposta.Item1));
        }

        /// <summary>
        /// Documentos de interesse do CNPJ/CPF no Ambiente Nacional: pela chave de acesso quando
        /// informada, senão pelo NSU quando diferente de zero, senão os seguintes ao último NSU.
        /// </summary>
        public RetornoNfeDistDFeInt NfeDistDFeInteresse(string documento, string ultNSU, string nSU, string chave, string ufAutor)
        {
            // versao is fixed here rather than configured and is also sent as the header's
            // versaoDados. cUFAutor is the configured state unless ufAutor is given; Enum.Parse
            // reads ufAutor as an EstadoIBGE member name or number and throws ArgumentException on
            // unknown text.
            var pedido = new distDFeInt
            {
                versao = "1.01",
                tpAmb = _cFgServico.tpAmb,
                cUFAutor = string.IsNullOrEmpty(ufAutor) ? _cFgServico.cUF : (EstadoIBGE)Enum.Parse(typeof(EstadoIBGE), ufAutor)
            };
            // Same rule as for events: 11 characters is a CPF, anything else a CNPJ, and null
            // throws.
            if (documento.Length == 11)
                pedido.CPF = documento;
            else
                pedido.CNPJ = documento;

            // Exactly one query form is set. The key wins; next comes an nSU with some non-zero
            // character ("000" trims to empty and falls through, "123" becomes "000000000000123").
            // Otherwise the documents after ultNSU are asked for, with null or empty read as 0 and
            // sent as fifteen zeros; long.Parse throws on non-numeric text.
            if (!string.IsNullOrEmpty(chave))
                pedido.consChNFe = new consChNFe { chNFe = chave };
            else if (!string.IsNullOrEmpty(nSU) && nSU.Trim('0').Length > 0)
                pedido.consNSU = new consNSU { NSU = long.Parse(nSU).ToString("D15") };
            else
                pedido.distNSU = new distNSU { ultNSU = long.Parse(string.IsNullOrEmpty(ultNSU) ? "0" : ultNSU).ToString("D15") };

            var envio = FuncoesXml.ClasseParaXmlString(pedido);
            // Always sent to the national environment.
            var resposta = Enviar(ServicoNFe.NFeDistribuicaoDFe, "nfeDistDFeInteresse", EstadoIBGE.AN, pedido.versao, envio);
            return new RetornoNfeDistDFeInt(envio, resposta.Item1, resposta.Item2, FuncoesXml.XmlStringParaClasse<retDistDFeInt>(resposta.Item1));
        }

        public RetornoNfeDistDFeInt NfeDistribuicaoDFe(string documento, string ultNSU)
        {
            // Passing "0" as nSU and no key always selects the after-ultNSU form.
            return NfeDistDFeInteresse(documento, ultNSU, "0", null, null);
        }

        #endregion

        private static EstadoIBGE EstadoDaChave(string chave)
        {
            // The first two characters of what DFeHelper.ExtrairChaveAcesso returns are read as
            // the numeric EstadoIBGE code; int.Parse throws on non-digits, and the cast accepts
            // any number even without a matching member.
            return (EstadoIBGE)int.Parse(DFeHelper.ExtrairChaveAcesso(chave).Substring(0, 2));
        }

        /// <summary>
        /// Envia a mensagem ao serviço e devolve o XML da resposta (o elemento do leiaute da NF-e
        /// dentro do Body) e o envelope SOAP inteiro.
        /// </summary>
        private Tuple<string, string> Enviar(ServicoNFe servico, string metodo, EstadoIBGE estado, string versaoDados, string envio, bool compactar = false)
        {
            // The URL depends on the service, the target state and the configured environment; the
            // WSDL service name comes from the same Enderecador.
            string url = Enderecador.ObterUrlServico(servico, estado, _cFgServico.tpAmb);
            // The header carries the target state's numeric code, formatted with invariant
            // culture, and the message version.
            var cliente = new NfeServicoSoap(url, Enderecador.NomeServicoWsdl(servico), metodo, Certificado, _cFgServico.TimeOut)
            {
                nfeCabecMsg = new nfeCabecMsg { cUF = ((int)estado).ToString(CultureInfo.InvariantCulture), versaoDados = versaoDados }
            };

            XmlNode resultado;
            if (compactar)
            {
                // Compressed path: the message is zipped, base64-encoded and sent as text.
                resultado = cliente.ExecuteZip(Convert.ToBase64String(NFeHelper.Zip(envio)));
            }
            else
            {
                // PreserveWhitespace keeps the serialized text, signatures included, exactly as
                // produced; the DocumentElement's OuterXml is what goes into the Body.
                var documento = new XmlDocument { PreserveWhitespace = true };
                documento.LoadXml(envio);
                resultado = cliente.Execute(documento.DocumentElement);
            }

            var gerenciador = new XmlNamespaceManager(resultado.OwnerDocument.NameTable);
            gerenciador.AddNamespace("nfe", NamespaceNFe);
            // Starting with the Body's first child itself, selects the first element in the NF-e
            // namespace in document order, so a wrapper element in another namespace is skipped.
            var retorno = resultado.SelectSingleNode("descendant-or-self::nfe:*[1]", gerenciador);
            // A reply with no NF-e element is reported with its raw XML in the message.
            if (retorno == null)
                throw new Exception("Resposta do serviço " + servico + " sem retorno: " + resultado.OuterXml);
            // Item1 is the NF-e element's XML and Item2 the whole envelope as received; every
            // public method above relies on this order.
            return Tuple.Create(retorno.OuterXml, cliente.EnvelopeRecebido);
        }
    }
}
