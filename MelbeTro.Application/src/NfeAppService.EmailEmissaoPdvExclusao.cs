/*
 * Handles several tasks for electronic invoices: emailing an issued note with its XML attached,
 * building the payment group for a note, submitting a signed NFC-e (model 65) or NF-e (model 55)
 * XML for synchronous authorization, and undoing a note's financial, stock and commission effects.
 * For email, the public entry point looks up the stored note and its XML, then hands both to a
 * private sender that parses the XML, fills an HTML template and dispatches the message. Both
 * emission methods follow the same path: check the signature, parse, check the model, authorize,
 * and archive the zipped processed XML only when it is authorized. The deletion and cancellation
 * methods call the same run of services against a note id.
 */
using MelbeTro.Agents;
using MelbeTro.Agents.NFe;
using MelbeTro.Agents.NFe.Retorno;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Services.NFe;
using Newtonsoft.Json;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using System.Xml.Serialization;
using System.Text;
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using System.Net.Mail;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using NotaFiscal = MelbeTro.Domain.Entities.NotaFiscal;


namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {

        /// <summary>
        /// Joins every non-empty crn_motivo from the first category's error list, ending each one
        /// with a period. For example, motives "A", null and "B" give "A.B.". Only json[0] is read,
        /// so an empty list throws, and other categories are ignored.
        /// </summary>
        private string ValidarMensagemNota(List<RetornoErroNfeCategoriaDTO> json)
        {
            string retorno = "";
            foreach (var dadosErros in json[0].listaErroNfe)
            {
                if (!string.IsNullOrEmpty(dadosErros.crn_motivo))
                {
                    retorno = retorno + dadosErros.crn_motivo + ".";
                }
            }
            return retorno;
        }

        /// <summary>
        /// Maps an exception code to a message. Only 791 has a text; every other code returns an
        /// empty string.
        /// </summary>
        private string ListaTratativas(long codigoExcecao)
        {
            string retorno = "";
            if (codigoExcecao == 791)
            {
                retorno = "NF-e com indicação de destinatário isento de IE, com a informação da IE do destinatário";
            }
            return retorno;
        }

        /// <summary>
        /// Sends the email only when both the note record and its stored XML exist, and returns
        /// false otherwise. It returns true once the sender runs, even if that sender finds no
        /// addresses and sends nothing.
        /// </summary>
        public bool EnviarNFeNFCePorEmail(long codigoLocal, EnviarEmailNFe dados)
        {
            NotaFiscalAppService NotaService = new NotaFiscalAppService();
            var dadosNfe = NotaService.BuscarNotaFiscalPorChaveAcesso(codigoLocal, dados.chaveNFe);

            string retornoXmlNfe = NotaService.NfeRetornaXmlPDV(dados.chaveNFe);
            if (dadosNfe != null && !string.IsNullOrEmpty(retornoXmlNfe))
            {
                EmpresaAppService EmpresaService = new EmpresaAppService();
                var dadosEmpresa = EmpresaService.RetornaEmpresaDoLocal(codigoLocal);
                // Passing 0 as the total makes the sender read the value from the XML's
                // ICMSTot.vNF.
                EnviarEmailNFe(dadosEmpresa, dadosNfe, 0, retornoXmlNfe, dados.enderecosDestinatarios);
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Builds and sends the email for one note. The value shown is valorTotalNf, or vNF parsed
        /// from xmlNfe when it is 0. The DANFE link is the service URL plus the access key, except
        /// for model 65, where the QR code URL from infNFeSupl is used instead. The recipients are
        /// the note's own destination address plus any extra addresses. If that list is empty,
        /// nothing is sent and no error is raised.
        /// </summary>
        private void EnviarEmailNFe(Empresa dadosEmpresa, NotaFiscal dadosNfe, decimal valorTotalNf, string xmlNfe, List<string> enderecosDestinatarios = null)
        {
            MelbeTro.Application.EnviaEmailAppService melbeTroEmail = new EnviaEmailAppService();
            string urlLink = "https://api.orbisoft.example";
            // The access key is appended raw as the query value, so the link depends on
            // ntf_chavenfe containing only URL-safe characters.
            urlLink = urlLink + "/api/Danfe/Gerar?chaveNFe=" + dadosNfe.ntf_chavenfe;
            MelbeTro.Domain.Entities.NFe.nfeProc nfeProc = new Domain.Entities.NFe.nfeProc();
            // The XML must parse into a full nfeProc. The total fallback and the model 65 QR code
            // both read nested members of the parsed result.
            nfeProc = MelbeTro.Domain.Services.NFe.ExtNfeProc.CarregarDeXmlString(nfeProc, xmlNfe);
            if (valorTotalNf == 0)
            {
                valorTotalNf = nfeProc.NFe.infNFe.total.ICMSTot.vNF;
            }

            // For NFC-e the QR code URL replaces the DANFE link. It fills both the href and the
            // visible text, placeholders 5 and 6.
            if (dadosNfe.ntf_modelo == "65")
            {
                urlLink = nfeProc.NFe.infNFeSupl._qrCode;
            }            

            // The template uses string.Format, so each literal CSS brace is doubled ({{ }}) to
            // keep it from being read as a placeholder. Adding a brace without doubling it makes
            // Format throw FormatException. The arguments below must stay in index order 0 to 15.
            // The number, series and total each appear twice, and ntf_emaildest is dereferenced
            // here whether or not it has an address.
            string mensagemEmail = string.Format(@"
<html xmlns=""http://www.w3.org/1999/xhtml"">
  <head>
    <meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />
    <title>Orbisoft – Viva, a experiência</title>
    <style>
      table, th, td {{
        color: #2b2b2b;
        font-size: 13px;
      }}      
      th, td {{
        border: 0;
        padding: 5px;
        vertical-align: middle;
      }}
      th {{
         text - align: left;
      }}	  
	  font{{
          display: block;
		  font-size: 13px;
		  line-height: 22px;
		  text-align: justify;  
	  }}
      a{{
        color: #2b2b2b;
        display: inline-block;
        text-decoration: none;
      }}
    </style>
  </head>
  <body>
    <table width=""550"" border=""1"" align=""center"" cellspacing=""0"" cellpadding=""0"" style=""border: 1px solid #dddddd;"">
      <tr bgcolor=""#ffffff"">
        <td colspan=""3"" height=""35""></td>
      </tr>
      <tr> 
        <td colspan=""3"" style=""vertical-align: top; padding: 0;"">
          <table width=""100%"" border=""0"" align=""center"" cellspacing=""0"" cellpadding=""0"">
            <tr bgcolor=""#ffffff"">
              <td>&nbsp;</td>
              <td align=""left"" style=""padding: 0 20px;"">
                  <p>
                    <font face=""Helvetica, Arial, sans-serif"" color=""#1159a3"" style=""font-size: 20px;"">
                      <b>Prezado cliente</b>
                    </font>
                  </p>
                  <p>
                    <font face=""Helvetica, Arial, sans-serif"" color=""#2b2b2b"">
                        Você está recebendo a {0} número <b>{1}</b> , série <b>{2}</b> da <b>{3}</b>, no valor de <b>{4}</b>. Além disso, junto com a mercadoria seguirá o DANFE (Documento Auxiliar da Nota Fiscal Eletrônica), impresso em papel que acompanha o transporte das mesmas.
                        <br /><br />                      
                        O DANFE também pode ser visualizado on-line pelo link: <a href=""{5}"" target=""_blank""><u>{6}</u></a>.
                        <br /><br />
                        Em anexo a este e-mail encontra-se o arquivo XML da Nota Fiscal Eletrônica.
                    </font>
                  </p>
              </td>
              <td>&nbsp;</td>
            </tr>
            <tr style=""background-color: #ffffff;"">
              <td>&nbsp;</td>
              <td align=""left"" style=""padding: 20px;"">
                  <p>
                    <font face=""Helvetica, Arial, sans-serif"" style=""font-size: 18px;"">
                      <b>Dados da Nota Fiscal</b>
                    </font>
                  </p>
                  <p>
                    <font face=""Helvetica, Arial, sans-serif"" style=""font-size: 12px;"">
                        CPF/CNPJ: <b>{7}</b>
                        <br />
                        Número da Nota: <b>{8}</b>
                        <br />
                        Série Fiscal: <b>{9}</b> 
                        <br />
                        Valor Total: <b>{10}</b> 
                        <br />
                        Chave de acesso: <b>{11}</b>
                        <br />
                        Data de Emissão: <b>{12}</b>
                        <br />
                        Protocolo de Autorização da NF-e: <b>{13}</b>
                    </font>
                  </p>
              </td>
              <td>&nbsp;</td>
            </tr>
            <tr style=""background-color: #ececec;"">
              <td colspan=""3"" height=""12""></td>
            </tr>
            <tr style=""background-color: #ececec;"">
              <td>&nbsp;</td>
              <td align=""left"" style=""padding: 20px;"">
                  <p>
                    <font face=""Helvetica, Arial, sans-serif"" style=""font-size: 20px;"">
                      <b>O que é a NF-e?</b>
                    </font>
                  </p>
                  <p>
                    <font face=""Helvetica, Arial, sans-serif"" style=""font-size: 12px; line-height: 20px;"">
                      &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;A Nota Fiscal Eletrônica é um documento digital, emitido e armazenado eletronicamente, com o intuito de documentar, para fins fiscais, uma operação de circulação de mercadorias ou uma prestação de serviços, ocorrida entre as partes. Sua validade jurídica é garantida pela assinatura digital do remetente (garantia de autoria e de integridade) e pela recepção, pelo Fisco, do documento eletrônico, antes da ocorrência do fato gerador.
                      <br /><br />
                      &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;A cada nota fiscal emitida, a {14} enviará para o e-mail cadastrado, um arquivo digital (XML) e o protocolo de autorização.Para mais informações acesse <a href=""http://www.nfe.fazenda.gov.br"" target=""_blank"" style=""color:#2b2b2b;""><u>www.nfe.fazenda.gov.br</u></a>.
                      <br /><br />
                      &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Como verificar a concessão da Autorização de Uso da NF-e?
                      <br /><br />
                      &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Acesse <a href=""http://www.nfe.fazenda.gov.br"" target=""_blank"" style=""color:#2b2b2b;""><u>www.nfe.fazenda.gov.br</u></a> e clique em ""<b>Consultas > Resumo de uma Nota Fiscal Eletrônica</b>"".
                      <br /><br />
                      &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Digite a chave de acesso da Nota Fiscal Eletrônica informada acima e que pode ser também encontrada no DANFE (Documento Auxiliar da Nota Fiscal Eletrônica, impresso e entregue ao destinatário junto à mercadoria). O campo ""Situação Atual"" deve estar preenchido como AUTORIZADO.
                    </font>
                  </p>
              </td>
              <td>&nbsp;</td>
            </tr>
          </table>
        </td>
      </tr>
      <tr bgcolor=""#ffffff"">
        <td colspan=""3"" height=""15""></td>
      </tr>
      <tr>
        <td>&nbsp;</td>
        <td align=""center"">
        	<a href=""http://www.orbisoft.example/"" target=""_blank"">
            <img src=""https://app.orbisoft.example/templateEmails/img/img-logo.png"" alt=""Orbisoft"">
            </a>
        </td>
        <td>&nbsp;</td>
      </tr>
      <tr bgcolor=""#ffffff"">
        <td colspan=""3"" height=""10""></td>
      </tr>
      <tr>
        <td>&nbsp;</td>
        <td>
            <p>
              <font face=""Helvetica, Arial, sans-serif"" color=""#2b2b2b"" style=""font-size: 10px; text-align: center; line-height: 16px;"">
                Por favor, verifique nossa política de privacidade.
                <br /><br />
                Este e-mail foi mandado para {15}
                <br />
                ©2018 Todos os direitos reservados - Orbisoft®
              </font>
            </p>
        </td>
        <td>&nbsp;</td>
      </tr>
      <tr>
        <td colspan=""3"" height=""5""></td>
      </tr>
    </table>
  </body>
</html>
            ",
                        (dadosNfe.ntf_modelo == "55" ? "Nota Fiscal Eletrônica" : "Nota Fiscal de Consumidor Eletrônica"),                //0 Nf
                        dadosNfe.ntf_numero,                                                                                               //1 Número Nota fiscal
                        dadosNfe.ntf_serie,                                                                                                //2 Serie       
                        dadosEmpresa.emp_razaosocial,                                                                                      //3 Razão Social do emitente    
                        MelbeTro.Helpers.ValorHelper.RetornarFormatado(valorTotalNf, 2),                                                     //4 valor formatado da nota
                        urlLink,                                                                                                           //5 Link do DANFE                             
                        urlLink,                                                                                                           //6 Texto do link do danfe
                        (string.IsNullOrEmpty(dadosNfe.ntf_cnpjcpfdest) ? "Não informado" : dadosNfe.ntf_cnpjcpfdest),                    //7 CPF/CNPJ Destinatario 
                        dadosNfe.ntf_numero,                                                                                              //8 Número Nota fiscal
                        dadosNfe.ntf_serie,                                                                                               //9 Serie    
                        MelbeTro.Helpers.ValorHelper.RetornarFormatado(valorTotalNf, 2),                                                    //10 Valor total da NF
                        dadosNfe.ntf_chavenfe,                                                                                            //11 Chave da Nfe
                        dadosNfe.ntf_dataemissao.ToShortDateString(),                                                                     //12 Data emissão
                        dadosNfe.ntf_protocolonfe,                                                                                        //13 Número do protocolo da sefaz
                        dadosEmpresa.emp_nomefantasia,                                                                                    //14 Nome fantasia do emitente  
                        dadosNfe.ntf_emaildest.Endereco);                                                                                 //15 e-mail do destinatário

            // The attachment bytes are the UTF-8 encoding of the same XML string that was parsed
            // above.
            MemoryStream memNfe = new MemoryStream(System.Text.UTF8Encoding.UTF8.GetBytes(xmlNfe));

            List<string> enderecos = new List<string>();
            // The note's own address goes first; extra addresses follow in the order given.
            // Duplicates are not removed, so an address present in both places is added twice.
            if (!string.IsNullOrEmpty(dadosNfe.ntf_emaildest.Endereco))
            {
                enderecos.Add(dadosNfe.ntf_emaildest.Endereco);
            }
            if (enderecosDestinatarios != null)
            {
                if (enderecosDestinatarios.Count > 0)
                {
                    enderecos.AddRange(enderecosDestinatarios);
                }
            }
            // The attachment name is "NFe" for model 55 and "NFCe" for any other model, followed
            // by the access key and ".xml".
            if (enderecos.Count > 0)
            {
                List<ArquivoAnexoEmail> anexos = new List<ArquivoAnexoEmail>();
                anexos.Add(new ArquivoAnexoEmail
                {
                    Tipo = "application/xml",
                    Nome = (dadosNfe.ntf_modelo == "55" ? "NFe" : "NFCe") + dadosNfe.ntf_chavenfe + ".xml",
                    Conteudo = memNfe.ToArray()
                });

                // The third argument is true, and the body passed is the HTML built above. The
                // subject uses the same model 55 test as the attachment name and ends with the
                // access key.
                melbeTroEmail.EnviarEmailMelbeTro((dadosNfe.ntf_modelo == "55" ? "Nota Fiscal emitida: " : "Nota Fiscal de Consumidor emitida: ") + dadosNfe.ntf_chavenfe, mensagemEmail, true, enderecos, anexos);
            }
        }

        /// <summary>
        /// Builds the payment group. A null or empty list yields exactly one entry with
        /// SemPagamento and value 0, and indPag is left at its default. Otherwise each input row
        /// becomes one detPag, in the input order.
        /// </summary>
        private pag GetPagamentoNfe(List<NotaFiscalFormaPgto> formaPagamentoNF)
        {
            MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento.pag _pag = new MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento.pag();
            _pag.detPag = new List<MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento.detPag>();
            if (formaPagamentoNF == null || formaPagamentoNF.Count == 0)
            {
                detPag _formaPagamento = new detPag();
                _formaPagamento.tPag = Domain.Enuns.FormaPagamento.SemPagamento;
                _formaPagamento.vPag = 0;
                _pag.detPag.Add(_formaPagamento);
            }
            else
            {
                // Uses the shared _contexto for lookups. Each row's FormaPagamento navigation
                // property is overwritten with the record fetched by fpg_id, so the caller's
                // objects are changed.
                var repositoryFormaPagamento = new FormaPagamentoRepository(_contexto);
                foreach (var itemPagameno in formaPagamentoNF)
                {
                    itemPagameno.FormaPagamento = repositoryFormaPagamento.BuscarPorId(itemPagameno.fpg_id);
                    detPag _formaPagamento = new detPag();
                    // fpg_tipopagamento is cast straight to the enum, so the stored number must
                    // match an enum value. A missing record (null FormaPagamento) throws here.
                    _formaPagamento.tPag = (Domain.Enuns.FormaPagamento)itemPagameno.FormaPagamento.fpg_tipopagamento;
                    _formaPagamento.vPag = itemPagameno.nfp_valor;
                    // Defaults to ipVista. Only fpg_tipoavistaaprazo == 1 switches to ipPrazo; any
                    // other value, 0 included, stays ipVista.
                    _formaPagamento.indPag = IndicadorPagamento.ipVista;
                    if (itemPagameno.FormaPagamento.fpg_tipoavistaaprazo == 1)
                    {
                        _formaPagamento.indPag = IndicadorPagamento.ipPrazo;
                    }
                    _pag.detPag.Add(_formaPagamento);
                }
            }
            return _pag;
        }




        /// <summary>
        /// Authorizes one already-signed NFC-e sent as UTF-8 bytes, using the service configuration
        /// for model 65. It returns the raw lot response, not the processed nfeProc, so callers
        /// read cStat and protNFe from it themselves.
        /// </summary>
        public object EmitirNFCe(long codigoLocal, byte[] conteudoXmlNfce)
        {
            ServicosNFe servico = new ServicosNFe(ConfiguracaoServicoNFe(codigoLocal, 65));

            List<NFe> LISTANFCE = new List<NFe>();
            var xmlString = System.Text.Encoding.UTF8.GetString(conteudoXmlNfce);
            // The signature is checked on the raw string before parsing. A failed check throws,
            // and no request is sent.
            if (!FuncoesXml.ValidarAssinaturaXml(xmlString))
            {
                throw new Exception("A assinatura digital do arquivo XML da NFC-e não é valida!");
            }

            var xmlNfceObj = FuncoesXml.XmlStringParaClasse<NFe>(xmlString);
            // Only the NFe model is rejected, so any model other than 55 is allowed through.
            if (xmlNfceObj.infNFe.ide.mod == ModeloDocumentoNFe.NFe)
                throw new Exception("Para emissão de uma NFC-e, o modelo do documento fiscal deve ser 65.");
            LISTANFCE.Add(xmlNfceObj);

            // Sends a single-document lot with a freshly generated lot number in synchronous mode,
            // so a protocol can come back in the same response.
            retEnviNFe retorno = servico.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, LISTANFCE, false).Retorno;

            nfeProc nfeProcRetorno = null;
            // When the synchronous response carries a protocol, the first one belongs to this
            // single document. When it doesn't, the protocol is fetched by access key instead.
            if (retorno.protNFe.Count > 0)
            {
                nfeProcRetorno = new nfeProc()
                {
                    NFe = xmlNfceObj,
                    protNFe = retorno.protNFe[0],
                    versao = retorno.versao
                };
            }
            else
            {
                // Substring(3) drops the "NFe" prefix of the infNFe Id to leave the access key,
                // e.g. "NFe3519…" becomes "3519…". An Id shorter than 3 characters throws.
                var consulta = servico.NfeConsultaProtocolo(xmlNfceObj.infNFe.Id.Substring(3));
                nfeProcRetorno = new nfeProc()
                {
                    NFe = xmlNfceObj,
                    protNFe = consulta.Retorno.protNFe,
                    versao = consulta.Retorno.versao
                };
            }

            var statusNFe = StatusNFe.Emitindo;
            // Takes the document's own cStat when a protocol came back, and the lot's cStat
            // otherwise. The consultation result above is not used for this decision. Any code not
            // listed leaves the status as Emitindo.
            switch (retorno.protNFe.Count > 0 ? retorno.protNFe[0].infProt.cStat : retorno.cStat)
            {
                case 100: //Autorizado o uso da NF-e
                case 150: //Autorizado o uso da NF-e, autorização fora de prazo
                    statusNFe = StatusNFe.Autorizada;
                    break;
                case 110: //Uso denegado: Irregularidade fiscal do emitente
                    statusNFe = StatusNFe.Denegada;
                    break;
            }

            // Only an authorized note is archived. The processed XML (NFe plus protocol) is
            // serialized, zipped, and stored under the access key taken from the protocol.
            if (statusNFe == StatusNFe.Autorizada)
            {
                string xmlRetorno = FuncoesXml.ClasseParaXmlString(nfeProcRetorno);
                //Gravar o xmlRetorno no mongo.
                var mongoRepo = new MongoDbRepository<XmlNfe>();
                mongoRepo.Incluir(new XmlNfe()
                {
                    chaveNfe = nfeProcRetorno.protNFe.infProt.chNFe,
                    xmlDistribuicao = MelbeTro.Helpers.NFeHelper.Zip(xmlRetorno)
                });
            }

            return retorno;
        }

        /// <summary>
        /// Same flow as EmitirNFCe, but for NF-e: it uses the model 55 configuration and rejects a
        /// document whose model is NFC-e. The signature check, synchronous single-document lot,
        /// fallback protocol query, status choice and archiving of authorized notes all match the
        /// method above.
        /// </summary>
        public object EmitirNFePdv(long codigoLocal, byte[] conteudoXmlNfe)
        {
            ServicosNFe servico = new ServicosNFe(ConfiguracaoServicoNFe(codigoLocal, 55));

            List<NFe> LISTANFCE = new List<NFe>();
            var xmlString = System.Text.Encoding.UTF8.GetString(conteudoXmlNfe);
            if (!FuncoesXml.ValidarAssinaturaXml(xmlString))
            {
                throw new Exception("A assinatura digital do arquivo XML da NFC-e não é valida!");
            }

            // The parsed object is what gets sent and embedded in nfeProc. The original bytes are
            // not reused after this point.
            var xmlNfceObj = FuncoesXml.XmlStringParaClasse<NFe>(xmlString);
            if (xmlNfceObj.infNFe.ide.mod == ModeloDocumentoNFe.NFCe)
                throw new Exception("Para emissão de uma NF-e, o modelo do documento fiscal deve ser 55.");
            LISTANFCE.Add(xmlNfceObj);

            retEnviNFe retorno = servico.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, LISTANFCE, false).Retorno;

            nfeProc nfeProcRetorno = null;
            if (retorno.protNFe.Count > 0)
            {
                nfeProcRetorno = new nfeProc()
                {
                    NFe = xmlNfceObj,
                    protNFe = retorno.protNFe[0],
                    versao = retorno.versao
                };
            }
            else
            {
                // Fallback query by access key, with the "NFe" prefix removed from the Id, for
                // when the synchronous response carries no protocol.
                var consulta = servico.NfeConsultaProtocolo(xmlNfceObj.infNFe.Id.Substring(3));
                nfeProcRetorno = new nfeProc()
                {
                    NFe = xmlNfceObj,
                    protNFe = consulta.Retorno.protNFe,
                    versao = consulta.Retorno.versao
                };
            }

            var statusNFe = StatusNFe.Emitindo;
            // The status again comes from the protocol's cStat when one exists, and from the lot's
            // cStat otherwise. Unlisted codes stay Emitindo, and nothing is archived for them.
            switch (retorno.protNFe.Count > 0 ? retorno.protNFe[0].infProt.cStat : retorno.cStat)
            {
                case 100: //Autorizado o uso da NF-e
                case 150: //Autorizado o uso da NF-e, autorização fora de prazo
                    statusNFe = StatusNFe.Autorizada;
                    break;
                case 110: //Uso denegado: Irregularidade fiscal do emitente
                    statusNFe = StatusNFe.Denegada;
                    break;
            }

            if (statusNFe == StatusNFe.Autorizada)
            {
                // The serialized nfeProc is zipped and keyed by the protocol's chNFe. A key that
                // is already stored is handled by whatever MongoDbRepository.Incluir does.
                string xmlRetorno = FuncoesXml.ClasseParaXmlString(nfeProcRetorno);
                //Gravar o xmlRetorno no mongo.
                var mongoRepo = new MongoDbRepository<XmlNfe>();
                mongoRepo.Incluir(new XmlNfe()
                {
                    chaveNfe = nfeProcRetorno.protNFe.infProt.chNFe,
                    xmlDistribuicao = MelbeTro.Helpers.NFeHelper.Zip(xmlRetorno)
                });
            }
            return retorno;
        }

        /// <summary>
        /// Undoes an imported note for a location and then deletes it. It returns false when the
        /// note is not found in that location, or when any parcel of its account has a
        /// current-account movement. The cancellation steps run before that parcel check, so a
        /// false result from the check comes after they have taken effect.
        /// </summary>
        public bool ExcluirNfImportada(long localId, long notaFiscalId)
        {
            // Each repository here gets its own new MelbeTroContext, so the lookups do not share
            // tracked entities or a unit of work.
            var repo = new NotaFiscalRepository(new MelbeTroContext());
            var nota = repo.Buscar(n => n.loc_id == localId && n.ntf_id == notaFiscalId);
            if (nota != null)
            {
                //Para nf de entrada e saída
                var svcAppContaReceber = new ContasPagarReceberAppService();
                // The account cancellation is keyed only by note id and runs for every model.
                svcAppContaReceber.CancelarContaPagarReceber(nota.ntf_id);

                // - Verifica se existem comissões
                if (Convert.ToInt32(nota.ntf_modelo) == 55 || Convert.ToInt32(nota.ntf_modelo) == 65)
                {
                    var comissaoNota = new ComissaoAppService();
                    comissaoNota.cancelarComissao(nota.ntf_id);

                    var svcRecebimentoCartao = new RecebimentoCartaoAppService();
                    svcRecebimentoCartao.ExcluirPorNota(nota.ntf_id);
                }

                var repoMovimentoCC = new MovimentoContaCorrenteRepository(new MelbeTroContext());
                // Only the first matching movement is used, and its cheques are returned to the
                // client.
                var movimentoCC = repoMovimentoCC.Buscar(mo => mo.ntf_id == nota.ntf_id);
                if (movimentoCC != null)
                {
                    var svcCheque = new ChequeAppService();
                    svcCheque.DevolverChequeCliente(movimentoCC.mcc_id);
                }

                var estoqueApp = new EstoqueAppService();
                estoqueApp.CancelarEstoqueNota(nota.ntf_id);

                var repositoryCPR = new ContaPagarReceberRepository(new MelbeTroContext());
                // Looks up the account by location and note id after it was cancelled above. If
                // none exists, the parcel check is skipped and deletion goes ahead.
                var contaPagarReceber = repositoryCPR.Buscar(n => n.loc_id == localId && n.ntf_id == notaFiscalId);
                if (contaPagarReceber != null)
                {
                    var _cprId = contaPagarReceber.cpr_id;

                    var repositoryParcela = new ParcelaRepository(new MelbeTroContext());
                    var lstParcela = repositoryParcela.Consultar(p => p.cpr_id == contaPagarReceber.cpr_id).ToList();
                    foreach (var item in lstParcela)
                    {
                        var repositoryMovimentoContaCorrente = new MovimentoContaCorrenteRepository(new MelbeTroContext());
                        // Any movement tied to a parcel in this location blocks deletion. The
                        // method returns on the first parcel that has one.
                        var lstMovimentoContaCorrente = repositoryMovimentoContaCorrente.Consultar(m => m.loc_id == localId && m.prc_id == item.prc_id).ToList();
                        if (lstMovimentoContaCorrente.Count > 0)
                        {
                            return false;
                        }
                    }

                }

                var svcNfe = new NotaFiscalAppService();
                // The actual delete is done by NotaFiscalAppService and runs only after every
                // check above has passed.
                svcNfe.ExcluirNfImportada(localId, notaFiscalId);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Cancels a note for a location. The status is set to Cancelada and committed first, then
        /// dependent records are undone. Returns false only when the note is not found.
        /// </summary>
        public bool CancelarNfLS(long localId, long notaFiscalId)
        {
            var repo = new NotaFiscalRepository(new MelbeTroContext());
            var nota = repo.Buscar(n => n.loc_id == localId && n.ntf_id == notaFiscalId);
            if (nota != null)
            {
                // The status is committed before the dependent cancellations, so it stays
                // Cancelada even if a later step throws.
                nota.SetNtf_status((int)StatusNFe.Cancelada);
                repo.Editar(nota);
                repo.Commit();

                //Para nf de entrada e saída
                var svcAppContaReceber = new ContasPagarReceberAppService();
                svcAppContaReceber.CancelarContaPagarReceber(nota.ntf_id);
                // - Verifica se existem comissões
                if (Convert.ToInt32(nota.ntf_modelo) == Convert.ToInt32(default(ModeloDocumentoNFe)))
                {
                    var ComissaoAppService = new ComissaoAppService();
                    ComissaoAppService.cancelarComissao(nota.ntf_id);

                    var svcRecebimentoCartao = new RecebimentoCartaoAppService();
                    svcRecebimentoCartao.ExcluirPorNota(nota.ntf_id);
                }

                var repoMovimentoCC = new MovimentoContaCorrenteRepository(new MelbeTroContext());
                // As in deletion, only the first current-account movement linked to the note has
                // its cheques returned.
                var movimentoCC = repoMovimentoCC.Buscar(mo => mo.ntf_id == nota.ntf_id);
                if (movimentoCC != null)
                {
                    var svcCheque = new ChequeAppService();
                    svcCheque.DevolverChequeCliente(movimentoCC.mcc_id);
                }

                var estoqueApp = new EstoqueAppService();
                estoqueApp.CancelarEstoqueNota(nota.ntf_id);

                // A null ntf_finalidade counts as 0, so it triggers neither reversal branch. Value
                // 1 reverses the advance movement. Value 4 reverses the client/supplier advance
                // and cancels the return data. The two branches never both run.
                if (nota.ntf_finalidade.GetValueOrDefault() == 1)
                {
                    var svcNfeAdiantamentoEstorno = new AntecipacaoMovimentoAppService();
                    svcNfeAdiantamentoEstorno.EstornaMoEstornarMovimentoAntecipacao(nota.ntf_id);
                }

                else if (nota.ntf_finalidade.GetValueOrDefault() == 4)
                {
                    var svAntecipacaoClienteFornecedor = new AntecipacaoClienteFornecedorAppService();
                    svAntecipacaoClienteFornecedor.EstornaAntecipacaoClienteFornecedor(nota.ntf_id);

                    var NotaFiscalDevolucaoAppService = new NotaFiscalDevolucaoAppService();
                    NotaFiscalDevolucaoAppService.CancelarDadosDevolucao(localId, nota.ntf_id);

                }

                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
