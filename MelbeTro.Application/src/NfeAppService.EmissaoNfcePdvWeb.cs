/*
 * Builds, signs and submits an NFC-e for a point-of-sale sale that is already stored, then writes
 * the authority's answer back onto that stored note. EmitirNfcePdvWeb reloads the note, location,
 * company, series and the location's address from repositories. It fills the ide, emit, dest, det,
 * total, transp and infAdic sections, signs the document, adds the QR code data and sends the XML
 * through EmissaoNFCePdvWeb. It uses instance fields shared with the rest of the partial class
 * (_ide, _icmsTot, _versaoServico, estadoIbge), and reads _icmsTot only after GetItensCupomWeb has
 * run. When the returned status is above 200 it opens a help-desk call with the XML attached and
 * throws.
 */
using MelbeTro.Agents.NFe;
using MelbeTro.Data;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Informacoes.Emitente;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Observacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Entities.NFe.Servicos;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Entities.NFe.Servicos.Inutilizacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using static MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.dest;

namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {
        /// <summary>
        /// Only the ntf_id and loc_id of the incoming notaFiscal are read; the note is then
        /// replaced by a fresh copy from the database, so other values set by the caller are
        /// ignored. notasReferenciadas must not be null because its Count is read. Returns the send
        /// result for any status up to 200; above 200 the status is still saved, but an exception
        /// is thrown instead of returning.
        /// </summary>
        public retEnviNFe EmitirNfcePdvWeb(NotaFiscal notaFiscal, List<NotaFiscalItem> itensNota, List<NotaFiscalFormaPgto> formaPagamentoNF, List<NfeCteReferenciada> notasReferenciadas, dynamic listaParcelas = null, string informacaoAdicionalFisco = null)
        {
            // Several repositories share this context, while others get their own new
            // MelbeTroContext. The note is reloaded and later saved through notaFiscalRepository,
            // so both must stay on that repository's context.
            var context = new MelbeTroContext();
            var empresaRepository = new EmpresaRepository(context);
            var localRepository = new LocalRepository(context);
            var notaFiscalRepository = new NotaFiscalRepository(new MelbeTroContext());
            var clienteRepository = new ClienteRepository(context);
            var fornecedorRepository = new FornecedorRepository(context);
            var localConfigNFeRepository = new LocalConfigNFeRepository(new MelbeTroContext());

            var local = localRepository.BuscarPorId(notaFiscal.loc_id);
            var localConfigNFeLista = localConfigNFeRepository.Buscar(c => c.loc_id == local.loc_id);

            notaFiscal = notaFiscalRepository.BuscarPorId(notaFiscal.ntf_id);
            var empresa = empresaRepository.BuscarPorId(local.emp_id);
            var serieFiscalRepository = new SerieFiscalRepository(new MelbeTroContext());
            var serieFiscal = serieFiscalRepository.BuscarPorId((long)notaFiscal.ser_id);

            _ide = new ide();

            // The same service configuration is used for signing and for the QR code and
            // consultation URLs, so it must match the NFC-e model and this location.
            var configuracaoServico = ConfiguracaoServicoNFe(notaFiscal.loc_id, (int)ModeloDocumentoNFe.NFCe, false);
            var servicosNFe = new ServicosNFe(configuracaoServico);

            var listaNFe = new List<MelbeTro.Domain.Entities.NFe.NFe>();
            var nfe = new MelbeTro.Domain.Entities.NFe.NFe();
            var infoNFe = new MelbeTro.Domain.Entities.NFe.Informacoes.infNFe();

            infoNFe.versao = MelbeTro.Domain.Services.NFe.Auxiliar.VersaoServicoParaString(_versaoServico);

            // Looks up the note whose access key is on the first reference; an empty list skips
            // this.
            if (notasReferenciadas.Count > 0)
            {
                var chaveOriginal = notasReferenciadas.First().dfr_chave;
                var NFOriginal = notaFiscalRepository.Buscar(nf => nf.ntf_chavenfe == chaveOriginal);
            }

            var logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
            // Resolves the emitter address in a chain: location, then its street-city link, then
            // street, neighborhood, city and CEP by the link's ids. A missing link makes the next
            // line throw, and a null id fails at its cast.
            var codigologradouro = logradouroCidadeRepository.Buscar(lcd => lcd.lcd_id == local.lcd_id);

            var logradouroRepository = new LogradouroRepository(new MelbeTroContext());
            var logradouro = logradouroRepository.BuscarPorId(codigologradouro.log_id);

            var bairroRepository = new BairroRepository(new MelbeTroContext());
            var bairro = bairroRepository.BuscarPorId((long)codigologradouro.bai_id);

            var cidadeRepository = new CidadeRepository(new MelbeTroContext());
            var cidade = cidadeRepository.BuscarPorId((int)codigologradouro.cid_id);

            var cepRepository = new CepRepository(new MelbeTroContext());
            var cep = cepRepository.BuscarPorId((int)codigologradouro.cep_id);

            // The state taken from the location's state registration drives both cUF, through the
            // EstadoIBGE enum, and the UF of the emitter address.
            var UF = local.loc_inscricaoestadual.UfEstado;

            estadoIbge = EnumHelper.ToEnum<EstadoIBGE>(UF);
            // _ide is shared instance state, so it is created anew here before any field is set,
            // discarding whatever a previous call left in it.
            _ide = new ide();
            _ide.cUF = estadoIbge;

            // cNF is drawn from four random bytes read as an unsigned int and cut to eight digits.
            // For example, 4000000123 % 100000000 = 123, and "D8" pads this to "00000123".
            var codigoNumerico = new byte[4];
            using (var NrConfs = RandomNumberGenerator.Create())
            {
                NrConfs.GetBytes(codigoNumerico);
            }
            _ide.cNF = (BitConverter.ToUInt32(codigoNumerico, 0) % 100000000).ToString("D8");
            _ide.natOp = "VENDA";
            _ide.mod = ModeloDocumentoNFe.NFCe;
            _ide.serie = serieFiscal.ser_numero;
            _ide.nNF = notaFiscal.ntf_numero;
            // The local clock is used with its UTC offset ("zzz"), so the text ends with an offset
            // such as "-03:00".
            _ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            _ide.tpNF = TipoNFe.tnSaida;
            _ide.idDest = DestinoOperacao.doInterna;
            _ide.cMunFG = (long)cidade.cid_ibge;
            _ide.tpImp = TipoImpressao.tiNFCe;
            _ide.tpEmis = TipoEmissao.Normal;
            _ide.cDV = 0;
            _ide.finNFe = FinalidadeNfe.NFeNormal;
            _ide.indFinal = ConsumidorFinal.cfConsumidorFinal;
            _ide.indPres = PresencaComprador.Presencial;
            _ide.procEmi = 0;
            _ide.verProc = "NewPDVWeb";

            // Version 4.00 carries payment in infoNFe.pag (see below) instead of ide.indPag, so
            // indPag is set only for other versions.
            if (_versaoServico != VersaoServico.ve400)
            {
                _ide.indPag = IndicadorPagamento.ipVista;
            }

            var emit = new MelbeTro.Domain.Entities.NFe.Informacoes.Emitente.emit();

            emit.CNPJ = local.loc_cnpj.Numero;

            // A missing configuration is handled like lcn_ambienteemissao == 2. Both give
            // homologation placeholder names and taHomologacao, so production needs an existing
            // row with a value other than 2.
            var localConfigNFe = localConfigNFeRepository.Buscar(c => c.loc_id == local.loc_id);

            if (localConfigNFe != null)
            {
                if (localConfigNFe.lcn_ambienteemissao == 2)
                {
                    emit.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                    emit.xFant = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                    _ide.tpAmb = TipoAmbiente.taHomologacao;
                }
                else
                {
                    // In production the company's registered and trade names are sent with accents
                    // removed.
                    emit.xNome = TextoHelper.RemoverAcentos(empresa.emp_razaosocial);
                    emit.xFant = TextoHelper.RemoverAcentos(empresa.emp_nomefantasia);
                    _ide.tpAmb = TipoAmbiente.taProducao;
                }
            }
            else
            {
                emit.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                emit.xFant = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                _ide.tpAmb = TipoAmbiente.taHomologacao;
            }

            infoNFe.ide = _ide;

            var enderEmit = new MelbeTro.Domain.Entities.NFe.Informacoes.Emitente.enderEmit();

            enderEmit.xLgr = TextoHelper.RemoverAcentos(logradouro.log_logradouro);
            enderEmit.nro = local.loc_numeroestabelecimento;
            enderEmit.xCpl = TextoHelper.RemoverAcentos(local.loc_complemento);
            enderEmit.xBairro = TextoHelper.RemoverAcentos(bairro.bai_nome);
            enderEmit.cMun = (long)cidade.cid_ibge;
            enderEmit.xMun = TextoHelper.RemoverAcentos(cidade.cid_descricao);
            enderEmit.UF = UF;
            enderEmit.CEP = cep.cep_cep.CodigoCep;
            enderEmit.cPais = 1058;
            enderEmit.xPais = "BRASIL";
            // long.Parse throws FormatException when the phone has non-digit characters such as
            // parentheses or dashes, and ArgumentNullException when it is null. The location phone
            // must be stored as bare digits.
            enderEmit.fone = long.Parse(local.loc_telefone);

            emit.enderEmit = enderEmit;
            emit.IE = local.loc_inscricaoestadual.NumeroInscricaoEstadual;
            // The company's stored regime number is cast straight to the CRT enum, so it must hold
            // a value that the enum defines.
            emit.CRT = (CRT)empresa.emp_regimetributario;

            infoNFe.emit = emit;

            if (_versaoServico == VersaoServico.ve400)
            {
                infoNFe.pag = GetPagamentoNfe(formaPagamentoNF);
            }

            var pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
            var pf = (PessoaFisica)null;

            var pessoaJuridicaRepository = new PessoaJuridicaRepository(new MelbeTroContext());
            var pj = (PessoaJuridica)null;

            var pessoaRepository = new PessoaRepository(new MelbeTroContext());
            var pessoa = (Pessoa)null;

            // A CPF/CNPJ typed on the note takes priority over the linked person. Exactly 11
            // characters is treated as a CPF; any other length is treated as a CNPJ.
            if (!string.IsNullOrEmpty(notaFiscal.ntf_cnpjcpfdest))
            {
                if (notaFiscal.ntf_cnpjcpfdest.Length == 11)
                {
                    pf = pessoaFisicaRepository.Buscar(pef => pef.pef_cpf.Numero == notaFiscal.ntf_cnpjcpfdest);

                    if (pf != null)
                    {
                        pessoa = pessoaRepository.BuscarPorId(pf.pes_id);
                    }
                }
                else
                {
                    pj = pessoaJuridicaRepository.Buscar(pej => pej.pej_cnpj.Numero == notaFiscal.ntf_cnpjcpfdest);

                    if (pj != null)
                    {
                        pessoa = pessoaRepository.BuscarPorId(pj.pes_id);
                    }
                }

                var dest = new MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.dest(_versaoServico);

                // In homologation, or with no configuration, the recipient name is always the
                // placeholder text, whatever was typed.
                if (localConfigNFe == null || localConfigNFe.lcn_ambienteemissao == 2)
                    dest.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                else
                {
                    // The name typed on the note wins over the registered person's name. Only the
                    // registered name has its accents removed.
                    if (!string.IsNullOrEmpty(notaFiscal.ntf_nomedest))
                    {
                        dest.xNome = TextoHelper.RemoveEspacoInicioFinal(notaFiscal.ntf_nomedest);
                    }
                    else if (pessoa != null)
                    {
                        dest.xNome = TextoHelper.RemoverAcentos(TextoHelper.RemoveEspacoInicioFinal(pessoa.pes_nome));
                    }
                    // The "CONSUMIDOR FINAL" fallback applies only to a CPF; a CNPJ recipient with
                    // no name leaves xNome empty.
                    if (string.IsNullOrEmpty(dest.xNome) && notaFiscal.ntf_cnpjcpfdest.Length == 11)
                    {
                        dest.xNome = "CONSUMIDOR FINAL";
                    }
                }
                if (notaFiscal.ntf_cnpjcpfdest.Length == 11)
                {
                    dest.CPF = notaFiscal.ntf_cnpjcpfdest;
                }
                else
                {
                    dest.CNPJ = notaFiscal.ntf_cnpjcpfdest;
                }

                if (pj != null && !string.IsNullOrEmpty(pj.pej_emailpessoacontato))
                {
                    dest.email = pj.pej_emailpessoacontato;
                }
                infoNFe.dest = dest;
                // Every recipient built here is marked as non-contributor, whatever its
                // registration.
                infoNFe.dest.indIEDest = indIEDest.NaoContribuinte;
            }
            else if (notaFiscal.pes_id != null)
            {
                pessoa = pessoaRepository.Buscar(pes => pes.pes_id == notaFiscal.pes_id);
                pj = pessoaJuridicaRepository.Buscar(pej => pej.pes_id == notaFiscal.pes_id);

                if (pessoa != null && pessoa.pes_idestrangeiro != null)
                {
                    var destEstrangeiro = new MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.dest(_versaoServico);

                    if (localConfigNFe == null || localConfigNFe.lcn_ambienteemissao == 2)
                        destEstrangeiro.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                    else
                    {
                        if (!string.IsNullOrEmpty(pessoa.pes_nome))
                        {
                            destEstrangeiro.xNome = pessoa.pes_nome;
                        }
                        else if (pessoa != null)
                        {
                            destEstrangeiro.xNome = TextoHelper.RemoverAcentos(pessoa.pes_nome);
                        }
                        if (string.IsNullOrEmpty(destEstrangeiro.xNome) && notaFiscal.ntf_cnpjcpfdest?.Length == 11)
                        {
                            destEstrangeiro.xNome = "CONSUMIDOR FINAL";
                        }
                    }

                    destEstrangeiro.idEstrangeiro = pessoa.pes_idestrangeiro;
                    if (pj != null && !string.IsNullOrEmpty(pj.pej_emailpessoacontato))
                    {
                        destEstrangeiro.email = pj.pej_emailpessoacontato;
                    }

                    infoNFe.dest = destEstrangeiro;
                    destEstrangeiro.indIEDest = indIEDest.NaoContribuinte;
                }
            }

            // Items are built from the stored note, with the presence indicator passed as its
            // integer value. _icmsTot is read right after this call when the totals are built.
            infoNFe.det = GetItensCupomWeb(notaFiscal, itensNota, (int)infoNFe.ide.indPres);

            infoNFe.total = new total
            {
                ICMSTot = _icmsTot,
            };

            // The interstate ICMS text is built only when every condition holds: note type other
            // than 2, destination 2, operation type 1, no recipient state registration, and an
            // internet or tele-service presence.
            infoNFe.transp = GetTransporte(notaFiscal);

            var texto = string.Empty;
            if (notaFiscal.ntf_tiponota != 2
                && notaFiscal.ntf_identificadordestino == 2
                && notaFiscal.ntf_tipooperacao == 1
                && string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual)
                && (infoNFe.ide.indPres == PresencaComprador.NaoPresencialInternet || infoNFe.ide.indPres == PresencaComprador.NaoPresencialTeleatendimento))
            {
                if (infoNFe.total.ICMSTot.vFCPUFDest > 0)
                {
                    texto = "Valores totais do ICMS Interestadual: DIFAL da UF de Destino R$ " + infoNFe.total.ICMSTot.vICMSUFDest + " + FCP R$ " + infoNFe.total.ICMSTot.vFCPUFDest + "; DIFAL da UF de Origem " + infoNFe.total.ICMSTot.vICMSUFRemet;
                }
                else
                {
                    texto = "Valores totais do ICMS Interestadual: DIFAL da UF de Destino R$ " + infoNFe.total.ICMSTot.vICMSUFDest + "; DIFAL da UF de Origem " + infoNFe.total.ICMSTot.vICMSUFRemet;
                }
            }

            var mensagemValorFixo = string.Empty;
            var textoSimplesNacional = string.Empty;
            decimal creditoSN = 0;
            decimal CreditoSNPerc = 0;

            // For Simples Nacional companies the fixed notice is always added. The credit text is
            // added only for a linked buyer whose client or supplier regime is RegimeNormal.
            if (empresa.emp_regimetributario == (int)CRT.SimplesNacional)
            {
                mensagemValorFixo = "DOCUMENTO EMITIDO POR ME OU EPP OPTANTE PELO SIMPLES NACIONAL, NAO GERA DIREITO A CREDITO FISCAL DE IPI.";

                if (notaFiscal.pes_id != null)
                {

                    int? pesCRT = null;

                    var clienteRepo = clienteRepository.Buscar(c => c.pes_id == notaFiscal.pes_id);
                    var fornecedorRepo = fornecedorRepository.Buscar(f => f.pes_id == notaFiscal.pes_id);

                    // A client record wins over a supplier record for the same person. With
                    // neither, pesCRT stays null and GetValueOrDefault compares it as 0.
                    if (clienteRepo == null && fornecedorRepo != null)
                        pesCRT = fornecedorRepo.for_regimetributariofiscal;
                    else if (clienteRepo != null)
                        pesCRT = clienteRepo.cli_regimetributariofiscal;

                    if (pesCRT.GetValueOrDefault() == (int)CRT.RegimeNormal)
                    {
                        foreach (var itens in itensNota)
                        {
                            // Every item needs a matching simple-ICMS record, since nis_csosn is
                            // read without a null check. Credits add up over CSOSN 101 and 201,
                            // and the last non-zero percentage wins. For example, credits of 1.50
                            // and 2.25 at 18% give "R$ 3.75" and "18%".
                            var nfItemIcmsSimples = new NfItemIcmsSimplesRepository(context).Buscar(s => s.nfi_id == itens.nfi_id);
                            if (nfItemIcmsSimples.nis_csosn == "101" || nfItemIcmsSimples.nis_csosn == "201")
                            {
                                creditoSN += (decimal)nfItemIcmsSimples.nis_valorcreditoicmssn;
                                if (nfItemIcmsSimples.nis_perccreditosn > decimal.Zero)
                                    CreditoSNPerc = (decimal)nfItemIcmsSimples.nis_perccreditosn;
                            }
                        }
                        if (creditoSN > decimal.Zero)
                        {
                            textoSimplesNacional = "  -  PERMITE O APROVEITAMENTO DO CREDITO DE ICMS NO VALOR DE R$ " + creditoSN + "; CORRESPONDENTE A ALIQUOTA DE " + CreditoSNPerc + "%, NOS TERMOS DO ART. 23 DA LEI COMPLEMENTAR N. 123, DE 2006.";

                        }
                    }
                }
            }

            var imposto = new imposto();
            var vTotalTributo = decimal.Zero;
            var totalTributoEstadual = decimal.Zero;
            var totalTributoMunicipal = decimal.Zero;
            decimal? valorAproximadoTrib = decimal.Zero;
            var ufIBPT = "";
            // IBPT approximate taxes are summed only for operation type 1 and for items whose CFOP
            // code is above 5000. int.Parse throws if a CFOP code is not numeric.
            foreach (var itens in itensNota)
            {
                if (notaFiscal.ntf_tipooperacao == 1)
                {
                    if (imposto.vTotTrib == decimal.Zero)
                    {
                        imposto.vTotTrib = decimal.Zero;
                    }

                    if (_icmsTot.vTotTrib == decimal.Zero)
                    {
                        _icmsTot.vTotTrib = decimal.Zero;
                    }

                    // Lifted nullable addition gives null if any of the three parts is null. Null
                    // > 0 is false, so such an item adds nothing to any total.
                    valorAproximadoTrib = itens.nfi_valoribptfederal + itens.nfi_valoribptestadual + itens.nfi_valoribptmunicipal;
                    // ufIBPT and valorAproximadoTrib keep the last item's values. The message
                    // below therefore depends on the last item's sum being positive, even when
                    // earlier items added to the totals.
                    ufIBPT = itens.nfi_chaveibpt;

                    if (int.Parse(itens.nfi_cfop.CodigoCfop) > 5000)
                    {
                        if (valorAproximadoTrib > decimal.Zero)
                        {
                            _icmsTot.vTotTrib = _icmsTot.vTotTrib + (decimal)valorAproximadoTrib;
                            vTotalTributo = vTotalTributo + (decimal)itens.nfi_valoribptfederal;
                            totalTributoEstadual = totalTributoEstadual + (decimal)itens.nfi_valoribptestadual;
                            totalTributoMunicipal = totalTributoMunicipal + (decimal)itens.nfi_valoribptmunicipal;
                        }
                    }
                }
            }

            var mensagemTributoAproximado = "";
            if (valorAproximadoTrib > decimal.Zero)
            {
                // pt-BR "N" formatting uses a dot for thousands and a comma for decimals, for
                // example 1234.5 becomes "1.234,50".
                var totalTributos = string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", vTotalTributo);
                var totalTributEstadual = string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", totalTributoEstadual);
                if (totalTributoMunicipal > decimal.Zero)
                {
                    var totalTributMunicipal = string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", totalTributoMunicipal);

                    mensagemTributoAproximado = "Valor Aproximado dos Tributos R$: " + totalTributos + " Tributo Federal, R$: " + totalTributEstadual + " Tributo Estadual e R$: " + totalTributMunicipal + " Tributo Municipal Fonte: IBPT     " + ufIBPT + " |";

                }
                else
                {
                    mensagemTributoAproximado = "Valor Aproximado dos Tributos R$: " + totalTributos + " Tributo Federal, R$: " + totalTributEstadual + " Tributo Estadual Fonte: IBPT     " + ufIBPT + " |";
                }
            }

            var infAdic = new infAdic();

            // The pieces are joined in a fixed order: Simples notice, credit text, DIFAL text,
            // IBPT message, then the note's own complementary text. A null part joins as empty.
            var InfoProtegida = mensagemValorFixo + textoSimplesNacional + texto + mensagemTributoAproximado + notaFiscal.ntf_infcomplementar;

            // Newlines become "|", and every colon, hyphen and underscore becomes a space. This
            // also applies to the built messages, so "R$: 1,00 - X" turns into "R$  1,00   X"
            // before trimming.
            InfoProtegida = InfoProtegida.Replace("\n", "|");
            InfoProtegida = InfoProtegida.Replace(":", " ");
            InfoProtegida = InfoProtegida.Replace("-", " ");
            InfoProtegida = InfoProtegida.Replace("_", " ");
            infAdic.infCpl = InfoProtegida.Trim();

            infoNFe.infAdic = infAdic;

            // Text for the tax authority replaces the infAdic built above. GetInfoAdicional
            // receives the untrimmed complementary text.
            if (!string.IsNullOrEmpty(informacaoAdicionalFisco))
            {
                infoNFe.infAdic = GetInfoAdicional(informacaoAdicionalFisco, InfoProtegida);
            }

            if (listaParcelas != null && listaParcelas.Count != 0)
            {
                decimal somaValores = 0;
                foreach (var forma in formaPagamentoNF)
                {
                    if (forma.FormaPagamento.fpg_tipoavistaaprazo == 1)
                    {
                        somaValores = somaValores + forma.nfp_valor;
                    }
                }
            }

            // Signing must come after all infNFe content is set, and the QR code is derived from
            // the signed document. Changing infNFe after this line would leave the signature out
            // of step with the content.
            nfe.infNFe = infoNFe;
            MelbeTro.Domain.Services.NFe.ExtNFe.Assina(nfe, configuracaoServico);

            var infosuplementar = new infNFeSupl();

            infosuplementar._qrCode = MelbeTro.Domain.Entities.NFe.Servicos.InformacoesSuplementares.ExtinfNFeSupl.ObterUrlQrCode(infosuplementar, nfe, VersaoQrCode.QrCodeVersao3, null, null, configuracaoServico);

            // The public consultation URL is added only for version 4.00.
            if (_versaoServico == VersaoServico.ve400)
            {
                infosuplementar.urlChave = MelbeTro.Domain.Entities.NFe.Servicos.InformacoesSuplementares.ExtinfNFeSupl.ObterUrl(infosuplementar, configuracaoServico.tpAmb, configuracaoServico.cUF, TipoUrlConsultaPublica.UrlConsulta, VersaoServico.ve400, VersaoQrCode.QrCodeVersao2);
            }

            nfe.infNFeSupl = infosuplementar;

            // This XML string, serialized from the signed document with its supplementary data, is
            // both what is sent and what is attached to a help-desk call.
            var Xml = MelbeTro.Domain.Services.NFe.ExtNFe.ObterXmlString(nfe);
            var encoding = new UTF8Encoding();
            var xmlCancelamento = encoding.GetBytes(Xml);

            var retorno = EmissaoNFCePdvWeb(local.loc_id, Xml);

            if (retorno.protNFe.Count > 0)
            {
                var nfeProc = new MelbeTro.Domain.Entities.NFe.nfeProc();
                nfeProc.NFe = nfe;
                nfeProc.protNFe = retorno.protNFe[0];
                nfeProc.versao = retorno.versao;
            }

            // With a protocol, the key, protocol number, reason and status come from the first
            // protocol. Without one, only the batch-level reason and status are stored, and the
            // note keeps whatever key it already had.
            if (retorno.protNFe.Count > 0)
            {
                notaFiscal.SetNtf_chaveNfe(retorno.protNFe[0].infProt.chNFe);
                notaFiscal.SetNtf_protocolonfe(retorno.protNFe[0].infProt.nProt);
                notaFiscal.SetNtf_xmotivo(retorno.protNFe[0].infProt.xMotivo);
                notaFiscal.SetNtf_cstat(retorno.protNFe[0].infProt.cStat);
            }
            else
            {
                notaFiscal.SetNtf_xmotivo(retorno.xMotivo);
                notaFiscal.SetNtf_cstat(retorno.cStat);
            }

            // Status 100 or 150 marks the note Autorizada, 110 marks it Denegada, and any other
            // value, including batch-level codes, marks it Rejeitada.
            switch (retorno.protNFe.Count > 0 ? retorno.protNFe[0].infProt.cStat : retorno.cStat)
            {
                case 100:
                case 150:
                    notaFiscal.SetNtf_status((int)StatusNFe.Autorizada);
                    break;
                case 110:
                    notaFiscal.SetNtf_status((int)StatusNFe.Denegada);
                    break;
                default:
                    notaFiscal.SetNtf_status((int)StatusNFe.Rejeitada);
                    break;
            }

            // The note is saved before the error check below, so a rejected status persists even
            // when the method then throws.
            notaFiscalRepository.Editar(notaFiscal);
            notaFiscalRepository.Commit();
            var cStat = retorno.protNFe.Count > 0 ? retorno.protNFe[0].infProt.cStat : retorno.cStat;

            // Only codes above 200 open a call and throw. A denied note (110), or any other code
            // up to 200, is saved and returned normally. For example, cStat 539 saves Rejeitada,
            // opens a call and throws "539 - motivo | ... protocol number".
            if (cStat > 200)
            {
                // usu_id comes from the current principal's "UsuarioID" claim. If the claim is
                // absent, DefaultIfEmpty(null) yields null and reading .Value throws
                // NullReferenceException before any call is opened.
                AberturaChamadoDTO abertura = new AberturaChamadoDTO()
                {
                    emp_id = empresa.emp_id,
                    loc_id = local.loc_id,
                    ambiente = "API Gestor web(PDVWEB) - Emissão de NFC-e",
                    descricao = string.Format("Ticket gerado automaticamente pelo Gestor web - Erro ao emitir NF-e: cStat = {0}; xMotivo = {1}; Xml da NF-e em anexo.", cStat, notaFiscal.ntf_xmotivo),
                    origem_ticket = "Gestor web - API",
                    usu_id = System.Convert.ToInt64(ClaimsPrincipal.Current.Claims.Where(c => c.Type == "UsuarioID")
                    .DefaultIfEmpty(null).FirstOrDefault().Value),
                    anexos = new List<AnexoChamadoDTO> { }
                };
                // The sent XML is attached as a UTF-8 base64 data URI named after the note's
                // stored access key.
                var xmlByteArray = System.Text.Encoding.UTF8.GetBytes(Xml);
                var pdf = new MemoryStream(xmlByteArray);
                abertura.anexos.Add(new AnexoChamadoDTO { id = Guid.NewGuid().ToString(), nomeArquivo = "NFe" + notaFiscal.ntf_chavenfe + ".xml", nome = "Arquivo Xml da NF-e", tipoArquivo = "application/xml", base64 = "data:application/xml;base64," + System.Convert.ToBase64String(pdf.ToArray()) });

                var helpDeskAppService = new HelpDeskAppService();
                var chamado = helpDeskAppService.AbrirChamado(SistemaHelpDesk.GestorUnificado, abertura);

                // The exception message carries the status, the reason and the protocol number
                // returned by AbrirChamado, so the caller sees the opened call instead of the
                // retEnviNFe.
                throw new Exception(string.Format("{0} - {1} | Ticket de suporte gerado automaticamente: {2}", cStat, notaFiscal.ntf_xmotivo, chamado.numeroProtocolo));
            }
            return retorno;
        }
    }
}
