/*
 * Turns a stored debit or credit note and one of its items into a complementary NF-e, signs it,
 * sends it to SEFAZ and records the outcome on the note. The method reads the location, series,
 * operation nature, city and the item's ICMS, Simples ICMS and IPI records through repositories
 * built on one shared context. It then fills the ide, emit, dest, transp, det, total and infAdic
 * groups, and pag when the service version is ve400. Tax amounts are copied from those records
 * with every rate left at zero, and the company's tax regime picks either the ICMS90 group or the
 * ICMSSN900 group. After sending, the protocol from the batch or from a follow-up query decides
 * the note's status before the processed XML is stored in MongoDB.
 */
using MelbeTro.Agents.NFe;
using MelbeTro.Agents.NFe.Retorno;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {
        #region Nota Debito Credito

        /// <summary>
        /// Builds, signs and sends a single-item complementary NF-e for a debit or credit
        /// operation. It then writes the returned key, protocol and status onto notaFiscal, commits
        /// it, and stores the processed XML by key; with no protocol yet it commits only the key, the
        /// batch status and Emitindo. The value returned is the raw batch return, even when the
        /// protocol came from the follow-up query.
        /// </summary>
        public object EmitirNotaDebitoCredito(NotaFiscal notaFiscal, NotaFiscalItem itensNota)
        {
            // All five repositories share _contexto, so the Editar and Commit calls on
            // notaFiscalRepositorio near the end go through this same context.
            var empresaRepositorio = new EmpresaRepository(_contexto);
            var localRepositorio = new LocalRepository(_contexto);
            var configNFeRepositorio = new LocalConfigNFeRepository(_contexto);
            var serieRepositorio = new SerieFiscalRepository(_contexto);
            var notaFiscalRepositorio = new NotaFiscalRepository(_contexto);


            //Informações para gerar nota fiscal eletronica
            var ConfigCertificado = ConfiguracaoServicoNFe(notaFiscal.loc_id, 55, false);
            // The service is built from ConfigCertificado, which is also used for signing and for
            // the environment checks on the recipient name.
            var servico = new ServicosNFe(ConfigCertificado);

            //lista usada para enviar a nota pra receita
            List<NFe> lstNfe = new List<NFe>();

            // nNfe collects every group built below and is signed as a whole only after infNFe is
            // complete.
            NFe nNfe = new NFe();
            //informacoes da nota
            Domain.Entities.NFe.Informacoes.infNFe nInfNFe = new Domain.Entities.NFe.Informacoes.infNFe();

            // The layout version written into infNFe comes from _versaoServico, the same value
            // that later decides whether a pag group is added.
            nInfNFe.versao = Auxiliar.VersaoServicoParaString(_versaoServico);

            // This second configuration is built with the same arguments as ConfigCertificado; ide
            // takes cUF, mod and tpAmb from it.
            ConfiguracaoServico configuracaoServico = ConfiguracaoServicoNFe(notaFiscal.loc_id, 55, false);
            // localConfigNFe is read only by the contingency branch below, which runs only when
            // tpEmis is not Normal.
            var localConfigNFe = configNFeRepositorio.Buscar(c => c.loc_id == notaFiscal.loc_id);
            var local = localRepositorio.BuscarPorId(notaFiscal.loc_id);
            // ser_id is nullable on the note and is cast here, so a note without a series cannot
            // reach the lookup.
            var serieFiscal = serieRepositorio.BuscarPorId((int)notaFiscal.ser_id);
            // The city record supplies the IBGE code used as the taxable-event municipality in
            // cMunFG.
            var buscaLogradouroCidade = _logradouroCidadeService.BuscarLogradouroCidade(local.lcd_id, 0);
            //identificacao
            var identificacao = new Domain.Entities.NFe.Informacoes.Identificacao.ide
            {
                cUF = configuracaoServico.cUF,
                cNF = new Random(DateTime.Now.Year).Next().ToString().Substring(0, 8),
            };
            // The operation nature is used three ways: its description becomes natOp and the
            // product description, and its id becomes cProd through sequencialNota.
            var naturezaOperacao = new OperacaoDebitoCreditoRepository(_contexto).BuscarPorId((int)notaFiscal.odc_id);
            var descricaoProduto = naturezaOperacao.odc_descricao;
            identificacao.natOp = naturezaOperacao.odc_descricao;
            descricaoProduto = naturezaOperacao.odc_descricao;
            long sequencialNota = naturezaOperacao.odc_id;
            identificacao.mod = configuracaoServico.ModeloDocumento;


            identificacao.serie = serieFiscal.ser_numero;
            identificacao.nNF = notaFiscal.ntf_numero;
            // The emission time is converted to local time and written with its UTC offset, such
            // as -03:00, as the zzz format produces.
            identificacao.dhEmi = notaFiscal.ntf_dataemissao.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:sszzz");

            // The stored integers are cast straight to the enum types, so they must hold values
            // that those enums define.
            identificacao.tpNF = (TipoNFe)notaFiscal.ntf_tipooperacao;
            identificacao.idDest = (DestinoOperacao)notaFiscal.ntf_identificadordestino;
            identificacao.cMunFG = (long)buscaLogradouroCidade.cid_ibge;

            identificacao.tpImp = TipoImpressao.tiRetrato;
            identificacao.tpAmb = configuracaoServico.tpAmb;
            // finNFe is fixed as complementary and the recipient is fixed as not a final consumer,
            // whatever the note holds.
            identificacao.finNFe = FinalidadeNfe.NFeComplementar;
            identificacao.indFinal = ConsumidorFinal.cfNao;
            identificacao.indPres = PresencaComprador.NaoSeAplica;
            identificacao.procEmi = ProcessoEmissao.AplicativoContribuinte;
            identificacao.verProc = "Gestor web";
            identificacao.tpEmis = TipoEmissao.Normal;

            // tpEmis is set to Normal just above, so the contingency fields are filled only if
            // that assignment changes.
            if (identificacao.tpEmis != TipoEmissao.Normal)
            {
                identificacao.dhCont = ((DateTime)localConfigNFe.lcn_datahoracontingencia).ToString("yyyy-MM-ddTHH:mm:ss");
                identificacao.xJust = localConfigNFe.lcn_motivocontingencia;
            }

            nInfNFe.ide = identificacao;

            // The emitter group is built by GetEmitente from the note's location.
            nInfNFe.emit = GetEmitente(notaFiscal.loc_id);

            var _dest = new Domain.Entities.NFe.Informacoes.Destinatario.dest(_versaoServico);
            // The note's CNPJ/CPF value goes into the CNPJ field, and the recipient is always
            // marked as an ICMS contributor.
            _dest.CNPJ = notaFiscal.ntf_cnpjcpfdest;
            _dest.IE = notaFiscal.ntf_iedest.NumeroInscricaoEstadual;
            // IM is set only when a municipal registration is present; otherwise the field stays
            // unset.
            if (!string.IsNullOrEmpty(notaFiscal.ntf_inscmunicipaldest))
            {
                _dest.IM = notaFiscal.ntf_inscmunicipaldest;
            }
            _dest.indIEDest = indIEDest.ContribuinteICMS;
            _dest.xNome = notaFiscal.ntf_nomedest;

            // The email is copied only when its address text is not empty.
            if (!string.IsNullOrEmpty(notaFiscal.ntf_emaildest.Endereco))
            {
                _dest.email = notaFiscal.ntf_emaildest.Endereco;
            }

            var _enderDest = new Domain.Entities.NFe.Informacoes.Destinatario.enderDest();
            _enderDest.CEP = notaFiscal.ntf_cepdest.CodigoCep;
            _enderDest.cMun = notaFiscal.ntf_codigoibgemundest;
            _enderDest.cPais = notaFiscal.ntf_bacenpaisdest;
            long? _telefonedest = null;

            // Only an exactly empty phone leaves fone null; any other text is reduced to its
            // digits and parsed as a long.
            if (notaFiscal.ntf_telefonedest != "")
                _telefonedest = long.Parse(TextoHelper.RetornaNumeros(notaFiscal.ntf_telefonedest));

            _enderDest.fone = _telefonedest;
            // An empty or null street number becomes SN, and the result is trimmed at both ends.
            _enderDest.nro = TextoHelper.RemoveEspacoInicioFinal(string.IsNullOrEmpty(notaFiscal.ntf_numeroenderecodest) ? "SN" : notaFiscal.ntf_numeroenderecodest);
            _enderDest.UF = notaFiscal.ntf_ufdest;
            _enderDest.xBairro = notaFiscal.ntf_bairrodest;
            _enderDest.xCpl = notaFiscal.ntf_complementodest;
            _enderDest.xLgr = notaFiscal.ntf_logradourodest;
            _enderDest.xMun = notaFiscal.ntf_municipiodest;
            _enderDest.xPais = notaFiscal.ntf_paisdest;

            _dest.enderDest = _enderDest;
            nInfNFe.dest = _dest;

            // In homologation the recipient name is replaced by the fixed test text; in production
            // the note's own name is restored, and any other environment keeps the name set
            // earlier.
            if (ConfigCertificado.tpAmb == TipoAmbiente.taHomologacao)
            {
                nInfNFe.dest.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            }

            if (ConfigCertificado.tpAmb == TipoAmbiente.taProducao)
            {
                nInfNFe.dest.xNome = notaFiscal.ntf_nomedest;
            }

            var _transp = new Domain.Entities.NFe.Informacoes.Transporte.transp();
            // The note declares no transport.
            _transp.modFrete = ModalidadeFrete.SemOcorrenciaTransporte;
            nInfNFe.transp = _transp;

            var _det = new List<Domain.Entities.NFe.Informacoes.Detalhe.det>();
            var itemIcmsRepositorio = new NfItemIcmsRepository(_contexto);
            var itemIcmsSimplesRepositorio = new NfItemIcmsSimplesRepository(_contexto);
            var itemIpiRepositorio = new NfItemIpiRepository(_contexto);
            // The location is read again here to reach its company, whose tax regime chooses the
            // ICMS group below.
            var local_ = localRepositorio.BuscarPorId(notaFiscal.loc_id);
            var empresaDoLocal = empresaRepositorio.BuscarPorId(local_.emp_id);


            var det = new Domain.Entities.NFe.Informacoes.Detalhe.det();
            // One det is built, for the single item passed in.
            det.nItem = itensNota.nfi_numeroitem; //Indica que o item será identificado na nota conforme a sua numeração. 1 a 990.
            var codigoItem = itensNota.nfi_id;
            // Each of the three tax lookups is by item id and may return null; each null is
            // handled separately below.
            var itemNotaIcms = itemIcmsRepositorio.Buscar(ic => ic.nfi_id == codigoItem);
            var itemNotaIcmsSimples = itemIcmsSimplesRepositorio.Buscar(ci => ci.nfi_id == codigoItem);
            var itemNotaIpi = itemIpiRepositorio.Buscar(ip => ip.nfi_id == codigoItem);
            Domain.Entities.NFe.Informacoes.Detalhe.prod prod = new Domain.Entities.NFe.Informacoes.Detalhe.prod();
            // GTIN and NCM are fixed values, so no product code from the item is used.
            prod.cEAN = "SEM GTIN";
            prod.cEANTrib = "SEM GTIN";
            prod.NCM = "00000000"; //Informar o valor zero somente quando o item da nota for serviço conforme previsto em legislação  Validação: ATENÇÃO - Campo NCM, não informado, será atribuído o valor zero, exceto para facilitar a digitação do usuário, para itens de Serviço e Item da Nota com indicador de total igual a 0 que representam prestações de serviço de ICMS e IPI, desde que não exista Informações de NVE
            // CEST is filled with zeros only when the regular ICMS record or the Simples record
            // carries an ICMS ST value above zero.
            if (itemNotaIcms != null)
            {
                if (itemNotaIcms.nig_valoricmsst > 0)
                {
                    prod.CEST = "0000000";
                }
            }
            if (itemNotaIcmsSimples != null)
            {
                if (itemNotaIcmsSimples.nis_valoricmsst > 0)
                {
                    prod.CEST = "0000000";
                }
            }

            // The CFOP is parsed from the item's CFOP code text, so that text must hold only an
            // integer.
            prod.CFOP = int.Parse(itensNota.nfi_cfop.CodigoCfop);
            // cProd is the operation nature id as text; for example, odc_id 7 gives "7".
            prod.cProd = Convert.ToString(sequencialNota);
            // indTot follows the item's flag that says whether its value makes up the note total.
            prod.indTot = itensNota.nfi_compoevalornota ? IndicadorTotal.ValorItemCompoeTotalNota : IndicadorTotal.ValorItemNaoCompoeTotalNota;
            prod.qCom = itensNota.nfi_qtde;
            prod.qTrib = itensNota.nfi_qtde;
            prod.uCom = itensNota.nfi_unidademedida;
            prod.uTrib = itensNota.nfi_unidademedida;
            // The nullable unit value is cast to decimal for both the commercial and the taxable
            // unit.
            prod.vUnCom = (decimal)itensNota.nfi_valorunitario;
            prod.vUnTrib = (decimal)itensNota.nfi_valorunitario;
            prod.xProd = descricaoProduto;
            // vProd equals the IPI value only for locations under Lucro Presumido or Lucro Real
            // that have an IPI record. Every other case gives 0; for example, Lucro Real with IPI
            // 12.50 gives vProd 12.50, and Simples gives 0.
            if (local.loc_tipocontribuinte == (int)RegimeTributarioContabil.LucroPresumido || local.loc_tipocontribuinte == (int)RegimeTributarioContabil.LucroReal)
            {
                if (itemNotaIpi != null)
                {
                    prod.vProd = (decimal)itemNotaIpi.npi_valoripi;
                }
                else
                {
                    prod.vProd = 0;
                }
            }
            else
            {
                prod.vProd = 0;
            }

            det.prod = prod;

            // These six amounts start at zero and feed both the item's tax groups and the note
            // totals.
            decimal valorbc = 0;
            decimal valoricms = 0;
            decimal valorbcst = 0;
            decimal valoripi = 0;
            decimal valoricmsst = 0;
            decimal valorbcipi = 0;
            // IPI amounts are read only when the item has no regular ICMS record. When an ICMS
            // record exists, valoripi stays 0, so the IPI group and vIPI are left out.
            if (itemNotaIcms == null)
            {
                if (itemNotaIpi != null)
                {
                    // A null nullable amount gives empty text from ToString, so a missing IPI
                    // value or base becomes 0 instead of failing on the cast.
                    valoripi = !string.IsNullOrEmpty(itemNotaIpi.npi_valoripi.ToString()) ? (decimal)itemNotaIpi.npi_valoripi : 0;
                    valorbcipi = !string.IsNullOrEmpty(itemNotaIpi.npi_valorbcipi.ToString()) ? (decimal)itemNotaIpi.npi_valorbcipi : 0;
                }

            }
            else
            {
                valorbc = !string.IsNullOrEmpty(itemNotaIcms.nig_valorbc.ToString()) ? (decimal)itemNotaIcms.nig_valorbc : 0; //Faixa: ICMS + Valor da Operação de Origem - Valor do ICMS desonerado
                valoricms = !string.IsNullOrEmpty(itemNotaIcms.nig_valoricms.ToString()) ? (decimal)itemNotaIcms.nig_valoricms : 0; //Faixa: Tag vProd + Valor da Operação de Origem - Valor do ICMS desonerado
                valorbcst = !string.IsNullOrEmpty(itemNotaIcms.nig_valorbcst.ToString()) ? (decimal)itemNotaIcms.nig_valorbcst : 0; //Valor da BC do ICMS ST cobrado anteriormente  (v2.0)
                valoricmsst = !string.IsNullOrEmpty(itemNotaIcms.nig_valoricmsst.ToString()) ? (decimal)itemNotaIcms.nig_valoricmsst : 0; // Valor do ICMS ST cobrado anteriormente por ST (v2.0)
            }
            var _imposto = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.imposto();

            var _icms = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS();
            Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSBasico _icmsSN = null;
            // A company under the normal regime gets ICMS90 with CST 90. Any other regime value
            // gets ICMSSN900 with CSOSN 900, and in both groups every rate is 0 and only amounts
            // are carried.
            if (empresaDoLocal.emp_regimetributario == (int)Domain.Enuns.CRT.RegimeNormal)
            {
                // _icmsTot is filled here and later wrapped in the total group, so its values must
                // match the item groups.
                _icmsTot.vBC = valorbc;
                _icmsTot.vICMS = valoricms;
                _icmsTot.vBCST = valorbcst;
                _icmsTot.vST = valoricmsst;
                // The note total is ICMS ST plus IPI, with vProd at 0; for example, ST 30 and IPI
                // 12 give vNF 42.
                _icmsTot.vNF = valoricmsst + valoripi;
                _icmsTot.vProd = 0;
                _icmsTot.vIPI = valoripi;
                _icmsTot.vIPIDevol = 0;
                _icmsTot.vFCP = 0;
                _icmsTot.vFCPST = 0;
                _icmsTot.vFCPSTRet = 0;
                _icmsTot.vFCPUFDest = 0;
                _icmsTot.vICMSUFDest = 0;
                _icmsTot.vICMSUFRemet = 0;
                var icmsNormal = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMS90
                {
                    CST = Domain.Enuns.Csticms.Cst90,
                    modBC = Domain.Enuns.ModalidadeBaseCalculo.ValorOperacao,
                    modBCST = Domain.Enuns.ModalidadeBaseCalculoST.ValorOperacao,
                    orig = Domain.Enuns.OrigemMercadoria.Nacional,
                    pICMS = 0,
                    pICMSST = 0,
                    pMVAST = 0,
                    pRedBC = 0,
                    pRedBCST = 0,
                };
                // The item's ICMS90 amounts repeat the values just written to the totals.
                icmsNormal.vBC = valorbc;
                icmsNormal.vBCST = valorbcst;
                icmsNormal.vICMS = valoricms;
                icmsNormal.vICMSST = valoricmsst;
                _icmsSN = icmsNormal;
            }
            else
            {
                // vlacredito stays 0 unless a Simples record gives a Simples ICMS credit value.
                decimal? vlacredito = 0;
                // With a Simples record, its amounts replace the ones read from the regular ICMS
                // record. Without one, the regular record's values, or zeros, stay in use.
                if (itemNotaIcmsSimples != null)
                {
                    valorbc = !string.IsNullOrEmpty(itemNotaIcmsSimples.nis_valorbcicms.ToString()) ? (decimal)itemNotaIcmsSimples.nis_valorbcicms : 0; //Faixa: ICMS + Valor da Operação de Origem - Valor do ICMS desonerado
                    valorbcst = !string.IsNullOrEmpty(itemNotaIcmsSimples.nis_valorbcst.ToString()) ? (decimal)itemNotaIcmsSimples.nis_valorbcst : 0; //Faixa: Tag vProd + Valor da Operação de Origem - Valor do ICMS desonerado
                    valorbcst = !string.IsNullOrEmpty(itemNotaIcmsSimples.nis_valorbcst.ToString()) ? (decimal)itemNotaIcmsSimples.nis_valorbcst : 0; //Valor da BC do ICMS ST cobrado anteriormente  (v2.0)  
                    valoricmsst = !string.IsNullOrEmpty(itemNotaIcmsSimples.nis_valoricmsst.ToString()) ? (decimal)itemNotaIcmsSimples.nis_valoricmsst : 0; // Valor do ICMS ST cobrado anteriormente por ST (v2.0)
                    valoricms = !string.IsNullOrEmpty(itemNotaIcmsSimples.nis_valoricms.ToString()) ? (decimal)itemNotaIcmsSimples.nis_valoricms : 0;
                    vlacredito = !string.IsNullOrEmpty(itemNotaIcmsSimples.nis_valorcreditoicmssn.ToString()) ? (decimal)itemNotaIcmsSimples.nis_valorcreditoicmssn : 0;
                }
                // The totals are set the same way as in the normal-regime branch, so vNF is still
                // ICMS ST plus IPI.
                _icmsTot.vBC = valorbc;
                _icmsTot.vBCST = valorbcst;
                _icmsTot.vICMS = valoricms;
                _icmsTot.vNF = valoripi + valoricmsst;
                _icmsTot.vST = valoricmsst;
                _icmsTot.vProd = 0;
                _icmsTot.vIPI = valoripi;
                _icmsTot.vIPIDevol = 0;
                _icmsTot.vFCP = 0;
                _icmsTot.vFCPST = 0;
                _icmsTot.vFCPSTRet = 0;
                _icmsTot.vFCPUFDest = 0;
                _icmsTot.vICMSUFDest = 0;
                _icmsTot.vICMSUFRemet = 0;
                var icmsSTSN = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSN900
                {
                    orig = Domain.Enuns.OrigemMercadoria.Nacional, //Nacional
                    CSOSN = Domain.Enuns.Csosnicms.Csosn900,
                    modBC = Domain.Enuns.ModalidadeBaseCalculo.ValorOperacao,
                    vBC = valorbc,
                    pRedBC = 0,
                    pICMS = 0,
                    modBCST = Domain.Enuns.ModalidadeBaseCalculoST.ValorOperacao,
                    pICMSST = 0,
                    pRedBCST = 0,
                    vBCST = valorbcst,
                    vICMSST = valoricmsst,
                    pCredSN = 0,
                    vCredICMSSN = vlacredito,
                    pMVAST = 0,
                };
                // vICMS is set after the initializer, from the same valoricms used in the totals.
                icmsSTSN.vICMS = valoricms;
                _icmsSN = icmsSTSN;
            }

            //Se o valor de IPI for maior que zero, adiciona a tag de IPI na CST
            if (valoripi > 0)
            {
                var ipi = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPI();
                Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPIBasico _ipi = null;
                // The IPI group is sent with enquadramento code 999.
                ipi.cEnq = 999;

                // The IPI group repeats the stored base and amount under CST Outras, with the rate
                // at 0.
                _ipi = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.IPITrib
                {
                    CST = CSTIPI.Outras, //CST tributado pelo IPI
                    vBC = valorbcipi,
                    pIPI = 0,
                    vIPI = valoripi,
                };

                ipi.TipoIPI = _ipi;

                _imposto.IPI = ipi;
            }

            var _pis = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PIS();
            Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISBasico _pisBasico = null;
            // PIS and COFINS are always sent under CST 49 with zero base, rate and amount.
            _pisBasico = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.PISOutr
            {
                CST = Domain.Enuns.CSTPIS.pis49,
                pPIS = 0,
                vBC = 0,
                vPIS = 0
            };

            var _cofins = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINS();
            Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSBasico _cofinsBasico = null;

            _cofinsBasico = new Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal.COFINSOutr
            {
                CST = Domain.Enuns.CSTCOFINS.cofins49,
                pCOFINS = 0,
                vBC = 0,
                vCOFINS = 0
            };

            // The ICMS, PIS and COFINS wrappers get their chosen variants here. IPI was attached
            // earlier, and only when valoripi is above zero.
            _icms.TipoICMS = _icmsSN;

            _imposto.ICMS = _icms;

            _pis.TipoPIS = _pisBasico;

            _imposto.PIS = _pis;

            _cofins.TipoCOFINS = _cofinsBasico;

            _imposto.COFINS = _cofins;

            det.imposto = _imposto;
            // The det list holds only this one item.
            _det.Add(det);
            
            nInfNFe.det = _det;

            // The total group takes the ICMSTot filled in whichever regime branch ran.
            var _total = new Domain.Entities.NFe.Informacoes.Total.total
            {
                ICMSTot = _icmsTot
            };

            nInfNFe.total = _total;

            var infAdic = new Domain.Entities.NFe.Informacoes.Observacoes.infAdic();
            // The note's complementary information becomes infCpl unchanged.
            infAdic.infCpl = notaFiscal.ntf_infcomplementar;
            nInfNFe.infAdic = infAdic;

            // The payment group is added only for service version ve400, built by GetPagamentoNfe
            // with a null argument.
            if (_versaoServico == VersaoServico.ve400)
            {
                nInfNFe.pag = GetPagamentoNfe(null);
            }

            nNfe.infNFe = nInfNFe;

            // Signing needs the fully built infNFe, because any change after this point would not
            // be covered by the signature.
            ExtNFe.Assina(nNfe, ConfigCertificado);

            //Obtem as informacoes da string de Nfe
            ExtNFe.ObterXmlString(nNfe);

            // The signed note is the only entry in the batch list.
            lstNfe.Add(nNfe);

            //Enviei para SEFAZ

            var ret = servico.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Assincrono, lstNfe, false);

            // The batch return is kept because it is the method's result on every path and
            // supplies cStat when no protocol exists.
            var retornoNFeStr = ret.Retorno;

            nfeProc nfe = null;

            // An asynchronous batch can come back without a protocol. In that case the protocol is
            // fetched by access key, which has none either while the batch is still being processed.
            if (retornoNFeStr.protNFe.Count > 0)
            {

                // When the batch already carries protocols, only the first one is used, which fits
                // a batch holding this one note.
                nfe = new nfeProc()
                {
                    NFe = nNfe,
                    protNFe = retornoNFeStr.protNFe[0], //protocolo de envio desserializado em protNFe
                    versao = retornoNFeStr.versao
                };
            }
            else
            {
                // The NF-e Id is "NFe" followed by the access key, so removing the first three
                // characters leaves the key that the protocol query needs.
                var retornoNfeConsulta = servico.NfeConsultaProtocolo(nNfe.infNFe.Id.Substring(3));

                nfe = new nfeProc()
                {
                    NFe = nNfe,
                    protNFe = retornoNfeConsulta.Retorno.protNFe, //protocolo de envio desserializado em protNFe
                    versao = retornoNfeConsulta.Retorno.versao
                };

            }
            // With no protocol yet, the note keeps its own key and the batch status and stays
            // Emitindo, with no XML stored, so it can be queried again.
            if (nfe.protNFe == null)
            {
                // The key here comes from the note's own Id, since no protocol exists yet to
                // supply one.
                notaFiscal.SetNtf_chaveNfe(nNfe.infNFe.Id.Substring(3));
                notaFiscal.SetNtf_cstat(retornoNFeStr.cStat);
                notaFiscal.SetNtf_status((int)StatusNFe.Emitindo);
                notaFiscalRepositorio.Editar(notaFiscal);
                notaFiscalRepositorio.Commit();
                return retornoNFeStr;
            }
            // With a protocol, the key, protocol number and cStat come from it. cStat then picks
            // the status: 100 gives Autorizada, 110 Denegada, 142 Emitindo, 135 Cancelada, and any
            // other value Rejeitada.
            notaFiscal.SetNtf_chaveNfe(nfe.protNFe.infProt.chNFe);
            notaFiscal.SetNtf_protocolonfe(nfe.protNFe.infProt.nProt);
            notaFiscal.SetNtf_cstat(nfe.protNFe.infProt.cStat);
            //Altera a nota
            if (nfe.protNFe.infProt.cStat == 100)
            {
                // For example, cStat 100 lands here and marks the note as Autorizada.
                notaFiscal.SetNtf_status((int)Domain.Enuns.StatusNFe.Autorizada);
            }
            else if (nfe.protNFe.infProt.cStat == 110)
            {
                notaFiscal.SetNtf_status((int)Domain.Enuns.StatusNFe.Denegada);
            }
            else if (nfe.protNFe.infProt.cStat == 142)
            {
                // A cStat of 142 keeps the note in Emitindo, the same status used when no protocol
                // came back at all.
                notaFiscal.SetNtf_status((int)StatusNFe.Emitindo);
            }
            else if (nfe.protNFe.infProt.cStat == 135)
            {
                notaFiscal.SetNtf_status((int)Domain.Enuns.StatusNFe.Cancelada);
            }
            else
            {
                // Every cStat not listed above, such as a rejection code, marks the note as
                // Rejeitada.
                notaFiscal.SetNtf_status((int)Domain.Enuns.StatusNFe.Rejeitada);
            }

            // The note is committed before the XML is stored, so a failure while storing the XML
            // still leaves the new status saved.
            notaFiscalRepositorio.Editar(notaFiscal);
            notaFiscalRepositorio.Commit();

            // The stored XML is the nfeProc, meaning the signed note together with its protocol,
            // serialized as one document.
            string strXml = FuncoesXml.ClasseParaXmlString<nfeProc>(nfe);

            XmlNfe xmlNfe = new XmlNfe();
            // The stored XML is keyed by the key from the protocol, the same value written to the
            // note at the start of this block.
            xmlNfe.chaveNfe = nfe.protNFe.infProt.chNFe;
            xmlNfe.xmlDistribuicaoNfe = strXml;

            // The XML goes to MongoDB through its own repository, not through _contexto, so it is
            // not part of the earlier commit.
            var nossoMongoDb = new MongoDbRepository<XmlNfe>();
            nossoMongoDb.Incluir(xmlNfe);

            // The batch return comes back unchanged, even when the protocol that set the status
            // came from the follow-up query.
            return retornoNFeStr;
        }

        #endregion
    }
}
