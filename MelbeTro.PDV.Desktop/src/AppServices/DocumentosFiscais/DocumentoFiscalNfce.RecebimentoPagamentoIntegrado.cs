/*
 * Builds, signs and submits a one-item NFC-e that records a receipt taken through an integrated
 * payment, then files the response and updates local state.
 * EmitirRecebimentoNFCeMeioPagamentoIntegrado fills the partial class's shared fields (_nfe,
 * _infNFe, _ide, _det, pdv, local, empresa, serie, configNfe) from the local database. It adds a
 * payment entry shaped by the payment type, signs the note, attaches the QR code and hands the XML
 * to EfetuarRequisicao, which posts it to the company API. The returned status decides which
 * folder the note is written to, whether the series counter and zipped XML are saved and the
 * receipt printed, and whether the method calls itself again with the next number. The counting
 * overrides read the fields left by the last emission.
 */
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Domain.Entities.NFe.Servicos.InformacoesSuplementares;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using MelbeTro.PDV.Desktop.Util;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Emitente;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Observacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Entities.NFe.Protocolo;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using MelbeTro.Helpers;
using imposto = MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.imposto;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        /// <summary>
        /// Returns the API's response for the note; on the numbering retry path it returns the
        /// response of the recursive call instead. itemFinanceiro only switches the nature of
        /// operation and the product description, and mensagem, when not empty, becomes the
        /// complementary information.
        /// </summary>
        public retEnviNFe EmitirRecebimentoNFCeMeioPagamentoIntegrado(Domain.Enuns.FormaPagamento tipoPagamento, int? idCliente, IntegraPagto integraPagto,  ItemFinanceiro itemFinanceiro = ItemFinanceiro.PagamentoCrediario , string mensagem = "", bool imprimirComprovante = true)
        {
            // Every shared field is replaced with a fresh object, so nothing from a previous
            // emission, including the earlier attempt of a retry, carries into this note.
            retEnviNFe retorno = null;
            _nfe = new NFe();
            _icmsTot = new ICMSTot();
            _issqnTot = new ISSQNtot();
            _retTrib = new retTrib();
            _det = new det();
            _prod = new prod();
            _infNFe = new infNFe();
            _ide = new ide();
            _transp = new transp();
            _infNFe.pag = new pag();
            _infNFe.pag.detPag = new List<detPag>();

            // This configuration is used later both for signing and for building the QR code URLs.
            var configuracaoServico = ConfiguracaoServicoNFe(65, false);

            Cliente cliente = null;
            // Without an id no client is looked up, and the note goes out with no recipient.
            if (idCliente.HasValue)
            {
                cliente = _repositorioCliente.Buscar(cli => cli.Id == idCliente);
            }



            emit emitente;
            enderEmit enderecoEmit;

            imposto impostos;
            ICMS icms;
            ICMSBasico ICMSBasico;

            detPag pagamento;
            // pdv, local and empresa are loaded once, from the first Pdv record, and kept for
            // later calls; at least one Pdv record must exist before the first call, since local
            // and pdv are dereferenced right below.
            if (pdv == null)
            {
                var pdvRepository = new RepositorioBase<Pdv>(new MelbeTro.Data.Local.BancoDados());

                if (pdvRepository.ListarTodos().Count() > 0)
                {
                    pdv = pdvRepository.ListarTodos().First();
                    local = _localRepository.BuscarPorId(pdv.loc_id);
                    empresa = _empresaRepository.BuscarPorId(pdv.emp_id);

                }
                pdvRepository.Dispose();
            }

            // configNfe may be null; the emitter block below then treats the note as a
            // test-environment note.
            configNfe = _localConfigRepository.Buscar(c => c.loc_id == local.loc_id);

            serie = _repositorioSerie.Buscar(ser => ser.ser_id == pdv.ser_id);

            estadoIbge = EnumHelper.ToEnum<EstadoIBGE>(local.loc_uf);
            _infNFe.versao = (_versaoServico).VersaoServicoParaString();
            _ide.cUF = estadoIbge;
            // cNF is an eight-digit random code: four random bytes form an unsigned integer that
            // is reduced modulo 100000000 and zero-padded, so 4294967295 gives 94967295 and 5
            // gives 00000005.
            using (var random = RandomNumberGenerator.Create())
            {
                var bytesAleatorios = new byte[4];
                random.GetBytes(bytesAleatorios);
                _ide.cNF = (BitConverter.ToUInt32(bytesAleatorios, 0) % 100000000).ToString("D8");
            }
            _ide.natOp = itemFinanceiro == ItemFinanceiro.PagamentoCrediario ? "FATURA" : "VENDA VALE PRESENTE";
            _ide.mod = ModeloDocumentoNFe.NFCe;
            _ide.serie = serie.ser_numero;
            // The number follows the series' last emitted number: null gives 1, 41 gives 42. The
            // series is only advanced further down, after approval or on the retry path, so a note
            // rejected with any other status leaves the next call to build the same number.
            _ide.nNF = serie.ser_ultimonumemitido == null ? 1 : (long)serie.ser_ultimonumemitido + 1;
            Program.numeroCupom = _ide.nNF.ToString();
            // Local time with its UTC offset, added by the zzz specifier.
            _ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            _ide.tpNF = TipoNFe.tnSaida;
            _ide.idDest = DestinoOperacao.doInterna;
            _ide.cMunFG = local.loc_cidibge;
            _ide.tpImp = TipoImpressao.tiNFCe;
            _ide.tpEmis = TipoEmissao.Normal;
            _ide.cDV = 0;
            _ide.finNFe = FinalidadeNfe.NFeNormal;
            _ide.indFinal = ConsumidorFinal.cfConsumidorFinal;
            _ide.indPres = PresencaComprador.Presencial;
            _ide.indIntermed = IndicadorIntermediador.indSemIntermediador;
            _ide.procEmi = ProcessoEmissao.AplicativoContribuinte;
            _ide.verProc = "SolroVik " + Application.ProductVersion;
            if (_versaoServico != VersaoServico.ve400)
            {
                _ide.indPag = IndicadorPagamento.ipVista;
            }

            emitente = new emit();
            emitente.CNPJ = local.loc_cnpj;

            // Production names are used only when a configuration exists and its emission
            // environment is not 2; a missing configuration or the value 2 yields the homologation
            // placeholder texts and taHomologacao.
            if (configNfe != null)
            {
              
                    if (configNfe.lcn_ambienteemissao == 2)
                    {
                        emitente.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                        emitente.xFant = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                        _ide.tpAmb = TipoAmbiente.taHomologacao;
                    }
                    else
                    {
                        // Accents are stripped from every text copied from the local or company
                        // records; the fantasy name prefers the local's own name and falls back to
                        // the company's.
                        emitente.xNome = TextoHelper.RemoverAcentos(empresa.emp_razaosocial);
                        if (!String.IsNullOrEmpty(local.loc_nomefantasia))
                        {
                            emitente.xFant = TextoHelper.RemoverAcentos(local.loc_nomefantasia);
                        }
                        else
                        {
                            emitente.xFant = TextoHelper.RemoverAcentos(empresa.emp_nomefantasia);
                        }

                        _ide.tpAmb = TipoAmbiente.taProducao;
                    }
                
            }
            else
            {
                emitente.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                emitente.xFant = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                _ide.tpAmb = TipoAmbiente.taHomologacao;
            }
            _infNFe.ide = _ide;

            enderecoEmit = new enderEmit();
            enderecoEmit.xLgr = TextoHelper.RemoverAcentos(local.loc_logradouro);
            enderecoEmit.nro = local.loc_numeroestabelecimento;
            enderecoEmit.xCpl = TextoHelper.RemoverAcentos(local.loc_complemento);
            enderecoEmit.xBairro = TextoHelper.RemoverAcentos(local.loc_bairro);
            enderecoEmit.cMun = local.loc_cidibge;
            enderecoEmit.xMun = TextoHelper.RemoverAcentos(local.loc_cidade);
            enderecoEmit.UF = local.loc_uf;
            enderecoEmit.CEP = local.loc_cep;
            enderecoEmit.cPais = 1058;
            enderecoEmit.xPais = "BRASIL";
            // Only the digits of the phone are parsed; a phone without digits is not set.
            enderecoEmit.fone = long.TryParse(TextoHelper.RetornaNumeros(local.loc_telefone), out var fone) ? fone : (long?)null;
            emitente.enderEmit = enderecoEmit;
            emitente.IE = local.loc_inscricaoestadual;
            emitente.CRT = (CRT)empresa.emp_regimetributario;
            _infNFe.emit = emitente;

            dest destinatario;
            // A recipient is added only for a found client that has a CPF or a CNPJ; otherwise the
            // note has no dest.
            if (cliente != null)
            {
                if (!String.IsNullOrEmpty(cliente.pef_cpf) || !String.IsNullOrEmpty(cliente.pej_cnpj))
                {
                    destinatario = new dest(_versaoServico); 
                    if (configNfe != null) {
                        if (configNfe.lcn_ambienteemissao == 2) {
                            destinatario.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                        } else {
                            if (!string.IsNullOrEmpty(cliente.pes_nome)) {
                                destinatario.xNome = TextoHelper.RemoverAcentos(cliente.pes_nome);
                            }else if (cliente != null) {
                                destinatario.xNome = TextoHelper.RemoverAcentos(cliente.pes_nome);
                            }
                        }
                    }else {
                        destinatario.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                    }

                    // CPF takes priority: a client with both documents is identified by CPF only.
                    if (!string.IsNullOrEmpty(cliente.pef_cpf)) {
                        destinatario.CPF = cliente.pef_cpf;
                    } else if (!string.IsNullOrEmpty(cliente.pej_cnpj)) {
                        destinatario.CNPJ = cliente.pej_cnpj;
                    }

                    destinatario.indIEDest = indIEDest.NaoContribuinte;
                    _infNFe.dest = destinatario;
                }
            }
            // The note carries a single item standing for the received amount: quantity 1, with
            // unit and total value equal to integraPagto.imp_valor, so a 150.00 payment gives
            // 150.00 for vUnCom, vProd, vUnTrib and later for vNF and vPag.
            _det.nItem = 1;
            _prod.cProd = "CFOP5949";
            _prod.cEAN = "SEM GTIN";
            _prod.xProd = itemFinanceiro.retornaDescricao();
            // In homologation the description is overwritten after being set, so the test
            // placeholder replaces the text from retornaDescricao.
            if (_ide.tpAmb == TipoAmbiente.taHomologacao)
            {
                _prod.xProd = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            }
            _prod.NCM = "00000000";
            _prod.CFOP = 5949;
            _prod.uCom = "UN";
            _prod.qCom = 1;
            _prod.vUnCom = integraPagto.imp_valor;
            _prod.vProd = integraPagto.imp_valor;
            _prod.cEANTrib = "SEM GTIN";
            _prod.uTrib = "UN";
            _prod.qTrib = 1;
            _prod.vUnTrib = integraPagto.imp_valor;
            _prod.indTot = IndicadorTotal.ValorItemCompoeTotalNota;

            _det.prod = _prod;
            impostos = new imposto();
            icms = new ICMS();
            ICMSBasico = null;
            // Regime 1 takes the CSOSN 900 group and any other regime the CST 90 group; both carry
            // a zero base and zero tax, so the note declares no ICMS value.
            if (empresa.emp_regimetributario == 1)
            {
                ICMSBasico = new ICMSSN900
                {
                    CSOSN = Csosnicms.Csosn900,
                    modBC = ModalidadeBaseCalculo.ValorOperacao,
                    orig = OrigemMercadoria.Nacional,
                    pCredSN = 0,
                    pICMS = 0,
                    pRedBC = 0,
                    vBC = 0,
                    vCredICMSSN = 0,
                    vICMS = 0,
                };
            }
            else
            {
                ICMSBasico = new ICMS90
                {
                    orig = OrigemMercadoria.Nacional,
                    CST = Csticms.Cst90,
                    modBC = ModalidadeBaseCalculo.ValorOperacao,
                    pICMS = 0,
                    vBC = 0,
                    vICMS = 0
                };


            }
            impostos.ICMS = icms;
            impostos.ICMS.TipoICMS = ICMSBasico;
            impostos.vTotTrib = 0;
            _det.imposto = impostos;
            _infNFe.det.Add(_det);
            // Totals mirror the single item: vProd and vNF equal its value, and every tax, freight
            // and discount total is zero, matching the zero-tax ICMS group above.
            _icmsTot = new ICMSTot
            {
                vBC = 0,
                vICMS = 0,
                vICMSDeson = 0,
                vFCP = 0,
                vBCST = 0,
                vST = 0,
                vFCPST = 0,
                vFCPSTRet = 0,
                vProd = _det.prod.vProd,
                vFrete = 0,
                vSeg = 0,
                vDesc = 0,
                vII = 0,
                vIPI = 0,
                vIPIDevol = 0,
                vPIS = 0,
                vCOFINS = 0,
                vOutro = 0,
                vNF = _det.prod.vProd,
                vTotTrib = 0
            };
            _infNFe.total = new total
            {
                ICMSTot = _icmsTot
            };

            _transp.modFrete = ModalidadeFrete.SemOcorrenciaTransporte;
            _infNFe.transp = _transp;

            // One payment entry pays the full note value with the given payment type.
            pagamento = new detPag
            {
                tPag = tipoPagamento,
                vPag = _det.prod.vProd,
            };




            // Card data is attached for credit card, debit card and store credit. The acquirer is
            // looked up by name and CNPJ and created when unknown and a name was supplied; its
            // CNPJ, when present, replaces the default, which is the CNPJ of the local returned by
            // LocalAppService.
            if (tipoPagamento == Domain.Enuns.FormaPagamento.CartaoCredito ||
                tipoPagamento == Domain.Enuns.FormaPagamento.CartaoDebito ||
                tipoPagamento == Domain.Enuns.FormaPagamento.CreditoLoja)
            { 
                pagamento.card = new card();

                var adquirenteCartao = new AdquirenteCartaoAppService();

                MelbeTro.Data.Local.Entidades.AdquirenteCartao adquirente = adquirenteCartao.Buscar(integraPagto.imp_adquirinte, integraPagto.imp_cnpjadquirente);
                var cnpjDoc = new LocalAppService().RetornaDadosLocal().loc_cnpj;

                if (adquirente == null && !String.IsNullOrEmpty(integraPagto.imp_adquirinte))
                {
                    adquirente = adquirenteCartao.Incluir(integraPagto.imp_adquirinte, integraPagto.imp_cnpjadquirente);
                }

                if (adquirente != null && !String.IsNullOrEmpty(adquirente.adq_cnpj))
                {
                    cnpjDoc = adquirente.adq_cnpj;
                }

                // cAut comes from the integration's authorization code, and the brand is resolved
                // from the integration's card brand by BandeiraCartaoAppService.
                pagamento.card.cAut = integraPagto.imp_autorizacao;
                pagamento.card.tpIntegra = TipoIntegracaoPagamento.TipIntegradoAutomacao;
                pagamento.card.CNPJ = cnpjDoc;
                pagamento.card.tBand = BandeiraCartaoAppService.RetornaBandeira(integraPagto.imp_bandeiracartao);

            }
            else if(tipoPagamento == Domain.Enuns.FormaPagamento.Pix)
            {
                // For Pix an observation field tPix with text 1 is appended, creating infAdic and
                // its list only when they are absent.
                if (_infNFe.infAdic == null) _infNFe.infAdic = new infAdic();
                if(_infNFe.infAdic.obsCont == null) { _infNFe.infAdic.obsCont = new List<obsCont>(); };
                obsCont observacao = new obsCont { xCampo = "tPix", xTexto = "1" };
                _infNFe.infAdic.obsCont.Add(observacao);
            }
            
            _infNFe.pag.detPag.Add(pagamento);

            // Runs after the Pix block, so a message and the Pix observation share the same
            // infAdic.
            if (!String.IsNullOrEmpty(mensagem))
            {
                if (_infNFe.infAdic == null)
                {
                    _infNFe.infAdic = new infAdic();
                }
                _infNFe.infAdic.infCpl = mensagem;
            }

            _nfe.infNFe = _infNFe;

            var xml = "";

            // Signing comes before the QR code, so ObterUrlQrCode and the XML produced below both
            // work on the signed note.
            ExtNFe.Assina(_nfe, configuracaoServico);

            var qrcode = new infNFeSupl();

            // The QR code uses version 3; for service version 4.00 the consultation URL is also
            // filled, looked up with QR code version 2.
            qrcode._qrCode = ExtinfNFeSupl.ObterUrlQrCode(qrcode, _nfe, VersaoQrCode.QrCodeVersao3, null, null, configuracaoServico);

            if (_versaoServico == VersaoServico.ve400)
            {
                qrcode.urlChave = ExtinfNFeSupl.ObterUrl(qrcode, configuracaoServico.tpAmb,
                    configuracaoServico.cUF, TipoUrlConsultaPublica.UrlConsulta,
                    VersaoServico.ve400, VersaoQrCode.QrCodeVersao2);
            }
            _nfe.infNFeSupl = qrcode;

            xml = ExtNFe.ObterXmlString(_nfe);
            retorno = EfetuarRequisicao(xml);
                // The status comes from the first protocol when one is present, otherwise from the
                // batch status, which is also what an empty response from EfetuarRequisicao
                // leaves.
                var cStatControle = retorno.protNFe != null && retorno.protNFe.Count > 0 ? retorno.protNFe[0].infProt.cStat : retorno.cStat;

                // This first switch only writes the processed note to disk; database updates,
                // printing and retries follow in the second switch on the same status.
                switch (cStatControle)
            {
                case 100:
                case 150:
                case 120:

                    // The file name is the 47 characters starting at index 74 of the signed XML,
                    // so an XML string shorter than 121 characters throws here.
                    string fileName = xml.Substring(74, 47);
                    string filePath = @"c:\solrovik\XML\APROVADO\" + fileName + ".txt";

                    // Any earlier file of the same name is deleted first because
                    // FileMode.CreateNew throws when the file already exists.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    using (FileStream fs = new FileStream(filePath, FileMode.CreateNew))
                    {

                        using (StreamWriter w = new StreamWriter(fs))
                        {
                             // Saved as an nfeProc pairing the note with the first protocol and
                             // the response version.
                             string strFromClass = FuncoesXml.ClasseParaXmlString(new nfeProc
                             {
                                NFe = _nfe,
                                protNFe = retorno.protNFe.Count > 0 ? retorno.protNFe.First() : null,
                                versao = retorno.versao
                             });

                            w.WriteLine(strFromClass);
                            w.Flush();
                            w.Close();
                        }

                        fs.Close();
                    }
                        break;
                default:
                        // Error files are never overwritten: with base.txt and base_1.txt already
                        // present the counter loop stops at 2 and base_2.txt is created.
                        string fileNamerr = xml.Substring(74, 47);
                        string filePatherr = @"c:\solrovik\XML\ERRO\" + fileNamerr;
                        FileStream fserr;
                        int counterr = 0;
                        // Create file to write to. 
                        if (File.Exists(filePatherr + ".txt"))
                        {
                            do
                            {
                                counterr++;
                            }
                            while (File.Exists(filePatherr + "_" + Convert.ToString(counterr) + ".txt"));

                            fserr = new FileStream(filePatherr + "_" + Convert.ToString(counterr) + ".txt", FileMode.CreateNew);


                        }
                        else
                        {
                            filePatherr = filePatherr + ".txt";
                            fserr = new FileStream(filePatherr, FileMode.CreateNew);
                        }
                        // protNFe is read with null checks here, so a response without a protocol
                        // list still produces an error file, with no protocol.
                        string strFromClasserr = FuncoesXml.ClasseParaXmlString(new nfeProc
                        {
                            NFe = _nfe,
                            protNFe = (retorno.protNFe?.Count > 0 ? retorno.protNFe?.First() : null),
                            versao = retorno.versao

                        });
                        StreamWriter werr = new StreamWriter(fserr);
                        werr.WriteLine(strFromClasserr);
                        werr.Flush();
                        werr.Close();
                        fserr.Close();
                        break;

                }

            switch (cStatControle)
            {
                case 100:
                case 150:
                case 120:

                    // The series is reloaded and its last number set to this note's number, so the
                    // next call emits the following number.
                    serie = _repositorioSerie.Buscar(ser => ser.ser_id == pdv.ser_id);
                    serie.ser_ultimonumemitido = _ide.nNF;
                    _repositorioSerie.Editar(serie);

                    var repositorioXmlNFe = new RepositorioBase<XmlNfe>(new MelbeTro.Data.Local.BancoDados());
                    // The same XML string that was sent is compressed and stored under the access
                    // key extracted from the infNFe Id.
                    var zippedXml = xml.Zip();
                    var XmlNfeToInsert = new XmlNfe(_nfe.infNFe.Id.ExtrairChaveAcesso(), zippedXml, false, true);
                    repositorioXmlNFe.Incluir(XmlNfeToInsert);

                    if (imprimirComprovante)
                    {
                        Imprimir(_nfe, retorno);
                    }

                    break;

                default:
                   // For statuses 539 and 204 the series is set to the number just tried and the
                   // whole emission runs again; the postfix ++ stores the value before
                   // incrementing, so after trying 42 the series holds 42 and the recursive call
                   // builds 43. Other statuses return the response without touching the series.
                   if(cStatControle == 539 || cStatControle == 204)
                    {
                        serie = _repositorioSerie.Buscar(ser => ser.ser_id == pdv.ser_id);
                        serie.ser_ultimonumemitido = _ide.nNF++;
                        _repositorioSerie.Editar(serie);
                        retorno = EmitirRecebimentoNFCeMeioPagamentoIntegrado(tipoPagamento, idCliente, integraPagto, itemFinanceiro, mensagem, imprimirComprovante);
                    }
                    break;
            }

            return retorno;

        }

        

        /// <summary>
        /// Sends the XML as a multipart part named xmlChave, with file name chaveNfe.xml and type
        /// text/xml, to the nfe/emitirNfce path of Program.ApiMelbeTro. A 200 answer is read as a
        /// JSON list of responses and its first element returned; any other status or any exception
        /// yields an empty retEnviNFe, which the caller handles through its status like any other
        /// response.
        /// </summary>
        private retEnviNFe EfetuarRequisicao(string xmlNfe)
        {
            try
            {
                var utf8 = new UTF8Encoding();
                var encode = utf8.GetBytes(xmlNfe);
                var Content = new MultipartFormDataContent();
                var ByteContent = new ByteArrayContent(encode);
                ByteContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("text/xml");
                Content.Add(ByteContent, "xmlChave", "chaveNfe.xml");
                var httpComm = new Http();
                var url = Program.ApiMelbeTro + "nfe/emitirNfce";
                var resposta = httpComm.Post(url, Content,true);

                return resposta.Item1 == HttpStatusCode.OK
                    ? new JavaScriptSerializer().Deserialize<List<retEnviNFe>>(resposta.Item2).First()
                    : new retEnviNFe();
            }
            catch (Exception)
            {

                return new retEnviNFe();
            }
        }
        /// <summary>
        /// Counts the items of the last built note, 0 when no infNFe is attached; after an emission
        /// from this file the count is 1.
        /// </summary>
        public override int QuantidadeItensCupom()
        {
            if (_nfe.infNFe == null)
                return 0;

            return _nfe.infNFe.det.Count;
        }

        /// <summary>
        /// Reads _infNFe directly rather than _nfe, counting the payment entries of the note being
        /// built, which is one after an emission from this file.
        /// </summary>
        public override int QuantidadeFormasPagamentoCupom()
        {
            return _infNFe.pag.detPag.Count;
        }
        /// <summary>
        /// Cancelling means restarting the sale through IniciaVenda with no arguments; the result
        /// is true unless that call throws.
        /// </summary>
        public override bool CancelarEmissaoCupom()
        {
            try
            {
                IniciaVenda(null, null);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

       
    }
}
