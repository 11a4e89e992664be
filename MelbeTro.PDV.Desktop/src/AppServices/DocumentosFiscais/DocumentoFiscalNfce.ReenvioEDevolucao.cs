/*
 * Rebuilds and sends NF-e and NFC-e documents for the PDV. One method resends a stored document by
 * its access key, and another issues a return NF-e for a stored invoice row, with three helpers
 * that build its identification, issuer and recipient groups. Both send paths read the
 * authorizer's protocol and treat statuses 100, 150 and 120 as authorized. On those they store the
 * zipped nfeProc and mark the local invoice row as authorized. The helpers share members:
 * GetIdentificacao loads serie, estadoIbge and configNfe, and GetDestinatario reads configNfe, so
 * FinalizaDevolucao must call GetIdentificacao first.
 */
using MelbeTro.Domain.Services.NFe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Domain.Enuns;
using System.IO;
using System.Xml.Serialization;
using System.Net.Mime;

using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Helpers;
using MelbeTro.Agents.NFe;
using MelbeTro.Agents.NFe.Retorno;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Services;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.DTO;
using System.Data.SqlTypes;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        /// <summary>
        /// Returns plain text: "OK|NFC-e AUTORIZADO!" when authorized, otherwise the authorizer's
        /// reason or a fixed retry message. It first checks the record that GetNotaFiscal returns
        /// for the row's ntf_id, and only resends the stored XML when that record is not already
        /// authorized.
        /// </summary>
        public override string ReenviarNfce(string chave)
        {
            RepositorioBase<NotaFiscal> repository = new RepositorioBase<NotaFiscal>(new BancoDados()); 
            NotaFiscal nf = repository.Buscar(x => x.ntf_chavenfe == chave); 
            if(nf != null) { 
                if (nf.ntf_id.HasValue)
                {
                    var ntfBack = GetNotaFiscal(nf.ntf_id.Value);
                    // Status 1 on that record counts as authorized. Its status and protocol are
                    // copied onto the local row, saved, and nothing is sent.
                    if(ntfBack?.ntf_status == 1)
                    {
                        nf.ntf_status = ntfBack.ntf_status;
                        nf.ntf_protocolonfe = ntfBack.ntf_protocolonfe;
                        repository.Editar(nf);
                        return "OK|NFC-e AUTORIZADO!";
                    }                    
                }
            }

            RepositorioBase<XmlNfe> xmlRepository = new RepositorioBase<XmlNfe>(new BancoDados());
            // The stored XML is found by the same access key as the invoice row.
            XmlNfe xmlbd = xmlRepository.Buscar(x => x.xml_chave == chave);
            
            string xmlStr = "";
            // Stored files are either zipped or plain bytes; plain bytes are read as UTF-8, as
            // every other reader of the stored XML does, so accented characters stay intact.
            if (xmlbd.xml_compactado.HasValue && xmlbd.xml_compactado.Value)
            {
                xmlStr = NFeHelper.Unzip(xmlbd.xml_arquivo);
            }
            else
            {
                xmlStr = System.Text.Encoding.UTF8.GetString(xmlbd.xml_arquivo);
            }

            NFe nfe = FuncoesXml.XmlStringParaClasse<NFe>(xmlStr);

            // Only documents with normal emission type get a new emission time and a new
            // signature. Since dhEmi sits inside the signed part, changing it requires signing
            // again afterwards. Contingency documents are resent with their stored time and
            // signature.
            if (nfe.infNFe.ide.tpEmis == TipoEmissao.Normal)
            {
                nfe.infNFe.ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                ConfiguracaoServico cs = ConfiguracaoServicoNFe((int)nfe.infNFe.ide.mod, false);
                new ServicosNFe(cs);
                nfe.Assina(cs);
            }

            string xml = nfe.ObterXmlString();
            // The model read from the stored XML picks the request: NFC-e goes through
            // EfetuarRequisicao, and any other model through EfetuarRequisicaoNfe.
            retEnviNFe retorno = (nfe.infNFe.ide.mod == ModeloDocumentoNFe.NFCe ? EfetuarRequisicao(xml) : EfetuarRequisicaoNfe(xml));

            // Status 225 on the batch response returns its reason as is, before any protocol is
            // read.
            if (retorno.cStat == 225)
            {
                return retorno.xMotivo;
            }

            if (retorno.protNFe != null && retorno.protNFe.Count > 0)
            {
                nfeProc proc = null; 

                // For statuses 100, 150 and 120, the signed document is wrapped together with the
                // returned protocol.
                if (retorno.protNFe[0].infProt.cStat == 100 || retorno.protNFe[0].infProt.cStat == 150 || retorno.protNFe[0].infProt.cStat == 120)
                {
                    proc = new nfeProc
                    {
                        NFe = nfe,
                        protNFe = retorno.protNFe[0],
                        versao = retorno.versao
                    };

                } else if (retorno.protNFe[0].infProt.cStat == 204)
                {
                    // For status 204, the protocol is looked up by access key and replaces the
                    // first response entry. The check below therefore reads the looked-up status,
                    // not the 204.
                    var retornoConsulta = new ServicosNFe(ConfiguracaoServicoNFe((int)nfe.infNFe.ide.mod, false)).NfeConsultaProtocolo(DFeHelper.ExtrairChaveAcesso(nfe.infNFe.Id));
                    proc = new nfeProc
                    {
                        NFe = nfe,
                        protNFe = retornoConsulta.Retorno.protNFe,
                        versao = retornoConsulta.Retorno.versao
                    };
                    retorno.protNFe[0] = retornoConsulta.Retorno.protNFe;
                }

                // This check runs on the possibly replaced protocol. For example, a 204 whose
                // looked-up protocol has status 100 passes here, while a looked-up rejection falls
                // through to return its own reason.
                if(retorno.protNFe[0].infProt.cStat == 100 || retorno.protNFe[0].infProt.cStat == 150 || retorno.protNFe[0].infProt.cStat == 120 || retorno.protNFe[0].infProt.cStat == 204)
                {
                    // The full nfeProc, document plus protocol, replaces the stored file zipped,
                    // so later readers take the unzip branch above.
                    var xmlCompactado = NFeHelper.Zip(FuncoesXml.ClasseParaXmlString<nfeProc>(proc));

                    //Atualizar o XML e colocar como compactado e não offline
                    xmlbd.xml_compactado = true;
                    xmlbd.xml_contingenciaoffline = false;
                    xmlbd.xml_arquivo = xmlCompactado;

                    xmlRepository.Editar(xmlbd);

                    // atualiza a nota fiscal
                    nf.ntf_protocolonfe = retorno.protNFe[0].infProt.nProt;
                    nf.ntf_status = (int)StatusNotaFiscalPdv.Autorizada;
                    repository.Editar(nf);

                    // Se a nota foi emitida em contingencia offline (não conectado a internet), então temos que atualizar o protocolo dela
                    this.EditarNotaEmitidaEmContingencia(nf, retorno);

                    return "OK|NFC-e AUTORIZADO!";
                }

                // Any other protocol status returns the authorizer's reason, leaving the stored
                // XML and the invoice row unchanged.
                return retorno.protNFe[0].infProt.xMotivo;
            }

            // Reached when the response carries no protocol at all.
            return "Não foi possível Autorizar essa NFC-e! Tente mais tarde.";
        }
        
        /// <summary>
        /// Builds, signs and sends a return NF-e for the invoice row with Id idNotaFiscal,
        /// referencing the sale with key chaveReferenciada. It returns a RetornoVendaDTO serialized
        /// as JSON: success offline, success with the reason when authorized, failure with the
        /// reason otherwise.
        /// </summary>
        public override string FinalizaDevolucao(int idNotaFiscal, string chaveReferenciada)
        {
            var notaFiscalRepo = new RepositorioBase<NotaFiscal>(new BancoDados());
            NotaFiscal notaFiscal = notaFiscalRepo.Buscar(nf => nf.Id == idNotaFiscal);

            var notaFiscalItemRepo = new RepositorioBase<NotaFiscalItem>(new BancoDados());
            NotaFiscalItem item = notaFiscalItemRepo.Buscar(ni => ni.NotaFiscalId == idNotaFiscal);
            var idItemNotaFiscal = item.Id;
            int idItem = idItemNotaFiscal.Value;
            pdvLista = this._pdvRepositoy.ListarTodos();
            Data.Local.Entidades.Pdv pdv = pdvLista.First();

            // A return always uses the model 55 configuration, unlike the resend path, which takes
            // the model from the stored XML.
            ConfiguracaoServico cs = ConfiguracaoServicoNFe(55, false);

            var infNfe = new infNFe();
            infNfe.versao = _versaoServico.VersaoServicoParaString();
            // GetIdentificacao also loads configNfe, serie and estadoIbge, so it must run before
            // GetDestinatario.
            infNfe.ide = GetIdentificacao(notaFiscal);
            var NFrefList = new List<NFref>();
            var nfRef = new NFref();
            // The sale being returned is referenced only by its access key.
            nfRef.refNFe = chaveReferenciada;
            NFrefList.Add(nfRef);
            infNfe.ide.NFref = NFrefList;

            infNfe.emit = GetEmitente(notaFiscal);
            infNfe.dest = GetDestinatario(notaFiscal);
            // The totals start anew, as a sale's do: GetItens adds the return's items into them.
            _icmsTot = new ICMSTot();
            infNfe.det = GetItens(idNotaFiscal);
            
            string chaveNfe = DFeHelper.ExtrairChaveAcesso(infNfe.Id);

            // Totals are built after the items, so _icmsTot already holds their sums. The IS and
            // IBS/CBS totals are computed from the same item list.
            infNfe.total = new total()
            {
                ICMSTot = _icmsTot,
                ISTot = this.GetTotalizadoresIS(infNfe.det),
                IBSCBSTot = this.GetTotalizadoresIbsCbs(infNfe.det)
            };

            transp transp = new transp();
            transp.modFrete = ModalidadeFrete.SemOcorrenciaTransporte;
            infNfe.transp = transp;

            _nfe.infNFe = infNfe;

            string motivo = "";
            // The stored complementary text is appended with no separator. For example, key K and
            // stored text "X" give "Devolucao de Venda Ref. NFC-e nr. KX".
            motivo = "Devolucao de Venda Ref. NFC-e nr. " + chaveReferenciada;
            var infAdic = new MelbeTro.Domain.Entities.NFe.Informacoes.Observacoes.infAdic()
            {
                infCpl = motivo + notaFiscal.ntf_infcomplementar
            };
            infNfe.infAdic = infAdic;

            _nfe.infNFe = infNfe;

            var offline = false;
            // Without a connection, the document switches to offline contingency, with the
            // contingency time equal to the emission time and a fixed justification. This happens
            // before signing, so these fields are inside the signature.
            if (!Util.Internet.Conectado())
            {
                offline = true; 
                _nfe.infNFe.ide.tpEmis = MelbeTro.Domain.Enuns.TipoEmissao.ContingenciaOffLine;
                _nfe.infNFe.ide.dhCont = _nfe.infNFe.ide.dhEmi;
                _nfe.infNFe.ide.xJust = "Falha de conexao com a internet neste caixa";
            }

            ServicosNFe servicosNfe = new ServicosNFe(cs);
            _nfe.Assina(cs);
            string xml = _nfe.ObterXmlString();
            
            // Offline, the signed XML is stored zipped with no protocol, and success is returned
            // at once. Nothing is sent, and the invoice row's status is not changed.
            if(offline)
            {
                RepositorioBase<XmlNfe> xmlRepositry = new RepositorioBase<XmlNfe>(new BancoDados()); 
                var xmlCompactado = NFeHelper.Zip(xml);
                XmlNfe xmlNfe = new XmlNfe(DFeHelper.ExtrairChaveAcesso(_nfe.infNFe.Id), xmlCompactado, true, true);                
                xmlRepositry.Incluir(xmlNfe);
                var retorno = new RetornoVendaDTO(true, "Devolução realizada em contingência offline");
                return JsonConvert.SerializeObject(retorno);              
            }
            else
            {                
                // Online, the request always goes out as an NF-e.
                retEnviNFe retorno = EfetuarRequisicaoNfe(xml);
                nfeProc proc = null;

                // When the response holds no protocol, the protocol is looked up by access key.
                // The looked-up protocol is added to the response list, so the status check below
                // reads it.
                if (retorno.protNFe.Count > 0)
                {
                    proc = new nfeProc()
                    {
                        NFe = _nfe,
                        protNFe = retorno.protNFe[0],
                        versao = retorno.versao
                    };
                } 
                else
                {
                    RetornoNfeConsultaProtocolo retornoConsulta = servicosNfe.NfeConsultaProtocolo(DFeHelper.ExtrairChaveAcesso(_nfe.infNFe.Id));
                    proc = new nfeProc()
                    {
                        NFe = _nfe,
                        protNFe = retornoConsulta.Retorno.protNFe,
                        versao = retornoConsulta.Retorno.versao
                    };
                    retorno.protNFe.Add(retornoConsulta.Retorno.protNFe);
                }

                // The zip is built before the status check, but it is only stored when the
                // document is authorized.
                var xmlCompactado = NFeHelper.Zip(FuncoesXml.ClasseParaXmlString<nfeProc>(proc));

                // Only 100, 150 and 120 count as authorized here. Unlike ReenviarNfce, a 204 is
                // not looked up and is reported as a failure.
                if (retorno.protNFe[0].infProt.cStat == 100 || retorno.protNFe[0].infProt.cStat == 150 || retorno.protNFe[0].infProt.cStat == 120)
                {

                    notaFiscal.ntf_status = (int)StatusNotaFiscalPdv.Autorizada;
                    notaFiscal.ntf_protocolonfe = retorno.protNFe[0].infProt.nProt;
                    notaFiscalRepo.Editar(notaFiscal);

                    RepositorioBase<XmlNfe> xmlRepositry = new RepositorioBase<XmlNfe>(new BancoDados());

                    // The key is taken from the protocol. The flags differ from the offline record
                    // only in the first argument, which is false here.
                    XmlNfe xmlNfe = new XmlNfe(retorno.protNFe[0].infProt.chNFe, xmlCompactado, false, true);
                    xmlRepositry.Incluir(xmlNfe);


                    var retornoOK = new RetornoVendaDTO(true, retorno.protNFe[0].infProt.xMotivo);
                    return JsonConvert.SerializeObject(retornoOK);
                    
                }

                // On any other status, no XML is stored and the invoice row stays as it was. Only
                // the reason goes back to the caller.
                var retornoNOk = new RetornoVendaDTO(false, retorno.protNFe[0].infProt.xMotivo);
                return JsonConvert.SerializeObject(retornoNOk);
            }
        }
        
        /// <summary>
        /// Builds the identification group of a return NF-e from the invoice row. It also assigns
        /// the serie, estadoIbge and configNfe members and the shared _infNFe's version and ide, as
        /// side effects that later steps rely on.
        /// </summary>
        protected MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao.ide GetIdentificacao(Data.Local.Entidades.NotaFiscal notaFiscal)
        {
            ConfiguracaoServico cs = ConfiguracaoServicoNFe(55, false);
            
            serie = this._repositorioSerie.Buscar(ser => ser.ser_id == notaFiscal.ser_id);
            estadoIbge = EnumHelper.ToEnum<EstadoIBGE>(local.loc_uf);
            var ide = new MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao.ide();                      
            _infNFe.versao = _versaoServico.VersaoServicoParaString();
            ide.cUF = estadoIbge;
            byte[] bytesAleatorios = new byte[4];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytesAleatorios);
            }
            // cNF is a random eight-digit code: four random bytes form a UInt32, which is reduced
            // mod 100000000 and zero-padded. For example, 4294967295 gives 94967295 and 1234 gives
            // 00001234.
            ide.cNF = (BitConverter.ToUInt32(bytesAleatorios, 0) % 100000000).ToString("D8");
            // The return's own number, which IncluirDevolucao stored on its row and sent to the ERP.
            ide.nNF = notaFiscal.ntf_numero;
            ide.natOp = "DEVOLUCAO";
            ide.mod = ModeloDocumentoNFe.NFe;
            ide.serie = serie.ser_numero;
            ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            // The note is marked as an entry with the goods-return purpose and normal emission.
            // FinalizaDevolucao may later switch the emission type to offline contingency.
            ide.tpNF = TipoNFe.tnEntrada;
            ide.idDest = DestinoOperacao.doInterna;
            ide.cMunFG = local.loc_cidibge;
            ide.tpImp = TipoImpressao.tiRetrato;
            ide.tpEmis = TipoEmissao.Normal;
            ide.cDV = 0;
            ide.finNFe = FinalidadeNfe.DevolucaoMercadoria;
            ide.indFinal = ConsumidorFinal.cfConsumidorFinal;
            ide.indPres = PresencaComprador.Presencial;
            ide.procEmi = ProcessoEmissao.AplicativoContribuinte;
            ide.verProc = "MelbeTro";
            MelbeTro.Domain.Entities.NFe.Informacoes.Emitente.emit emitente = new MelbeTro.Domain.Entities.NFe.Informacoes.Emitente.emit();
            emitente.CNPJ = local.loc_cnpj;

            // indPag is set only when the service version is anything other than ve400.
            if(_versaoServico != VersaoServico.ve400)
            {
                ide.indPag = IndicadorPagamento.ipVista;
            }

            // With environment code 2, the note is marked as homologation; any other code means
            // production.
            configNfe = this._localConfigRepository.Buscar(c => c.loc_id == local.loc_id);
            if (configNfe.lcn_ambienteemissao == 2)
            {
                emitente.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                emitente.xFant = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                ide.tpAmb = TipoAmbiente.taHomologacao;
            }
            else
            {
                emitente.xNome = empresa.emp_razaosocial;
                emitente.xFant = empresa.emp_nomefantasia;
                ide.tpAmb = TipoAmbiente.taProducao;
            }
            _infNFe.ide = ide;
            return ide;
        }

        /// <summary>
        /// Fills the issuer group from the store and company members, with accents removed from
        /// names and address text.
        /// </summary>
        protected MelbeTro.Domain.Entities.NFe.Informacoes.Emitente.emit GetEmitente(Data.Local.Entidades.NotaFiscal notaFiscal)
        {
            var emitente = new MelbeTro.Domain.Entities.NFe.Informacoes.Emitente.emit(); 
            var emitente_endereco = new MelbeTro.Domain.Entities.NFe.Informacoes.Emitente.enderEmit();

            emitente.CNPJ = local.loc_cnpj;
            emitente.xNome = TextoHelper.RemoverAcentos(empresa.emp_razaosocial);
            emitente.xFant = TextoHelper.RemoverAcentos(empresa.emp_nomefantasia);

            emitente_endereco.xLgr = TextoHelper.RemoverAcentos(local.loc_logradouro);
            emitente_endereco.nro = local.loc_numeroestabelecimento;
            emitente_endereco.xCpl = TextoHelper.RemoverAcentos(local.loc_complemento);
            emitente_endereco.xBairro = TextoHelper.RemoverAcentos(local.loc_bairro);
            emitente_endereco.cMun = local.loc_cidibge;
            emitente_endereco.xMun = TextoHelper.RemoverAcentos(local.loc_cidade);
            emitente_endereco.UF = local.loc_uf;
            emitente_endereco.CEP = local.loc_cep;
            emitente_endereco.cPais = 1058;
            emitente_endereco.xPais = "BRASIL";
            // Only the digits of the phone are parsed as Int64; a phone without digits is not set.
            emitente_endereco.fone = long.TryParse(TextoHelper.RetornaNumeros(local.loc_telefone), out var fone) ? fone : (long?)null;

            emitente.enderEmit = emitente_endereco;

            emitente.IE = local.loc_inscricaoestadual;
            // The company's stored regime number is cast directly to CRT, so it must match one of
            // that enum's values.
            emitente.CRT = (CRT)(empresa.emp_regimetributario);
            return emitente;
        }

        /// <summary>
        /// Builds the recipient group from the destination fields stored on the invoice row,
        /// depending on configNfe having been loaded by GetIdentificacao.
        /// </summary>
        protected MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.dest GetDestinatario(Data.Local.Entidades.NotaFiscal notaFiscal)
        {
            var destinatario = new MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.dest(this._versaoServico); 
            if (configNfe.lcn_ambienteemissao == 2)
            {
                destinatario.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            }
            else
            {
                destinatario.xNome = TextoHelper.RemoveEspacoInicioFinal(notaFiscal.ntf_nomedest);
                // Names longer than 60 characters are cut to 60 and trimmed again. For example, a
                // 65-character name whose 60th character is a space ends up 59 characters long.
                if (destinatario.xNome.Length > 60)
                {
                    destinatario.xNome = TextoHelper.RemoveEspacoInicioFinal(destinatario.xNome.Substring(0, 60));
                }
            }

            // A 14-digit document number goes into the CNPJ field, any other into the CPF field,
            // and the recipient is always marked as a non-taxpayer.
            if (notaFiscal.ntf_cnpjcpfdest != null && notaFiscal.ntf_cnpjcpfdest.Length == 14)
                destinatario.CNPJ = notaFiscal.ntf_cnpjcpfdest;
            else
                destinatario.CPF = notaFiscal.ntf_cnpjcpfdest;
            destinatario.indIEDest = indIEDest.NaoContribuinte;

            if (!String.IsNullOrEmpty(notaFiscal.ntf_emaildest))
            {
                destinatario.email = notaFiscal.ntf_emaildest;
            }

            var endereco = new MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.enderDest();
            endereco.CEP = notaFiscal.ntf_cepdest;
            // The stored municipality code is required, because reading Value on a null nullable
            // throws InvalidOperationException.
            endereco.cMun = notaFiscal.ntf_codigoibgemundest.Value;
            endereco.cPais = 1058;
            // An empty or missing street number is sent as "SN".
            endereco.nro = String.IsNullOrEmpty(notaFiscal.ntf_numeroenderecodest) ? "SN" : notaFiscal.ntf_numeroenderecodest;
            endereco.UF = notaFiscal.ntf_ufdest;
            endereco.xBairro = TextoHelper.RemoverAcentos(notaFiscal.ntf_bairrodest);
            endereco.xLgr = TextoHelper.RemoverAcentos(notaFiscal.ntf_logradourodest);
            endereco.xMun = TextoHelper.RemoverAcentos(notaFiscal.ntf_municipiodest);
            // The country name is taken from the row, while the country code above is fixed.
            endereco.xPais = TextoHelper.RemoverAcentos(notaFiscal.ntf_paisdest);
            destinatario.enderDest = endereco;
            return destinatario;
        }
                
    }
}
