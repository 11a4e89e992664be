/*
 * Finishes a sale at the point-of-sale terminal in one of three ways: it issues an NFC-e or NF-e,
 * stores the note for offline contingency, or saves a non-fiscal DAV-LS. FinalizaVenda first picks
 * the series and number, then copies card and Pix details from the JSON payment list onto the
 * payment lines already held in _infNFe. It then rebuilds the totals, fills in the buyer, and
 * works out CFOP, ICMS, PIS, COFINS and IBS/CBS for each item before composing the complementary
 * text. It works on instance fields shared with the rest of the partial class (_nfe, _infNFe,
 * _ide, _icmsTot, serie, pdv, cliente, empresa, local, _usaTEF), so those fields must already hold
 * the prepared sale before the call. It calls itself again for the offline fallback and for the
 * duplicate-number retry, and it confirms or undoes the TEF card transaction to match the outcome.
 * Every return is a JSON-serialized RetornoVendaDTO.
 */
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Domain.Entities.NFe.Servicos.InformacoesSuplementares;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using System.Runtime.CompilerServices;
using MelbeTro.Domain.Entities.NFe.Informacoes.Observacoes;
using MelbeTro.Agents.NFe.Retorno;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal;
using MelbeTro.Data.Local;
using MelbeTro.Domain.Services.Impostos;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Servicos.Status;
using MelbeTro.Agents.NFe;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Helpers;
using MelbeTro.Domain.Entities.NFe.Protocolo;
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System.IO;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        /// <summary>
        /// emitirDocFiscal false leads to the DAV-LS path at the end, and nfeContingenciaAPI true
        /// forces offline contingency whenever a fiscal document is issued. dadosFormaPagamento is
        /// a JSON string, not an object, because it goes straight to
        /// JavaScriptSerializer.Deserialize. emitirNfeTipo2 asks for model 55 and takes effect only
        /// with a CPF/CNPJ and client data that is not ignored. dadosCliente is also a JSON string,
        /// read into ClienteDadosXmlDTO. The method mutates shared fields, so calling it twice in a
        /// row carries state from the first call into the second.
        /// </summary>
        public override string FinalizaVenda(bool emitirDocFiscal, dynamic dadosFormaPagamento, string cpfCnpj = null, string nomeCliente = null, int? vendedorId = null, string idEstrangeiro = null, int? idCliente = null, string observacao = null, bool nfeContingenciaAPI = false, string emailEnvioNota = null, bool? ignorarDadosClienteDfe = null, dynamic dadosCliente = null, bool emitirNfeTipo2 = false)
        {
            // Declared outside the try so the catch block can return the authority's "status -
            // reason" text whenever that text was set before the exception was thrown.
            var mensagemRetorno = "";
            try
            {
                var bandeiraCartaoAppService = new BandeiraCartaoAppService();
                // One LocalAppService serves two lookups: the NF-e config read next, and the
                // shop's own CNPJ used as the default card CNPJ for integrated payments.
                var localAppService = new LocalAppService();
                // The only field read from this config in this method is the certificate validity
                // date, which is compared with the local clock just below.
                LocalConfigNFe localConfigNfe = localAppService.RetornaDadosLocalConfigNFe();
                // The parameters row for this store (Program.CodigoLocal) may be null. Its only
                // use is par_mensagemdocumentos, which joins the complementary text near the end.
                RepositorioBase<ParametrosLocal> parametroRepositorio = new RepositorioBase<ParametrosLocal>(new BancoDados());
                // The reference rate table feeds only the IBS/CBS calculation of regime-3 items
                // whose product has a trb_id set.
                var repositorioAliquotaReferencia = new RepositorioBase<TabelaAliquotasReferencia>(new BancoDados());
                var parametros = parametroRepositorio.Buscar(p => p.loc_id == Program.CodigoLocal);
                var tabela = repositorioAliquotaReferencia.Buscar(t => t.tar_datainicialvigencia <= DateTime.Now && (t.tar_datafinalvigencia == null || t.tar_datafinalvigencia >= DateTime.Now));  //PARA REFORMA TRIBUTATIA

                // An expired certificate falls back to DAV-LS only when par_69 is set on the
                // company; otherwise the sale is refused. In the DAV-LS case neither the series
                // nor the number is set here.
                if(localConfigNfe.lcn_validadecertificado <= DateTime.Now.ToLocalTime())
                {
                    // Company parameters are read only when the certificate has expired, because
                    // par_69 decides whether DAV-LS is still allowed.
                    var parametroEmpresa = new RepositorioBase<ParametrosEmpresa>(new BancoDados()).Buscar(p => p.emp_id == Program.CodigoEmpresa);

                    // A missing company parameters row is treated like par_69 being off, so the
                    // sale is refused.
                    if (parametroEmpresa != null && parametroEmpresa.par_69)
                    {
                        // Only after the user acknowledges this dialog are the two flags cleared.
                        // The DefaultDesktopOnly option shows the box on the active desktop.
                        if(MessageBox.Show("Será somente possivel emitir DAV-LS, pois seu certificado digital está vencido! ", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.OK)
                        {
                            // Clearing emitirDocFiscal sends the rest of the method to the DAV-LS
                            // block at the end. The payment and item steps still run first.
                            emitirDocFiscal = false;
                            // Contingency is also cleared, so the later fiscal block and its
                            // offline branch are skipped completely.
                            nfeContingenciaAPI = false;
                        }
                    }
                    else
                    {
                        // The refusal returns only after the dialog closes. It happens before any
                        // payment or item processing, so no TEF transaction is undone here.
                        if(MessageBox.Show("Certificado Digital está vencido, emissão do documento fiscal bloqueado! ", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.OK)
                        {
                            var msg = "Esta venda não pode ser realizada! Certificado Digital está vencido, emissão do documento fiscal bloqueado";
                            // This early return bypasses the catch block, so nothing is written to
                            // the error log for an expired certificate.
                            return Newtonsoft.Json.JsonConvert.SerializeObject(new RetornoVendaDTO(false, msg));
                        }
                    }
                }
                else if (emitirDocFiscal)
                {
                    // NF-e (model 55) is used only when the caller asks for it, client data is not
                    // being ignored and a CPF/CNPJ is given; every other fiscal sale uses the
                    // PDV's NFC-e series.
                    if ((emitirNfeTipo2) && (!ignorarDadosClienteDfe.GetValueOrDefault()) && (!String.IsNullOrEmpty(cpfCnpj)))
                    {
                        // Only the NF-e branch calls BuscarDadosPdv before reading pdv. The NFC-e
                        // branch uses pdv exactly as it already stands.
                        BuscarDadosPdv();
                        if (!pdv.ser_idnfe.HasValue)
                            throw new Exception("Série Fiscal para emissão de NF-e não localizada... deve ser configurada no gerenciamento do pdv e sincronizar os dados locais!");

                        // Overwrites the shared serie field. The duplicate-number retry and the
                        // DAV-LS key both read serie later, so they see this series.
                        serie = _repositorioSerie.Buscar(ser => ser.ser_id == pdv.ser_idnfe);

                        if (serie == null)
                            throw new Exception("Série Fiscal para emissão de NF-e não localizada!");

                        // mdf_id is converted to int before the comparison, so a model stored as
                        // "55" passes this check.
                        if (Convert.ToInt32(serie.mdf_id) != 55)
                            throw new Exception("A Série Fiscal de NF-e configurada no PDV não é do modelo 55!");

                        // The NF-e branch checks the buyer's name here, before any payment or tax
                        // work, so a missing name fails fast through the catch block.
                        if (string.IsNullOrWhiteSpace(nomeCliente))
                            throw new Exception("Para emitir NF-e é necessário informar o nome do destinatário!");

                        // Series and number go through _ide, while model and print type are set on
                        // _infNFe.ide; both are part of the document being built.
                        _ide.serie = serie.ser_numero;
                        // The next number is the last one issued plus 1, or 1 for a new series.
                        // The series counter is not advanced here, so a saved sale is expected to
                        // update it.
                        _ide.nNF = (serie.ser_ultimonumemitido == null ? 1 : serie.ser_ultimonumemitido.Value + 1);
                        // Setting the model to NFe here, together with the landscape print type on
                        // the next line, is what later makes emissaoNfe true and drives the
                        // address rules and the QR-code block.
                        _infNFe.ide.mod = ModeloDocumentoNFe.NFe;
                        // The landscape print type works as the NF-e marker in the checks on the
                        // buyer's address and on the QR-code supplement.
                        _infNFe.ide.tpImp = TipoImpressao.tiPaisagem;
                    }
                    else
                    {
                        // Uses pdv.ser_id, the terminal's NFC-e series, without reloading the pdv
                        // data.
                        serie = _repositorioSerie.Buscar(ser => ser.ser_id == pdv.ser_id);

                        if (serie == null)
                            throw new Exception("Série Fiscal para emissão de NFC-e não localizada!");

                        _ide.serie = serie.ser_numero;
                        _ide.nNF = (serie.ser_ultimonumemitido == null ? 1 : serie.ser_ultimonumemitido.Value + 1);
                        // The model comes from the series record, so a series set to another model
                        // changes the document type.
                        _infNFe.ide.mod = (ModeloDocumentoNFe)Convert.ToInt32(serie.mdf_id);
                        // The NFC-e print type keeps emissaoNfe false, even when the series model
                        // is 55.
                        _infNFe.ide.tpImp = TipoImpressao.tiNFCe;
                    }
                }
                else
                {
                    // A sale without a fiscal document can never take the contingency path.
                    nfeContingenciaAPI = false;
                }

                // dadosFormaPagamento is a JSON array; each entry may carry a "formaPagamento"
                // object and, for integrated payments, "integrapgto" with the id of the stored
                // integration.
                List<dynamic> listaFormaPagamento =
                    new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<List<dynamic>>(dadosFormaPagamento);

                // infAdic is recreated on every call, so the Pix observation entries from a failed
                // earlier attempt are dropped before this payment loop adds them again.
                _infNFe.infAdic = new infAdic();

                // Each payment entry is handled on its own. Only the detPag lines that already
                // exist in _infNFe.pag are updated, and no new payment line is ever created here.
                foreach (var forma in listaFormaPagamento)
                {
                    // JavaScriptSerializer turns each JSON object into a string-keyed dictionary,
                    // so keys can be tested with ContainsKey before they are read.
                    var dicionarioForma = (IDictionary<string, dynamic>)forma;
                    // Entries without a "formaPagamento" object get a null dadosCartao and are
                    // skipped entirely by the check below.
                    dynamic dadosCartao = dicionarioForma.ContainsKey("formaPagamento")
                        ? dicionarioForma["formaPagamento"]
                        : null;
                    if (dadosCartao != null)
                    {
                        // valorPago must be present on every entry that has formaPagamento; it is
                        // the amount used to find the matching payment line.
                        var _valorPago = (decimal)forma["valorPago"];
                        // fpg_tipopagamento is compared with the tPag of each payment line, so
                        // both must use the same numeric codes.
                        var _tipoPgto = (int)dadosCartao["fpg_tipopagamento"];
                        // Stays null unless the entry carries "integrapgto".
                        dynamic integracao = null;
                        // Integrated payment: the acquirer is looked up, and created when it is
                        // missing but has a name. Its CNPJ replaces the shop's own CNPJ as the
                        // card CNPJ only when one is present.
                        if (dadosCartao["fpg_tipointegracao"] != null)
                        {
                            // Without "integrapgto" the variable stays null, and the existing note
                            // below explains what happens then.
                            if (dicionarioForma.ContainsKey("integrapgto"))
                                integracao = forma["integrapgto"];

                            // The stored integration record supplies the authorization code, the
                            // card brand text, and the acquirer's name and CNPJ.
                            var integraPagtoAppService = new IntegraPagtoAppService();
                            // If "integrapgto" is missing, integracao stays null and this indexer
                            // throws, sending the sale to the catch block.
                            IntegraPagto _integraPagto = integraPagtoAppService.BuscaPagamento(integracao["id"]);

                            var adquirenteCartaoAppService = new AdquirenteCartaoAppService();
                            // Looks the acquirer up by the name and CNPJ saved with the
                            // integration record. The result can be null.
                            AdquirenteCartao _adquirente = adquirenteCartaoAppService.Buscar(_integraPagto.imp_adquirinte, _integraPagto.imp_cnpjadquirente);
                            // The default card CNPJ is the shop's own loc_cnpj; the acquirer's
                            // CNPJ replaces it only under the conditions in the existing note.
                            var cnpjIntegradoraTemp = localAppService.RetornaDadosLocal().loc_cnpj;
                            if ((_adquirente == null) && (string.IsNullOrEmpty(_integraPagto.imp_adquirinte) == false))
                            {
                                // A new acquirer is created only when the integration carries a
                                // name. A nameless acquirer that is not found stays null, and the
                                // shop CNPJ is kept.
                                _adquirente = adquirenteCartaoAppService.Incluir(_integraPagto.imp_adquirinte, _integraPagto.imp_cnpjadquirente);
                            }

                            // An acquirer without a CNPJ leaves the shop CNPJ in place, even after
                            // it has just been created.
                            if ((_adquirente != null) && (String.IsNullOrEmpty(_adquirente.adq_cnpj) == false)) 
                            {
                                cnpjIntegradoraTemp = _adquirente.adq_cnpj;
                            }

                            if ((_tipoPgto == 3) || (_tipoPgto == 4))
                            {
                                // The payment line is matched by type and exact amount. With two
                                // payments of the same type and amount, both match the first line.
                                // For types 3 and 4 the card object must already exist.
                                var _det = _infNFe.pag.detPag.Find(f => ((int)f.tPag == _tipoPgto) && (f.vPag == _valorPago));

                                // These four fields overwrite whatever the matching line already
                                // carried. If no line matches, _det is null and this assignment
                                // throws, which sends the sale to the catch block.
                                _det.card.cAut = _integraPagto.imp_autorizacao;
                                _det.card.tpIntegra = TipoIntegracaoPagamento.TipIntegradoAutomacao;
                                _det.card.CNPJ = cnpjIntegradoraTemp;
                                // The brand enum value is derived from the brand text stored with
                                // the integration record through the static RetornaBandeira
                                // helper.
                                _det.card.tBand = BandeiraCartaoAppService.RetornaBandeira(_integraPagto.imp_bandeiracartao);
                            }

                            if ((_tipoPgto == 17))
                            {
                                // pix estático
                                var _det = _infNFe.pag.detPag.Find(f => ((int)f.tPag == _tipoPgto) && (f.vPag == _valorPago));

                                // Unlike types 3 and 4, a type-17 line gets a card object created
                                // when it has none, so the integration data can always be written.
                                if(_det.card == null)
                                {
                                    _det.card = new Domain.Entities.NFe.Informacoes.Pagamento.card();
                                }

                                // These are the same four card fields as in the type 3/4 branch,
                                // filled from the same integration record and CNPJ choice.
                                _det.card.cAut = _integraPagto.imp_autorizacao;
                                _det.card.tpIntegra = TipoIntegracaoPagamento.TipIntegradoAutomacao;
                                _det.card.CNPJ = cnpjIntegradoraTemp;
                                _det.card.tBand = BandeiraCartaoAppService.RetornaBandeira(_integraPagto.imp_bandeiracartao);
                            }

                            // Type 20 adds the tPix observation field whether or not the payment
                            // is integrated; type 17 adds it only when it is not integrated. Each
                            // matching payment adds its own entry.
                            if ((_tipoPgto == 20)) //pix
                            {
                                // The list is created lazily on the first Pix entry, so a sale
                                // without Pix keeps obsCont null.
                                if (_infNFe.infAdic.obsCont == null)
                                    _infNFe.infAdic.obsCont = new List<obsCont>();

                                var obsCont = new obsCont();
                                // Each Pix payment adds one "tPix" entry with text "1". Two Pix
                                // payments therefore produce two identical entries.
                                obsCont.xCampo = "tPix";
                                obsCont.xTexto = "1";

                                _infNFe.infAdic.obsCont.Add(obsCont);
                            }
                        }else if((_tipoPgto == 20 || _tipoPgto == 17)) //pix
                        {
                            // Non-integrated Pix of type 17 or 20 adds the same "tPix" entry as
                            // the integrated type 20 does. Other non-integrated types add nothing.
                            if (_infNFe.infAdic.obsCont == null)
                                _infNFe.infAdic.obsCont = new List<obsCont>();

                            var obsCont = new obsCont();
                            obsCont.xCampo = "tPix";
                            obsCont.xTexto = "1";

                            _infNFe.infAdic.obsCont.Add(obsCont);
                        }
                    }
                }

                // Totals start at zero for each call, because the recursive retries rebuild them
                // from the items again.
                _icmsTot = new ICMSTot();
                // The item loop never adds to these four totals, so they stay at the values set
                // here.
                _icmsTot.vFCP = 0;
                _icmsTot.vFCPST = 0;
                _icmsTot.vFCPSTRet = 0;
                _icmsTot.vIPIDevol = 0;

                // The freight mode is fixed for every sale from this method; per-item freight
                // still comes from det.prod.vFrete.
                _transp.modFrete = ModalidadeFrete.SemOcorrenciaTransporte;
                _infNFe.transp = _transp;

                // A CPF/CNPJ takes priority over a foreign id. When ignorarDadosClienteDfe is
                // true, neither sets a buyer and _infNFe.dest is left untouched.
                if (!string.IsNullOrEmpty(cpfCnpj) && !ignorarDadosClienteDfe.GetValueOrDefault())
                {
                    // Matches the raw string against both the CPF and CNPJ columns, so a formatted
                    // value with dots or dashes finds no client and cliente becomes null.
                    cliente = _repositorioCliente.Buscar(cli => cli.pef_cpf == cpfCnpj || cli.pej_cnpj == cpfCnpj);
                    // The buyer is built from the config, the name typed at the sale and the
                    // registered client, which may be null.
                    var destinatario = CriarDestinatario(configNfe, nomeCliente, cliente);
                    // Both checks are needed: the NFC-e branch can also set the NFe model through
                    // a series of model 55, but only the NF-e branch sets the landscape print
                    // type.
                    var emissaoNfe = _infNFe.ide.mod == ModeloDocumentoNFe.NFe && _infNFe.ide.tpImp == TipoImpressao.tiPaisagem;
                    // A dadosCliente JSON string becomes a ClienteDadosXmlDTO with the buyer's
                    // address and state registration. It stays null when the caller sends nothing.
                    ClienteDadosXmlDTO dadosClienteXml = dadosCliente != null
                        ? new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<ClienteDadosXmlDTO>(dadosCliente)
                        : null;

                    // An 11-character value is treated as a CPF and any other length as a CNPJ;
                    // nothing else checks the format.
                    if (cpfCnpj.Length == 11)
                    {
                        // For a CPF buyer the typed address is used only for NF-e. On NFC-e the
                        // address can still come from the registered client below.
                        destinatario.CPF = cpfCnpj;
                        if (emissaoNfe)
                            destinatario.enderDest = CriarEnderecoXml(dadosClienteXml);
                    }
                    else
                    {
                        // Any value that is not exactly 11 characters goes here, including
                        // 14-digit CNPJs and values of any other length.
                        destinatario.CNPJ = cpfCnpj;
                        // The state registration goes in only for NF-e: "ISENTO" marks the buyer
                        // as exempt, any other non-empty value marks a contributor, and blank
                        // leaves the indicator unset.
                        if (_infNFe.ide.mod == ModeloDocumentoNFe.NFe && dadosClienteXml != null)
                        {
                            // The value is trimmed and upper-cased first, so "  isento " is
                            // recognized as "ISENTO". A blank value becomes null.
                            var inscricaoEstadual = string.IsNullOrWhiteSpace(dadosClienteXml.pej_inscricaoestadual) ? null : dadosClienteXml.pej_inscricaoestadual.Trim().ToUpper();
                            if (inscricaoEstadual == "ISENTO")
                            {
                                // An exempt buyer gets only the indicator; IE itself is not
                                // written.
                                destinatario.indIEDest = indIEDest.Isento;
                            }
                            else if (!string.IsNullOrEmpty(inscricaoEstadual))
                            {
                                destinatario.IE = inscricaoEstadual;
                                destinatario.indIEDest = indIEDest.ContribuinteICMS;
                            }
                        }
                        // Unlike the CPF path, a CNPJ buyer gets the address from dadosCliente on
                        // NFC-e as well. The registered-client fallback below runs only when this
                        // call returned no address.
                        destinatario.enderDest = CriarEnderecoXml(dadosClienteXml);
                    }

                    // The registered client's address is used only when none came from
                    // dadosCliente, and only with an IBGE city code above 0. The contact e-mail is
                    // copied only on this path.
                    if (cliente != null && destinatario.enderDest == null)
                    {
                        // The address is read from the registered client record. A city without an
                        // IBGE code above 0 leaves enderDest null.
                        var enderecoCliente = BuscarEnderecoCliente(cliente);
                        if (enderecoCliente != null && enderecoCliente.cid_ibge > 0)
                            destinatario.enderDest = CriarEndereco(enderecoCliente);

                        // Only the contact e-mail from the client record fills the buyer e-mail,
                        // and it is copied only when it is not empty.
                        if (!string.IsNullOrEmpty(cliente.pej_emailpessoacontato))
                            destinatario.email = cliente.pej_emailpessoacontato;
                    }

                    // NF-e needs the buyer's address, so a missing one stops the sale before any
                    // item is processed.
                    if (emissaoNfe && destinatario.enderDest == null)
                        throw new Exception("Para emitir NF-e é necessário informar o endereço completo do destinatário (CEP, endereço, número, bairro, cidade e UF com código IBGE válido)!");

                    // A buyer replaces any destination left on _infNFe by an earlier call.
                    _infNFe.dest = destinatario;
                }
                else if (!string.IsNullOrEmpty(idEstrangeiro) && !ignorarDadosClienteDfe.GetValueOrDefault())
                {
                    // For foreign buyers the client record is found only by idCliente. Without an
                    // id, cliente is set to null.
                    cliente = idCliente.HasValue ? _repositorioCliente.Buscar(cli => cli.cli_id == idCliente) : null;
                    var destinatarioEstrangeiro = CriarDestinatario(configNfe, nomeCliente, cliente);
                    // The foreign id is trimmed but not validated further.
                    destinatarioEstrangeiro.idEstrangeiro = idEstrangeiro.Trim();
                    if (cliente != null && !string.IsNullOrEmpty(cliente.pej_emailpessoacontato))
                        destinatarioEstrangeiro.email = cliente.pej_emailpessoacontato;

                    // A foreign buyer has no address and no CPF/CNPJ here; only the id, the name
                    // and possibly the e-mail are set.
                    _infNFe.dest = destinatarioEstrangeiro;
                }

                // Item numbers start at 1 and follow the order of the det list, and they are
                // rewritten on every call, including retries.
                int indProd = 1;

                // DECLARACAO NECESSARIA PARA GUARDAR AS ALIQUOTAS DE TODOS OS PRODUTOS PARA EXIBIR
                // INFORMACAO REFERENTE A REFORMA TRIBUTARIA  IBPT
                decimal _aliquotafederal = 0;
                // Summed only by the regime-1 IBPT branch, and printed in the approximate-tax
                // message.
                decimal _aliquotaestadual = 0;
                // Holds the IBPT key of the last regime-1 item and stays empty under regime 3.
                string _chaveAliquotaProduto = "";

                // The items are read from _nfe.infNFe.det, so the sale's items must already be in
                // that list before this method runs. The document totals are also built from this
                // list.
                foreach (var det in _nfe.infNFe.det) 
                {
                    // nItem follows the position in the list, so removing an item earlier shifts
                    // the numbers of all later items.
                    det.nItem = indProd;
                    // pro_id is converted to long so it can be compared with the product id
                    // columns in the lookups.
                    var codigoProduto = Convert.ToInt64(det.prod.pro_id);
                    var repoIcmsUfProduto = new RepositorioBase<IcmsUfProduto>(new BancoDados());
                    // Assumes every product has an ICMS-by-state row for the shop's state; without
                    // one, icmsUfProduto is null and the next lookup throws instead of raising the
                    // ICMS message below.
                    var icmsUfProduto = repoIcmsUfProduto.Buscar(icmsuf => icmsuf.pro_id == codigoProduto && icmsuf.iup_uf == local.loc_uf);
                    // The product is read by id. Its fabrication flag, NCM, origin, PIS/COFINS
                    // class and trb_id all come from this record.
                    var produto = _repositorioProduto.BuscarPorId(codigoProduto);
                    // Only an intra-state rule is searched for, with the shop's state as both
                    // origin and destination, whatever the buyer's state.
                    icms = _repositorioIcms.Buscar(ic => ic.icm_id == icmsUfProduto.icm_id && ic.iod_uforigem == local.loc_uf && ic.iod_ufdestino == local.loc_uf);
                    // The in-house flag is used only to choose between the fallback CFOPs below.
                    var fabricaPropria = produto.pro_fabricacaopropria;
                    
                    if (icms == null) 
                        throw new Exception("Não foi possível localizar dados de origem e destino para a tributação do ICMS");
                    
                    // Reset for every item, so one item's CFOP rule is never reused for the next.
                    CfopCupomFiscal _cfopCupom = null;

                    // Regime 3 uses the ICMS CST and regime 1 uses the CSOSN to find the CFOP. A
                    // rule for the product's NCM is tried first, then one for any NCM. Without a
                    // rule, the fallback is 5401/5405 for CST 60 or CSOSN 500, and 5101/5102
                    // otherwise, split by whether the product is made in-house.
                    if (empresa.emp_regimetributario == 3)
                    {
                        // This is the NCM-specific rule. It requires the establishment type to
                        // match the shop's, and a sale made inside the establishment.
                        _cfopCupom = _repositorioCfopCupomFiscal.Buscar(cf => cf.ccf_cst == icms.cst_id && cf.ccf_tipoEstabelecimento == local.loc_tipocontribuinte && cf.ccf_vendaForaEstabelecimento == false && cf.ccf_ncm==produto.pro_ncm);
                        if(_cfopCupom == null)
                            _cfopCupom = _repositorioCfopCupomFiscal.Buscar(cf => cf.ccf_cst == icms.cst_id && cf.ccf_tipoEstabelecimento == local.loc_tipocontribuinte && cf.ccf_vendaForaEstabelecimento == false);
                        
                        if (fabricaPropria)
                        {
                            // A matched rule's CFOP always wins; the CST test only chooses the
                            // fallback.
                            if (icms.cst_id == "60")
                                det.prod.CFOP = _cfopCupom != null ? Convert.ToInt32(_cfopCupom.ccf_cfop) : 5401;
                            else
                                det.prod.CFOP = _cfopCupom != null ? Convert.ToInt32(_cfopCupom.ccf_cfop) : 5101;
                        }
                        else
                        {
                            // Example: a product not made in-house with CST 60 and no matching
                            // rule gets CFOP 5405, while the same product with CST 00 gets 5102.
                            if (icms.cst_id == "60")
                                det.prod.CFOP = _cfopCupom != null ? Convert.ToInt32(_cfopCupom.ccf_cfop) : 5405;
                            else
                                det.prod.CFOP = _cfopCupom != null ? Convert.ToInt32(_cfopCupom.ccf_cfop) : 5102;
                        }
                    }
                    else {
                        // This else runs for every regime other than 3, not only regime 1. It
                        // matches the CSOSN against the same ccf_cst column that regime 3 uses for
                        // the CST.
                        _cfopCupom = _repositorioCfopCupomFiscal.Buscar(cf => cf.ccf_cst == icms.cso_id && cf.ccf_tipoEstabelecimento == local.loc_tipocontribuinte && cf.ccf_vendaForaEstabelecimento == false && cf.ccf_ncm == produto.pro_ncm);
                        if (_cfopCupom == null)
                            _cfopCupom = _repositorioCfopCupomFiscal.Buscar(cf => cf.ccf_cst == icms.cso_id && cf.ccf_tipoEstabelecimento == local.loc_tipocontribuinte && cf.ccf_vendaForaEstabelecimento == false);
                        
                        if (fabricaPropria)
                        {
                            // CSOSN 500 picks 5401/5405 here, just as CST 60 does under regime 3.
                            // Other CSOSNs fall back to 5101/5102.
                            if (icms.cso_id == "500")
                                det.prod.CFOP = _cfopCupom != null ? Convert.ToInt32(_cfopCupom.ccf_cfop) : 5401;
                            else
                                det.prod.CFOP = _cfopCupom != null ? Convert.ToInt32(_cfopCupom.ccf_cfop) : 5101;
                        }
                        else
                        {
                            if (icms.cso_id == "500")
                                det.prod.CFOP = _cfopCupom != null ? Convert.ToInt32(_cfopCupom.ccf_cfop) : 5405;
                            else
                                det.prod.CFOP = _cfopCupom != null ? Convert.ToInt32(_cfopCupom.ccf_cfop) : 5102;
                        }
                    }

                    // A fresh tax container per item; it replaces det.imposto at the end of the
                    // iteration.
                    Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.imposto @impostoDet = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.imposto();
                    var icmsItem = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS();
                    ICMSBasico icmsTipo = null;
                    // These accumulators start at zero for each item. Only the CST 00/20
                    // calculation changes _vIcms and valorBCStRetido.
                    decimal _vIcms = 0.00m;
                    // _vFrete stays 0 and is passed into the ICMS and PIS/COFINS calculations next
                    // to det.prod.vFrete.
                    decimal _vFrete = 0.00m;
                    // _vBcIcms is never assigned after this, so every total that adds it adds
                    // zero.
                    decimal _vBcIcms = 0.00m;
                    decimal valorBCStRetido = 0.00m;

                    // The PIS and COFINS wrappers are created for every item and always attached
                    // below, even when their inner type stays null.
                    var pisTipoItem = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PIS();
                    PISBasico pisTipo = null;

                    var cofinsTipoItem = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINS();
                    COFINSBasico cofinsTipo = null;

                    // Stays null unless a regime-3 product has trb_id set.
                    IBSCBS _ibscbs = null; //PARA REFORMA TRIBUTARIA

                    //CALCULO IBPT PRODUTOS -  VALORES APROX. PARA REFORMA TRIBUTARIA
                    int _origemMercadorip = Convert.ToInt32(produto.orm_id); //ORIGEM DO PRODUTO PARA IBPT REFORMA TRIBUTARIA
                   
                    // Regime 3 has its own ICMS, PIS and COFINS totals, and IBS/CBS; regime 1 sets
                    // PIS/COFINS to 99 with zeros and takes vTotTrib from IBPT. Any other regime
                    // leaves the tax objects null.
                    if (empresa.emp_regimetributario == 3)
                    { //REGIME NORMAL
                        // The regime-3 path branches on the CST of the intra-state ICMS rule found
                        // above.
                        var cstNfce = icms.cst_id;
                        switch (cstNfce)
                        {
                            case "00":
                            case "20":

                                // Only CST 00 and 20 compute a base and a value; the other CSTs
                                // add zero to vBC and vICMS.
                                decimal[] retornoCalculoTributos = CalculoICMS.Calcular(det.prod.vProd, det.prod.vFrete, det.prod.vOutro, _vFrete, det.prod.vDesc, icms.iod_percicmsreducaobc, icms.iod_percicms);
                                // Index 0 is the base and index 1 is the ICMS value. Both stay 0
                                // for CSTs other than 00 and 20.
                                valorBCStRetido = retornoCalculoTributos[0];
                                _vIcms = retornoCalculoTributos[1];
                                break;
                        }

                        // This and the following lines add to the totals for every regime-3 item,
                        // whatever its CST.
                        _icmsTot.vBC += valorBCStRetido;
                        _icmsTot.vBCST += _vBcIcms;
                        _icmsTot.vST += 0.00m;
                        _icmsTot.vFCPUFDest += 0.00m;
                        _icmsTot.vICMS += _vIcms;
                        // The invoice total per item is product − discount + other + freight.
                        // _vBcIcms is always 0 here, so it adds nothing.
                        _icmsTot.vNF += det.prod.vProd - (det.prod.vDesc ?? 0.00m) + (det.prod.vOutro ?? 0.00m) + (det.prod.vFrete ?? 0.00m) + _vBcIcms;
                        // vProd is the gross product value; the discount is added to the totals
                        // later, for every regime.
                        _icmsTot.vProd += det.prod.vProd;
                        _icmsTot.vOutro += det.prod.vOutro ?? 0.00m;
                        // This running sum is replaced at the end by the sum of the items'
                        // vTotTrib.
                        _icmsTot.vTotTrib += _vIcms;//PARA REFORMA TRIBUTARIA

                        // The same CST string now chooses the ICMS group. A CST outside this list
                        // leaves icmsTipo null.
                        switch (cstNfce)
                        {
                            case "00":
                                // CST 00 writes the computed base and value with the rule's full
                                // percentage.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS00
                                {
                                    CST = Csticms.Cst00,
                                    modBC = ModalidadeBaseCalculo.ValorOperacao,
                                    orig = (OrigemMercadoria)_origemMercadorip,
                                    pICMS = icms.iod_percicms,
                                    vBC = valorBCStRetido,
                                    vICMS = _vIcms
                                };

                                break;
                            case "20":
                                // CST 20 needs a base-reduction percentage on the rule; .Value
                                // throws when it is null.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS20
                                {
                                    CST = Csticms.Cst20,
                                    modBC = ModalidadeBaseCalculo.ValorOperacao,
                                    orig = (OrigemMercadoria)_origemMercadorip,
                                    pICMS = icms.iod_percicms,
                                    pRedBC = icms.iod_percicmsreducaobc.Value,
                                    vBC = valorBCStRetido,
                                    vICMS = _vIcms
                                };

                                break;
                            case "40":
                            case "41":

                                // CST 40 and 41 share the ICMS40 group and carry only the origin
                                // and the CST.
                                Csticms cst = Csticms.Cst40;
                                if (cstNfce == "41")
                                {
                                    //NÃO COBRADO ANTERIORMENTE POR SUBSTITUIÇÃO TRIBUTARIA
                                    cst = Csticms.Cst41;
                                }


                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS40
                                {
                                    orig = (OrigemMercadoria)_origemMercadorip,
                                    CST = cst
                                };

                                break;
                            case "60":

                                // CST 60 carries only the origin and the CST, with no base or
                                // value.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS60
                                {
                                    CST = Csticms.Cst60,
                                    orig = (OrigemMercadoria)_origemMercadorip
                                };

                                break;
                            case "90":

                                // For CST 90 the base and value are still the zeros set at their
                                // declaration, because only CST 00 and 20 run the calculation.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS90
                                {
                                    CST = Csticms.Cst90,
                                    orig = (OrigemMercadoria)_origemMercadorip,
                                    modBC = ModalidadeBaseCalculo.ValorOperacao,
                                    pICMS = icms.iod_percicms,
                                    pRedBC = icms.iod_percicmsreducaobc, //Pode ser nula
                                    vBC = valorBCStRetido,
                                    vICMS = _vIcms
                                };

                                break;
                        }
                        // Checked before the PIS/COFINS class is loaded, so a product without one
                        // stops the sale with its name.
                        var ppis = produto.pis_id;
                        if (ppis == null) 
                            throw new Exception("Não foi encontrada classe de PIS/COFINS no produto " + _prod.xProd);

                        // The PIS/COFINS class is loaded by id; its output CSTs and percentages
                        // drive both switches below.
                        var _pisCofins = _repositorioPisCofins.BuscarPorId(ppis.Value);
                        // PIS and COFINS use the same calculation with their own percentages and
                        // receive the ICMS value; index 0 is the tax value and index 1 is the
                        // base.
                        decimal[] pisCstBcAliquota = CalculoPISCOFINS.Calcular(det.prod.vProd, _vFrete, det.prod.vFrete, det.prod.vOutro, det.prod.vDesc, _pisCofins.pis_saidapercredbcpis, _pisCofins.pis_saidapercpis, _vIcms);
                        decimal[] cofinsCstBcAliquota = CalculoPISCOFINS.Calcular(det.prod.vProd, _vFrete, det.prod.vFrete, det.prod.vOutro, det.prod.vDesc, _pisCofins.pis_saidapercredbccofins, _pisCofins.pis_saidaperccofins, _vIcms);
                      

                        // Only the PIS CST chooses the PIS group. The COFINS CST is read
                        // separately, so the two can differ.
                        var pisCstPis = _pisCofins.cpc_saidacstpis;
                        // vPIS is added to the total before the switch, so a CST not listed below
                        // still adds its value to the total while the item carries no PIS group.
                        _icmsTot.vPIS += pisCstBcAliquota[0];
                        _icmsTot.vIPI += 0.00m;
                        _icmsTot.vII += 0.00m;
                        switch (pisCstPis)
                        {
                            case "01":                      //OPERACAO TRIBUTAVEL (BASE DE CALCULO = VALOR DA OPERACAO ALIQUOTA NORMAL (CUMULATIVO/NAO CUMULATIVO)
                            case "02":                      //OPERACAO TRIBUTAVEL (BASE DE CALCULO = VALOR DA OPERACAO (ALIQUOTA DIFERENCIADA)
                                // CST 01 and 02 need a PIS rate on the class; .Value throws when
                                // it is null.
                                pisTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISAliq
                                {
                                    CST = (CSTPIS)int.Parse(_pisCofins.cpc_saidacstpis),
                                    vBC = pisCstBcAliquota[1],
                                    pPIS = _pisCofins.pis_saidapercpis.Value,
                                    vPIS = pisCstBcAliquota[0]
                                };

                                break;
                            case "04":                      //OPERACAO TRIBUTAVEL (TRIBUTACAO MONOFASICA/ ALIQUOTA ZERO
                            case "05":                      //OPERACAO TRIBUTAVEL
                            case "06":                      //OPERACAO TRIBUTAVEL
                            case "07":                      //OPERACAO ISENTA DA CONTRIBUIÇÃO
                            case "08":                      //OPERACAO SEM INCIDENCIA DA CONTRIBUIÇÃO
                            case "09":                      //OPERACAO COM SUSPENSÃO DA CONTRIBUIÇÃO
                                // These CSTs carry only the code; the computed value is not
                                // written on the item, although it was added to vPIS above.
                                pisTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISNT
                                {
                                    CST = (CSTPIS)int.Parse(_pisCofins.cpc_saidacstpis)
                                };
                                break;

                            case "49":                      //OPERACAO TRIBUTAVEL E OUTRAS OPERAÇÕES
                            case "50":
                            case "51":
                            case "52":
                            case "53":
                            case "54":
                            case "55":
                            case "56":
                            case "60":
                            case "61":
                            case "62":
                            case "63":
                            case "64":
                            case "65":
                            case "66":
                            case "67":
                            case "70":
                            case "71":
                            case "72":
                            case "73":
                            case "74":
                            case "75":
                            case "98":
                            case "99":
                                // Every code from 49 to 99 lands here; codes with no if below keep
                                // 49.
                                CSTPIS pCst = CSTPIS.pis49;
                                if (_pisCofins.cpc_saidacstpis == "50") { pCst = CSTPIS.pis50; }
                                if (_pisCofins.cpc_saidacstpis == "51") { pCst = CSTPIS.pis51; }
                                if (_pisCofins.cpc_saidacstpis == "52") { pCst = CSTPIS.pis52; }
                                if (_pisCofins.cpc_saidacstpis == "53") { pCst = CSTPIS.pis53; }
                                if (_pisCofins.cpc_saidacstpis == "54") { pCst = CSTPIS.pis54; }
                                if (_pisCofins.cpc_saidacstpis == "55") { pCst = CSTPIS.pis55; }
                                if (_pisCofins.cpc_saidacstpis == "56") { pCst = CSTPIS.pis56; }
                                if (_pisCofins.cpc_saidacstpis == "60") { pCst = CSTPIS.pis60; }
                                if (_pisCofins.cpc_saidacstpis == "61") { pCst = CSTPIS.pis61; }
                                if (_pisCofins.cpc_saidacstpis == "62") { pCst = CSTPIS.pis62; }
                                if (_pisCofins.cpc_saidacstpis == "63") { pCst = CSTPIS.pis63; }
                                if (_pisCofins.cpc_saidacstpis == "64") { pCst = CSTPIS.pis64; }
                                if (_pisCofins.cpc_saidacstpis == "65") { pCst = CSTPIS.pis65; }
                                if (_pisCofins.cpc_saidacstpis == "66") { pCst = CSTPIS.pis66; }
                                if (_pisCofins.cpc_saidacstpis == "67") { pCst = CSTPIS.pis67; }
                                if (_pisCofins.cpc_saidacstpis == "70") { pCst = CSTPIS.pis70; }
                                if (_pisCofins.cpc_saidacstpis == "71") { pCst = CSTPIS.pis71; }
                                if (_pisCofins.cpc_saidacstpis == "72") { pCst = CSTPIS.pis72; }
                                if (_pisCofins.cpc_saidacstpis == "73") { pCst = CSTPIS.pis73; }
                                if (_pisCofins.cpc_saidacstpis == "74") { pCst = CSTPIS.pis74; }
                                if (_pisCofins.cpc_saidacstpis == "75") { pCst = CSTPIS.pis75; }
                                if (_pisCofins.cpc_saidacstpis == "98") { pCst = CSTPIS.pis98; }
                                if (_pisCofins.cpc_saidacstpis == "99") { pCst = CSTPIS.pis99; }

                                // Unlike PISAliq, pPIS is passed as it is, so a null rate is
                                // allowed here.
                                pisTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISOutr
                                {
                                    CST = pCst,
                                    vBC = pisCstBcAliquota[1],
                                    pPIS = _pisCofins.pis_saidapercpis,
                                    vPIS = pisCstBcAliquota[0]
                                };
                                break;
                        }

                        // The COFINS switch mirrors the PIS one, reading the class's COFINS CST
                        // and percentages.
                        var cofinsCst = _pisCofins.cpc_saidacstcofins;
                        // As with PIS, the total is increased before the CST is known.
                        _icmsTot.vCOFINS += cofinsCstBcAliquota[0];
                        switch (cofinsCst)
                        {
                            case "01":                      //OPERACAO TRIBUTAVEL (BASE DE CALCULO = VALOR DA OPERACAO ALIQUOTA NORMAL (CUMULATIVO/NAO CUMULATIVO)
                            case "02":                      //OPERACAO TRIBUTAVEL (BASE DE CALCULO = VALOR DA OPERACAO (ALIQUOTA DIFERENCIADA)
                                // CST 01 and 02 need a COFINS rate on the class; .Value throws
                                // when it is null.
                                cofinsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSAliq
                                {
                                    CST = (CSTCOFINS)int.Parse(_pisCofins.cpc_saidacstcofins),
                                    vBC = cofinsCstBcAliquota[1],
                                    pCOFINS = _pisCofins.pis_saidaperccofins.Value,
                                    vCOFINS = cofinsCstBcAliquota[0]
                                };
                                break;
                            case "04":                      //OPERACAO TRIBUTAVEL (TRIBUTACAO MONOFASICA/ ALIQUOTA ZERO
                            case "05":                      //OPERACAO TRIBUTAVEL
                            case "06":                      //OPERACAO TRIBUTAVEL
                            case "07":                      //OPERACAO ISENTA DA CONTRIBUIÇÃO
                            case "08":                      //OPERACAO SEM INCIDENCIA DA CONTRIBUIÇÃO
                            case "09":                      //OPERACAO COM SUSPENSÃO DA CONTRIBUIÇÃO

                                // The COFINS value computed above stays out of the item for these
                                // CSTs, but it was already counted in vCOFINS.
                                cofinsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSNT
                                {
                                    CST = (CSTCOFINS)int.Parse(_pisCofins.cpc_saidacstcofins)
                                };
                                break;

                            case "49":
                            case "50":
                            case "51":
                            case "52":
                            case "53":
                            case "54":
                            case "55":
                            case "56":
                            case "60":
                            case "61":
                            case "62":
                            case "63":
                            case "64":
                            case "65":
                            case "66":
                            case "67":
                            case "70":
                            case "71":
                            case "72":
                            case "73":
                            case "74":
                            case "75":
                            case "98":
                            case "99":
                                // Every code from 49 to 99 lands here; codes with no matching if
                                // below keep 49.
                                CSTCOFINS cCst = CSTCOFINS.cofins49;
                                if (_pisCofins.cpc_saidacstcofins == "50") { cCst = CSTCOFINS.cofins50; }
                                if (_pisCofins.cpc_saidacstcofins == "51") { cCst = CSTCOFINS.cofins51; }
                                if (_pisCofins.cpc_saidacstcofins == "52") { cCst = CSTCOFINS.cofins52; }
                                if (_pisCofins.cpc_saidacstcofins == "53") { cCst = CSTCOFINS.cofins53; }
                                if (_pisCofins.cpc_saidacstcofins == "54") { cCst = CSTCOFINS.cofins54; }
                                if (_pisCofins.cpc_saidacstcofins == "55") { cCst = CSTCOFINS.cofins55; }
                                if (_pisCofins.cpc_saidacstcofins == "56") { cCst = CSTCOFINS.cofins56; }
                                if (_pisCofins.cpc_saidacstcofins == "60") { cCst = CSTCOFINS.cofins60; }
                                if (_pisCofins.cpc_saidacstcofins == "61") { cCst = CSTCOFINS.cofins61; }
                                if (_pisCofins.cpc_saidacstcofins == "62") { cCst = CSTCOFINS.cofins62; }
                                // Repeats the line above and has no extra effect.
                                if (_pisCofins.cpc_saidacstcofins == "62") { cCst = CSTCOFINS.cofins62; }
                                if (_pisCofins.cpc_saidacstcofins == "63") { cCst = CSTCOFINS.cofins63; }
                                if (_pisCofins.cpc_saidacstcofins == "64") { cCst = CSTCOFINS.cofins64; }
                                if (_pisCofins.cpc_saidacstcofins == "65") { cCst = CSTCOFINS.cofins65; }
                                if (_pisCofins.cpc_saidacstcofins == "66") { cCst = CSTCOFINS.cofins66; }
                                if (_pisCofins.cpc_saidacstcofins == "67") { cCst = CSTCOFINS.cofins67; }
                                if (_pisCofins.cpc_saidacstcofins == "70") { cCst = CSTCOFINS.cofins70; }
                                if (_pisCofins.cpc_saidacstcofins == "71") { cCst = CSTCOFINS.cofins71; }
                                if (_pisCofins.cpc_saidacstcofins == "72") { cCst = CSTCOFINS.cofins72; }
                                if (_pisCofins.cpc_saidacstcofins == "73") { cCst = CSTCOFINS.cofins73; }
                                if (_pisCofins.cpc_saidacstcofins == "74") { cCst = CSTCOFINS.cofins74; }
                                if (_pisCofins.cpc_saidacstcofins == "75") { cCst = CSTCOFINS.cofins75; }
                                if (_pisCofins.cpc_saidacstcofins == "98") { cCst = CSTCOFINS.cofins98; }
                                if (_pisCofins.cpc_saidacstcofins == "99") { cCst = CSTCOFINS.cofins99; }
                                // pCOFINS may be null here, as with PISOutr.
                                cofinsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSOutr
                                {
                                    CST = cCst,
                                    vBC = cofinsCstBcAliquota[1],
                                    pCOFINS = _pisCofins.pis_saidaperccofins,
                                    vCOFINS = cofinsCstBcAliquota[0]
                                };
                                break;
                        }

                        // For regime 3, the item's approximate tax is ICMS + PIS + COFINS; IBPT is
                        // not used.
                        @impostoDet.vTotTrib = _vIcms + pisCstBcAliquota[0] + cofinsCstBcAliquota[0]; //PARA REFORMA TRIBUTARIA
                        // Cleared first; the final IBS/CBS group is assigned after the regime
                        // blocks, from _ibscbs.
                        @impostoDet.IBSCBS = null;

                        // PARA REFORMA TRIBUTARIA IBS\CBS
                        if (produto.trb_id != null)
                        {
                            // Three lookups build the IBS/CBS group from the product's trb_id: its
                            // tax row, then the tax class and CST that row refers to.
                            var repoIBSCBS = new RepositorioBase<TributacaoIbsCbs>(new BancoDados());
                            var repoIBSCBSClasse = new RepositorioBase<ClasseTributaria>(new BancoDados());
                            var repoIBSCBSCst = new RepositorioBase<CstIbsCbs>(new BancoDados());
                            var _tribIbsCbs = repoIBSCBS.Buscar(t => t.trb_id == produto.trb_id);
                            var classeTrib = repoIBSCBSClasse.Buscar(t => t.cct_id == _tribIbsCbs.cct_id);
                            var cstIbsCbs = repoIBSCBSCst.Buscar(t => t.cst_id == _tribIbsCbs.cst_id);
                            // Needs a reference rate table valid today; when tabela, the
                            // classification or the CST row is missing, this throws and the sale
                            // fails.
                            var _retorno = CalculoIBSCBS.Calcular(det.prod.vProd, tabela.tar_aliquotaibsestadual, tabela.tar_aliquotacbs, tabela.tar_aliquotaibsmunicipal, classeTrib.cct_percreducaoibs, classeTrib.cct_percreducaocbs, det.prod.vFrete, null, det.prod.vOutro, det.prod.vDesc, _vIcms, null, pisCstBcAliquota[0], cofinsCstBcAliquota[0]);
                            // GetIbsCbs turns the CST code, the class code and the calculation
                            // result into the item's IBS/CBS group.
                            _ibscbs = GetIbsCbs(cstIbsCbs.cst_codigo, classeTrib.cct_codigo, _retorno);
                        }
                    }
                    // This is a separate if, not an else, so a company under a regime other than 1
                    // or 3 gets no ICMS, PIS or COFINS group.
                    if (empresa.emp_regimetributario == 1)
                    { //SIMPLES NACIONAL
                        // In the Simples block the ICMS amounts added are the zeros from the
                        // declarations, because no ICMS calculation runs here.
                        var cstNfce = icms.cso_id;
                        _icmsTot.vBC += valorBCStRetido;
                        _icmsTot.vBCST += 0.00m;
                        _icmsTot.vST += 0.00m;
                        _icmsTot.vFCPUFDest += 0.00m;
                        _icmsTot.vICMS += _vIcms;
                        _icmsTot.vProd += det.prod.vProd;
                        // vNF uses the same per-item formula as regime 3: product − discount +
                        // other + freight.
                        _icmsTot.vNF += det.prod.vProd - (det.prod.vDesc ?? 0.00m) + (det.prod.vOutro ?? 0.00m) + (det.prod.vFrete ?? 0.00m) + _vBcIcms;
                        _icmsTot.vOutro += det.prod.vOutro ?? 0.00m;
                        _icmsTot.vII += 0.00m;
                        _icmsTot.vIPI += 0.00m;
                        // PIS and COFINS add nothing to the totals under this regime.
                        _icmsTot.vPIS += 0.00m;
                        _icmsTot.vCOFINS += 0.00m;

                        switch (cstNfce)
                        {
                            case "101":
                            case "102":
                                // The ICMSSN102 class carries only the origin and the CSOSN.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN102
                                {
                                    CSOSN = Csosnicms.Csosn102,
                                    orig = (OrigemMercadoria)_origemMercadorip //CASO FOR 103 e 300 E CASO FOR SUBSTITUIDO PELO ICMS PRÓPRIO NESSA OPERAÇÃO ( 400 )
                                };
                                break;
                            case "103":
                                // CSOSN 103 uses the same ICMSSN102 class, with only the code
                                // changed.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN102
                                {
                                    CSOSN = Csosnicms.Csosn103,
                                    orig = (OrigemMercadoria)_origemMercadorip //CASO FOR 103 e 300 E CASO FOR SUBSTITUIDO PELO ICMS PRÓPRIO NESSA OPERAÇÃO ( 400 )
                                };
                                break;
                            case "300":
                                // CSOSN 300 also uses the ICMSSN102 class.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN102
                                {
                                    CSOSN = Csosnicms.Csosn300,
                                    orig = (OrigemMercadoria)_origemMercadorip
                                };
                                break;
                            case "400":
                                // CSOSN 400 uses the ICMSSN102 class as well; only 500 and 900
                                // have their own classes here.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN102
                                {
                                    CSOSN = Csosnicms.Csosn400,
                                    orig = (OrigemMercadoria)_origemMercadorip
                                };
                                break;
                            case "500":
                                //ANTIGA 60
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN500
                                {
                                    CSOSN = Csosnicms.Csosn500,
                                    orig = (OrigemMercadoria)_origemMercadorip
                                };
                                break;
                            case "900":
                                // CSOSN 900 writes the rule's percentage and reduction, but its
                                // base and value are the zeros left from the declarations.
                                icmsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN900
                                {
                                    CSOSN = Csosnicms.Csosn900,
                                    modBC = ModalidadeBaseCalculo.ValorOperacao,
                                    orig = (OrigemMercadoria)_origemMercadorip,
                                    pICMS = icms.iod_percicms,
                                    pRedBC = icms.iod_percicmsreducaobc, 
                                    vBC = valorBCStRetido,
                                    vICMS = _vIcms
                                };
                                break;
                        }

                        // PIS is always CST 99 with a zero quantity base, zero rate and zero
                        // value, whatever the product's PIS/COFINS class says.
                        pisTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISOutr
                        {
                            CST = CSTPIS.pis99, //na sefaz significa outras operações
                            qBCProd = 0,
                            vAliqProd = 0,
                            vPIS = 0
                        };

                        // COFINS mirrors PIS: always CST 99 with zeros.
                        cofinsTipo = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSOutr
                        {
                            CST = CSTCOFINS.cofins99, //na sefaz significa outras operações
                            qBCProd = 0,
                            vAliqProd = 0,
                            vCOFINS = 0
                        };

                        // The IBPT base matches the invoice item total: 100.00 − 10.00 discount +
                        // 0 other + 5.00 freight = 95.00.
                        var vProd = det.prod.vProd - (det.prod.vDesc ?? 0.00m) + (det.prod.vOutro ?? 0.00m) + (det.prod.vFrete ?? 0.00m);

                        // The lookup uses the item's NCM, EX TIPI and origin together with the net
                        // value above. It returns the total, federal and state amounts and the
                        // table key.
                        var totalTributos = ibptAppService.retornaValorAproximadoTributos(det.prod.NCM, det.prod.EXTIPI, _origemMercadorip, vProd);

                        // Under regime 1 the item's approximate tax is the IBPT total, not a sum
                        // of computed taxes.
                        @impostoDet.vTotTrib = totalTributos.valorIbptTotal;
                        _aliquotaestadual += totalTributos.valorIbptEstadual;
                        _aliquotafederal += totalTributos.valorIbptFederal;
                        // Only the last item's IBPT key reaches the message.
                        _chaveAliquotaProduto = totalTributos.chaveIbpt; //sempre sobrescreve porém é igual para todos os produtos
                    }

                    // The wrappers are always attached. Their inner type is null when no group was
                    // chosen above.
                    pisTipoItem.TipoPIS = pisTipo;
                    @impostoDet.PIS = pisTipoItem;
                    cofinsTipoItem.TipoCOFINS = cofinsTipo;
                    @impostoDet.COFINS = cofinsTipoItem;

                    // Non-null only for regime-3 items whose product has a trb_id.
                    @impostoDet.IBSCBS = _ibscbs; //REFORMA TRIBUTARIA

                    // Discount, freight and insurance totals are added for every item under any
                    // regime. Unlike freight, insurance is not part of the vNF formula.
                    _icmsTot.vDesc += det.prod.vDesc ?? 0.00m;
                    _icmsTot.vFrete += det.prod.vFrete ?? 0.00m;
                    _icmsTot.vSeg += det.prod.vSeg ?? 0.00m;

                    // icmsTipo is null when the CST or CSOSN is outside the switches, and then the
                    // item carries an empty ICMS wrapper.
                    icmsItem.TipoICMS = icmsTipo;

                    @impostoDet.ICMS = icmsItem;
                    // Replaces any tax data left on the item by an earlier call.
                    det.imposto = @impostoDet;
                    
                    //REFORMA TRIBUTARIA - SERÁ DEFINIDO O CALCULO DO ITEM INICIALMENTE COMO : VALOR DO PRODUTO + OUTROS - DESCONTO
                    if(_ibscbs !=null){
                        // vItem is set only for items with IBS/CBS: product − discount + other, so
                        // 100.00 − 10.00 + 2.00 = 92.00.
                        det.vItem = (det.prod.vProd - CheckValue.CheckDecimal(det.prod.vDesc,0) + CheckValue.CheckDecimal(det.prod.vOutro,0));
                    }
                    // The counter grows only at the end of the iteration, so an exception stops
                    // numbering at the failing item.
                    indProd++;
                }

                // .Value throws if any item ended with a null vTotTrib, for example under a regime
                // that is neither 1 nor 3.
                _icmsTot.vTotTrib = _nfe.infNFe.det.Sum(p => p.imposto.vTotTrib).Value;
                // The federal and state amounts stay 0 under regime 3, because only the IBPT
                // branch adds to them.
                var mensagemVlrAproxTributos = "Valor Aprox. Trib. Total R$" + _icmsTot.vTotTrib.ToString("0.00") +
                                               " Fed." + _aliquotafederal.ToString("0.00") + " Est." +
                                               _aliquotaestadual.ToString("0.00") + "| Fonte: IBPT/empresometro.com.br " +
                                               _chaveAliquotaProduto;
                
                // A new total is built on every call. The IS and IBS/CBS totals are computed from
                // the items' own groups, not from _icmsTot.
                _infNFe.total = new Domain.Entities.NFe.Informacoes.Total.total
                {
                    ICMSTot = _icmsTot,
                    ISTot = this.GetTotalizadoresIS(_nfe.infNFe.det), //PARA REFORMA TRIBUTARIA
                    IBSCBSTot = this.GetTotalizadoresIbsCbs(_nfe.infNFe.det) //PARA REFORMA TRIBUTARIA
                };


                // Starts empty, so a missing parameters row or message simply leaves this part out
                // of the join.
                var informacoesFisco = "";

                if (parametros != null && !string.IsNullOrEmpty(parametros.par_mensagemdocumentos))
                {
                    informacoesFisco = parametros.par_mensagemdocumentos;
                }
                
                // Empty parts are dropped so that no stray "|" separators appear; accents and line
                // breaks are then removed from the joined text.
                var infCpls = new[] {observacao, informacoesFisco, mensagemVlrAproxTributos }.Where(part => !String.IsNullOrEmpty(part)).ToArray();

                // Example: observation "Entrega", no fiscal message and the tax text give
                // "Entrega|Valor Aprox. Trib. Total R$...".
                string infAdicional = string.Join("|", infCpls);
                // Leading and trailing spaces are trimmed first, then accents are removed, then
                // line breaks are replaced with "|".
                _infNFe.infAdic.infCpl = TextoHelper.RemoverQuebrasDeLinha(TextoHelper.RemoverAcentos(TextoHelper.RemoveEspacoInicioFinal(infAdicional)), "|");


                // The emission time carries the local UTC offset; contingency reuses it as dhCont.
                _infNFe.ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");

                // From here on the document is read through _nfe.infNFe, so everything set on
                // _infNFe above becomes part of what is signed and sent.
                _nfe.infNFe = _infNFe;

                // Copied into a local so that contingency detected below does not change the
                // parameter; the duplicate-number retry and the error log still use the caller's
                // value.
                var modoContingenciaOffline = nfeContingenciaAPI;

                
                // Contingency can come from the caller (nfeContingenciaAPI), from having no
                // internet, or from the status check; all three take the same offline branch.
                if (emitirDocFiscal)
                {
                    // Tratamento para caso não tenha internet, realizar a emissão do DFE em modo contingencia off-line

                    if (Util.Internet.Conectado())
                    {
                        // Queries the authority's service status for the document's model. Any
                        // cStat other than 107 leads to offline contingency.
                        var consultaStatus = StatusServicoNfce((int)_nfe.infNFe.ide.mod);

                        // Tratamento para quando o serviço estiver fora do ar deixar tudo em modo contingencia offline
                        if(consultaStatus.cStat != 107)
                        {
                            // The contingency fields are set before signing, so they are part of
                            // the signed content and of the XML stored for later sending.
                            modoContingenciaOffline = true;
                            _nfe.infNFe.ide.tpEmis = TipoEmissao.ContingenciaOffLine;
                            _nfe.infNFe.ide.dhCont = _nfe.infNFe.ide.dhEmi;
                            // The justification starts with a fixed text, and the reason is
                            // appended to it below when one is known.
                            _nfe.infNFe.ide.xJust = "Falha no servico da NFC-e";

                            // The notice names the NFC-e number even when the document is an NF-e.
                            var msgAviso = $"A NFC-e nº {_nfe.infNFe.ide.nNF.ToString()} foi realizada em contingência offline.";

                            // Tratamento para configurar no campo XJust o porque da contingencia

                            if (!string.IsNullOrEmpty(consultaStatus.xMotivo))
                            {
                                // The authority's reason is added both to xJust and to the
                                // on-screen notice.
                                _nfe.infNFe.ide.xJust += " - Motivo: " + consultaStatus.xMotivo;
                                msgAviso += " Motivo: " + consultaStatus.xMotivo;
                            }
                            else if (consultaStatus.cStat == 0 && string.IsNullOrEmpty(consultaStatus.xMotivo))
                            {
                                // A status of 0 with no reason gets a fixed unavailability reason
                                // instead.
                                _nfe.infNFe.ide.xJust += " - Motivo: Indisponibilidade - API MelbeTro";
                                msgAviso += " Motivo: Indisponibilidade - API MelbeTro";
                            }

                            // Assumes FormPrincipal is open; msgAviso is placed inside a
                            // single-quoted JS string, so a reason that contains a quote would
                            // break the script.
                            var formPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];
                            // The doubled braces in the interpolated string produce the literal
                            // braces of the JavaScript object passed to $.growl.
                            var scriptAviso = $@"
                                               $.growl({{
                                                   message: '{msgAviso}'
                                               }}, {{
                                                   type: 'inverse',
                                                   allow_dismiss: false,
                                                   label: 'Cancel',
                                                   className: 'btn-xs btn-inverse',
                                                   placement: {{
                                                       from: 'top',
                                                       align: 'right'
                                                   }},
                                                   delay: 2500,
                                                   animate: {{
                                                       enter: 'animated bounceIn',
                                                       exit: 'animated bounceOut'
                                                   }},
                                                   offset: {{
                                                       x: 20,
                                                       y: 85
                                                   }}
                                               }});";

                            // The notice is shown in the main form's browser and does not block
                            // the sale.
                            formPrincipal.EvaluateJs(scriptAviso);
                        }

                    }
                    else
                    {
                        // Without internet no status check is made, and the sale goes straight to
                        // offline contingency.
                        modoContingenciaOffline = true;
                        _nfe.infNFe.ide.tpEmis = TipoEmissao.ContingenciaOffLine;
                        _nfe.infNFe.ide.dhCont = _nfe.infNFe.ide.dhEmi;
                        _nfe.infNFe.ide.xJust = "Falha de conexao com a internet neste caixa";

                    }

                    // The service configuration depends on the model set earlier (55 or the series
                    // model), so the model must be final before this point.
                    ConfiguracaoServico _configuracaoServicoNFe = ConfiguracaoServicoNFe((int)_nfe.infNFe.ide.mod, false);

                    // _servicosNFe is used later only for the protocol query after a rejection
                    // that is not a numbering clash.
                    ServicosNFe _servicosNFe = null;
                    string xmlNfe = "";

                    _servicosNFe = new ServicosNFe(_configuracaoServicoNFe);
                    
                    // Signing comes after every field of infNFe has been set, including the
                    // contingency fields.
                    ExtNFe.Assina(_nfe, _configuracaoServicoNFe);

                    // QR code data is added for NFC-e and also for the NF-e landscape layout. The
                    // signature is applied before this, so the supplement is not covered by the
                    // signature.
                    if (_nfe.infNFe.ide.mod == ModeloDocumentoNFe.NFCe || _nfe.infNFe.ide.tpImp == TipoImpressao.tiPaisagem)
                    {
                        // The QR code URL is built from the signed document and the service
                        // config, using QR code version 3.
                        var _infNFeSupl = new infNFeSupl();
                        _infNFeSupl._qrCode = ExtinfNFeSupl.ObterUrlQrCode(_infNFeSupl, _nfe, VersaoQrCode.QrCodeVersao3, null, null, _configuracaoServicoNFe);
                        // With service version 4.00, the public lookup URL is added as well.
                        if (_versaoServico == VersaoServico.ve400)
                        {
                            _infNFeSupl.urlChave = ExtinfNFeSupl.ObterUrl(_infNFeSupl, _configuracaoServicoNFe.tpAmb,
                                _configuracaoServicoNFe.cUF, TipoUrlConsultaPublica.UrlQrCode, VersaoServico.ve400, VersaoQrCode.QrCodeVersao2);
                        }
                        _nfe.infNFeSupl = _infNFeSupl;
                    }

                    // This single XML string is what gets sent, zipped for contingency, written to
                    // the success or error XML store, and put into the error log.
                    xmlNfe = ExtNFe.ObterXmlString(_nfe);

                    // Altera o status de emissão para contingência off-line quando a emissão for em API desligada


                    retEnviNFe _enviNFe;

                    // In offline mode nothing is sent; the empty retEnviNFe only stands for the
                    // response when saving. The zipped XML is stored with its flags set for later
                    // transmission, and the card transaction is confirmed only when the local save
                    // worked.
                    if (modoContingenciaOffline)
                    {
                        // The empty response is passed to the save as if it came from the
                        // authority.
                        _enviNFe = new retEnviNFe();

                        // The true flag marks the save as contingency; valorTroco is a field of
                        // the class, not a parameter.
                        var res = GravaNotaBancoLocal(_nfe, _enviNFe, listaFormaPagamento, vendedorId, true, valorTroco,
                            emitirDocFiscal, idCliente, nomeCliente);

                        if (res.GravouBancoLocal)
                        {
                            var repoXmlNfe = new RepositorioBase<XmlNfe>(new BancoDados());
                            // The unsigned-response XML is zipped; the saved record is keyed by
                            // the access key taken from infNFe.Id.
                            var zippedData = NFeHelper.Zip(xmlNfe);
                            var xml = new XmlNfe(DFeHelper.ExtrairChaveAcesso(_nfe.infNFe.Id), zippedData, true, true);
                            // The contingency XML is stored with both flags true. The authorized
                            // path stores the first flag as false.
                            repoXmlNfe.Incluir(xml);
                            

                            if (_usaTEF)
                            {
                                // The TEF transaction is confirmed only after both the sale and
                                // its XML have been saved.
                                tefAppService.ConfirmarTransacaoSiTefInterativo(Program.numeroCupom, Helpers.DataHelpers.RetornaDataInvertidaTef(DateTime.Now), Helpers.DataHelpers.RetornaHoraTef(DateTime.Now));
                            }

                            // The caller gets success with the local note id, even though the
                            // authority has not received the note yet.
                            return Newtonsoft.Json.JsonConvert.SerializeObject(new RetornoVendaDTO(true, "Venda realizada em contingência offline", res.IdNotaFiscal));
                        }

                        if (_usaTEF)
                        {
                            // A failed local save undoes the TEF transaction, so the customer is
                            // not charged for a sale that was not recorded.
                            tefAppService.NaoConfirmarTransacaoSiTefInterativo(Program.numeroCupom, Helpers.DataHelpers.RetornaDataInvertidaTef(DateTime.Now), Helpers.DataHelpers.RetornaHoraTef(DateTime.Now), "");
                        }

                        // In this failure case, contingency returns without writing to the error
                        // log.
                        return Newtonsoft.Json.JsonConvert.SerializeObject(new RetornoVendaDTO(false, "Esta venda não pode ser realizada! Erro ao gravar as informações no banco de dados."));
                    }

                    
                    // NFC-e and NF-e use different request methods. The model set at the start of
                    // the call decides which one runs.
                    _enviNFe = _nfe.infNFe.ide.mod == ModeloDocumentoNFe.NFCe 
                        ? EfetuarRequisicao(xmlNfe) 
                        : EfetuarRequisicaoNfe(xmlNfe);

                    // The raw response is serialized to JSON for the local text log before
                    // anything in it is checked.
                    var retornoEnvio = Newtonsoft.Json.JsonConvert.SerializeObject(_enviNFe);

                    // Every response is appended as one JSON line to retorno.txt in the
                    // application folder, and the file keeps growing across sales.
                    System.IO.FileStream file = new System.IO.FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() +
                                                                          "retorno.txt", FileMode.Append);
                    System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(file);
                    streamWriter.WriteLine(retornoEnvio);
                    streamWriter.Flush();
                    // Closing the writer also closes the stream beneath it, so the later
                    // file.Close has no further effect.
                    streamWriter.Close();
                    file.Close();

                    // Only the null case is tested here; an empty protocol list continues with the
                    // status and reason of the batch instead.
                    if (_enviNFe.protNFe == null)
                    {
                        // When the response carries no protocol list, the whole sale is rebuilt by
                        // calling this method again in offline contingency and the caller gets the
                        // nested call's result. Any state already set on
                        // the fields (series, number, totals, payment card data) is carried into
                        // the nested call.
                        return FinalizaVenda(true, dadosFormaPagamento, cpfCnpj, nomeCliente, vendedorId, idEstrangeiro, idCliente, observacao, true, emailEnvioNota, ignorarDadosClienteDfe, dadosCliente, emitirNfeTipo2);
                    }

                    // Example: a protocol with cStat 539 takes priority over the batch cStat;
                    // without protocols the batch status and reason are used.
                    var statusRetorno = _enviNFe.protNFe?.Count > 0
                        ? _enviNFe.protNFe[0].infProt.cStat
                        : _enviNFe.cStat;

                    var motivoRetorno = _enviNFe.protNFe?.Count > 0
                        ? _enviNFe.protNFe[0].infProt.xMotivo
                        : _enviNFe.xMotivo;

                    // This text is also what the catch block returns if a later step throws.
                    mensagemRetorno = $"{statusRetorno.ToString()} - {motivoRetorno}";

                    // Stays null when the protocol list is empty; the rejection branch then builds
                    // it from the protocol query.
                    nfeProc _nfProc = null;

                    // Dereferences protNFe without a null check; this is reached only because the
                    // null case already returned above.
                    if (_enviNFe.protNFe.Count > 0)
                    {
                        // The authorized package joins the signed document with the first protocol
                        // and the response version.
                        _nfProc = new nfeProc
                        {
                            NFe = _nfe,
                            protNFe = _enviNFe.protNFe[0],
                            versao = _enviNFe.versao
                        };
                    }

                    // Status para SALVAR NFC-e
                    var autorizado = statusRetorno == 100
                                     || statusRetorno == 150
                                     || statusRetorno == 120;

                    // Status 120 is saved like an authorized note, but the user is first shown the
                    // alert with the protocol's messages.
                    if (statusRetorno == 120)
                    {
                        ExibirAlertaAutorizacao(_nfe.infNFe.ide.nNF, motivoRetorno, _enviNFe.protNFe.Count > 0 ? _enviNFe.protNFe[0].infProt.mensagens : null);
                    }

                    if (!autorizado)
                    {
                        // Only these two statuses trigger the renumbering retry. Every other
                        // rejection falls through to the protocol query.
                        if (statusRetorno == 539 || statusRetorno == 204)
                        {
                            // Uses the series chosen at the start of this call; on the DAV-LS path
                            // and when the certificate has expired, serie may not have been set
                            // here.
                            var serieId = serie.ser_id;
                            // serieConfiguracao is loaded but not used afterwards.
                            var serieFiscalRepositorio = new RepositorioBase<SerieFiscal>(new BancoDados());
                            var serieConfiguracao = serieFiscalRepositorio.Buscar(s => s.ser_id == serieId);
                            // The rejected number becomes the series' last issued number. Example:
                            // nNF 57 rejected → ser_ultimonumemitido = 57 → the nested call issues
                            // 58.
                            var comandoSqlAtualizacaoUltimaEmissaoSerie = $"update SerieFiscal set ser_ultimonumemitido = {_nfe.infNFe.ide.nNF} where ser_id = {serieId}";
                            serieFiscalRepositorio.ComandoSql(comandoSqlAtualizacaoUltimaEmissaoSerie);
                            // The field is refreshed from the database, although the nested call
                            // reloads the series from its own repository.
                            serie = serieFiscalRepositorio.BuscarPorId(serieId);
                            // The bump only feeds the message; the nested call recomputes nNF from
                            // the series row.
                            _nfe.infNFe.ide.nNF += 1;
                            AutoClosingMessageBox.Show("Erro ao emitir a nota fiscal, duplicidade de numeração. Tentando novamente com numeração atualizada... Nº." + _nfe.infNFe.ide.nNF,
                                "Atenção", 3000);

                            // Duplicate-number rejection (539 or 204): the series' last issued
                            // number is set to the rejected number, so the recursive call picks
                            // nNF + 1 from the refreshed series. There is no limit on how many
                            // times this can repeat.
                            return FinalizaVenda(true, dadosFormaPagamento, cpfCnpj, nomeCliente, vendedorId, idEstrangeiro, idCliente, observacao, nfeContingenciaAPI, emailEnvioNota, ignorarDadosClienteDfe, dadosCliente, emitirNfeTipo2);
                        }

                        // Not authorized and not a numbering clash: asks the authority for the
                        // protocol of this access key so the error log below can hold the full
                        // nfeProc.
                        RetornoNfeConsultaProtocolo retornoNfeConsultaProtocolo = _servicosNFe.NfeConsultaProtocolo(DFeHelper.ExtrairChaveAcesso(_nfe.infNFe.Id));
                        // For these rejections the package shown in the error log comes from the
                        // protocol query, replacing any package built from the response.
                        _nfProc = new nfeProc
                        {
                            NFe = _nfe,
                            protNFe = retornoNfeConsultaProtocolo.Retorno.protNFe,
                            versao = retornoNfeConsultaProtocolo.Retorno.versao
                        };
                    }
                    else
                    {
                        // Order on success: the authorized XML is stored first, then the card
                        // transaction is confirmed, then the sale is saved. A failed local save
                        // therefore still leaves the payment confirmed, and the result stays
                        // success with a warning.
                        GravarXmlAutorizado(_enviNFe, xmlNfe);
                        // Confirmed before the local save, as the existing note above explains.
                        if (_usaTEF)
                        {
                            tefAppService.ConfirmarTransacaoSiTefInterativo(Program.numeroCupom, Helpers.DataHelpers.RetornaDataInvertidaTef(DateTime.Now), Helpers.DataHelpers.RetornaHoraTef(DateTime.Now));
                        }
                        // The false flag marks a normal, non-contingency save.
                        RetornoGravarNotaFiscalDTO resProcSalvo =
                            GravaNotaBancoLocal(_nfe, _enviNFe, listaFormaPagamento, vendedorId, false, valorTroco,
                                emitirDocFiscal, idCliente, nomeCliente);

                        if (resProcSalvo.GravouBancoLocal)
                        {
                            // The nfeProc package, not the bare request XML, is what gets zipped
                            // and stored for an authorized note.
                            var nfeProcXML = MelbeTro.Domain.Services.FuncoesXml.ClasseParaXmlString<MelbeTro.Domain.Entities.NFe.nfeProc>(_nfProc);
                            var zippedData = NFeHelper.Zip(nfeProcXML);

                            var repoXmlNfe = new RepositorioBase<XmlNfe>(new BancoDados());
                            // The authorized XML is keyed by the protocol's access key and stored
                            // with the first flag false.
                            var xml = new XmlNfe(_enviNFe.protNFe[0].infProt.chNFe, zippedData, false, true);
                            repoXmlNfe.Incluir(xml);
                            

                            // The e-mail goes out only after a successful local save and only when
                            // an address was given; the access key identifies the note.
                            if (!String.IsNullOrEmpty(emailEnvioNota))
                            {
                                enviarEmailNFCe(_enviNFe.protNFe[0].infProt.chNFe, emailEnvioNota);
                            }

                            // The message returned is the authority's reason for the first
                            // protocol, along with the local note id.
                            return Newtonsoft.Json.JsonConvert.SerializeObject(
                                new RetornoVendaDTO(true, _enviNFe.protNFe[0].infProt.xMotivo, resProcSalvo.IdNotaFiscal));
                        }

                        // No note id is returned here, because the local save did not produce one.
                        return Newtonsoft.Json.JsonConvert.SerializeObject(
                            new RetornoVendaDTO(true,
                                "Venda realizada! Porém não foi possível gravar as informações no banco de dados do PDV."));
                    }

                    // Every rejection path ends here: the card transaction is undone, the inputs
                    // are logged, and the caller gets false with "status - reason".
                    GravarXmlErro(_enviNFe, xmlNfe);

                    // The TEF transaction is undone after the error XML is stored and before the
                    // logs are written.
                    if (_usaTEF)
                    {
                        tefAppService.NaoConfirmarTransacaoSiTefInterativo(Program.numeroCupom, Helpers.DataHelpers.RetornaDataInvertidaTef(DateTime.Now), Helpers.DataHelpers.RetornaHoraTef(DateTime.Now), "");
                    }


                    // The logged input holds the full XML, the response, the payment list, the
                    // ids, the change amount and both flags, enough to look into the sale later.
                    var _enviNFeJson = Newtonsoft.Json.JsonConvert.SerializeObject(_enviNFe);
                    var listaFormasPagamentoString = Newtonsoft.Json.JsonConvert.SerializeObject(listaFormaPagamento);
                    var inputErro = "Informações da Nota :" + xmlNfe + " RetornoNfCe :" + _enviNFeJson + " FormasPagamento :" +
                                    listaFormasPagamentoString + " vendedorId :" + vendedorId + " idCliente :" +
                                    idCliente + " valorTroco :" + valorTroco + " emitirDocFiscal :" +
                                    emitirDocFiscal + " nfeContingenciaAPI :" + nfeContingenciaAPI;
                    // The log message names the method along with the final status and reason.
                    var mensagemErro = "Metodo : DocumentoFiscalNfce => FinalizaVenda, Status : " + statusRetorno + " Motivo :" + motivoRetorno;
                    var erroDadosAppService = new ErroGravacaoDadosAppService();
                    erroDadosAppService.IncluirDadosErro(inputErro, mensagemErro, DateTime.Now, true);


                    // The error-ticket entry is sent the serialized package, built from the
                    // response protocol or from the protocol query.
                    var xmlRetorno = FuncoesXml.ClasseParaXmlString(_nfProc);
                    
                    RegistrarLogErro.RegistrarChamadoErroEnvioCupom(statusRetorno, motivoRetorno, xmlRetorno);

                    //Captura Erro XML USO INDEVIDO
                    if (statusRetorno == 297)
                    {
                        // For status 297 a second entry also carries the request XML itself, with
                        // "-xmlNfe" appended to the reason.
                        RegistrarLogErro.RegistrarChamadoErroEnvioCupom(statusRetorno, motivoRetorno+"-xmlNfe", xmlNfe);
                    }

                    // The caller gets false with the same "status - reason" text built above.
                    return Newtonsoft.Json.JsonConvert.SerializeObject(
                        new RetornoVendaDTO(false, mensagemRetorno));
                    
                }

                // SE NÃO HOUVER EMISSÃO DE DOCUMENTO FISCAL, APENAS GERAR DAV-LS
                var repo = new RepositorioBase<Pdv>(new BancoDados());
                // Takes the first Pdv row as this terminal; the DAV-LS counter is read,
                // incremented and saved before the document is written, so a failed save still
                // consumes that number.
                var pdvAtual = repo.ListarTodos().First();
                // A terminal with no previous DAV-LS starts from 0, so its first DAV-LS gets
                // number 1.
                var nroultimadav = pdvAtual.pdv_nroultimadav ?? 0;
                nroultimadav += 1;
                pdvAtual.pdv_nroultimadav = nroultimadav;
                // The new counter is saved at once, before the key is built or the sale is saved.
                repo.Editar(pdvAtual);

                // serie may have been set by an earlier fiscal attempt; on the expired-certificate
                // path it is not set in this call.
                var serieDavLs = serie.ser_id;
                // The DAV-LS key is built from the current series id and the new counter.
                var chaveDavLs = TextoHelper.GerarChaveDAV(serieDavLs, nroultimadav);
                // The "NFe" prefix matches the Id format of fiscal documents, so
                // DFeHelper.ExtrairChaveAcesso can read the key back out below.
                _nfe.infNFe.Id = "NFe" + chaveDavLs;
                _nfe.infNFe.ide.nNF = nroultimadav;
                // The model is switched to DAV_LS after the item and total work, so the fiscal
                // model chosen earlier does not reach the save.
                _nfe.infNFe.ide.mod = ModeloDocumentoNFe.DAV_LS;

                // A fake authorization with status 100 lets the DAV-LS go through the same local
                // save as an authorized note.
                var enviNFe = new retEnviNFe
                {
                    cStat = 100,
                    dhRecbto = DateTime.Now,
                    xMotivo = "Operação Realizada",
                    protNFe = new List<Domain.Entities.NFe.Protocolo.protNFe>()
                };

                // The single protocol carries the DAV-LS key and the same status and text as the
                // response, which is the form the local save expects.
                var _protNFe = new Domain.Entities.NFe.Protocolo.protNFe();
                _protNFe.infProt.chNFe = DFeHelper.ExtrairChaveAcesso(_nfe.infNFe.Id);
                _protNFe.infProt.cStat = 100;
                _protNFe.infProt.dhRecbto = DateTime.Now;
                _protNFe.infProt.xMotivo = enviNFe.xMotivo;
                enviNFe.protNFe.Add(_protNFe);

                // The DAV-LS is saved with the same method and flags as an authorized note, and
                // emitirDocFiscal is passed as false.
                var resDavLsSalvo = GravaNotaBancoLocal(_nfe, enviNFe, listaFormaPagamento, vendedorId, false, valorTroco, emitirDocFiscal, idCliente, nomeCliente);

                // Success requires both a completed save and a returned note id before the TEF
                // transaction is confirmed.
                if (resDavLsSalvo.GravouBancoLocal && resDavLsSalvo.IdNotaFiscal != null)
                {
                    if (_usaTEF)
                    {
                        tefAppService.ConfirmarTransacaoSiTefInterativo(Program.numeroCupom, Helpers.DataHelpers.RetornaDataInvertidaTef(DateTime.Now), Helpers.DataHelpers.RetornaHoraTef(DateTime.Now));
                    }
                    // The caller gets "Operação Realizada" and the local id.
                    return Newtonsoft.Json.JsonConvert.SerializeObject(new RetornoVendaDTO(true, enviNFe.xMotivo, resDavLsSalvo.IdNotaFiscal));
                }
                else
                {
                    if (_usaTEF)
                    {
                        // Either a failed save or a missing id undoes the TEF transaction.
                        tefAppService.NaoConfirmarTransacaoSiTefInterativo(Program.numeroCupom, Helpers.DataHelpers.RetornaDataInvertidaTef(DateTime.Now), Helpers.DataHelpers.RetornaHoraTef(DateTime.Now), "");
                    }
                    // Reports failure when the save failed.
                    return Newtonsoft.Json.JsonConvert.SerializeObject(new RetornoVendaDTO(false, "Não foi possível emitir documento!", resDavLsSalvo.IdNotaFiscal));
                }
            }
            catch (Exception ex)
            {
                // Any exception undoes the card transaction and returns the last authority status
                // when there is one, otherwise the exception message.
                if (_usaTEF)
                {
                    // Every exception, including those from nested calls that were not caught
                    // there, undoes the TEF transaction at this level.
                    tefAppService.NaoConfirmarTransacaoSiTefInterativo(Program.numeroCupom, Helpers.DataHelpers.RetornaDataInvertidaTef(DateTime.Now), Helpers.DataHelpers.RetornaHoraTef(DateTime.Now), "");
                }
                // The original payment JSON string is logged as received, before any parsing.
                var formaPagamentoJson = Newtonsoft.Json.JsonConvert.SerializeObject(dadosFormaPagamento);
                var inputErro = "dadosPagamento :"+formaPagamentoJson+" cpfCnpj :" + cpfCnpj + "nomeCliente :" + nomeCliente +
                                "vendedorId :" + vendedorId + "idEstrangeiro :" + idEstrangeiro +
                                "idCliente :" + idCliente + "observacao :" + observacao + "nfeContingenciaAPI :" +
                                nfeContingenciaAPI;
                // The log keeps the message, stack trace and inner exception, so a failed lookup
                // can be traced to its line.
                var mensagemErro = "Metodo : DocumentoFiscalNfce => FinalizaVenda,  Message :" + ex.Message + " StackTrace :" + ex.StackTrace + " InnerException: " + ex.InnerException;
                var erroDadosAppService = new ErroGravacaoDadosAppService();
                // The error record is written before returning, so every failed sale leaves an
                // entry.
                erroDadosAppService.IncluirDadosErro(inputErro, mensagemErro, DateTime.Now, true);
                // The authority's text wins over the exception message only when a response had
                // already been read before the failure.
                return Newtonsoft.Json.JsonConvert.SerializeObject(
                        new RetornoVendaDTO(false, String.IsNullOrEmpty(mensagemRetorno) ? ex.Message : mensagemRetorno));
            }
        }
    }
}
