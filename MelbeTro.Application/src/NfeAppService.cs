/*
 * Builds an NF-e web-service configuration for a local and uses it to drive the ServicosNFe agent
 * for service status, document download, recipient manifestation, NSU-based monitoring,
 * environment lookup and number inutilization. ConfiguracaoServicoNFe is the shared entry point:
 * it swaps a distribution-center local for the non-distribution local with the same company and
 * CNPJ, and falls back to the company's matrix configuration when the local has no usable
 * certificate. Responses are written to relational repositories, and downloaded XML goes to a
 * MongoDB store. Apart from ConfiguracaoServicoNFe, which reads through _contexto, the methods
 * that touch the database open their own MelbeTroContext instances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Entities;

using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;

using MelbeTro.Agents;
using MelbeTro.Agents.NFe;

using MelbeTro.Domain.Services.CertificadoDigital;
using MelbeTro.Domain.Services.NFe;

using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;


using MelbeTro.Domain.Entities.NFe.Informacoes.Total;

using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities.NFe.Servicos.DistribuicaoDFe;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;
using System.Xml;
using MongoDB.Bson;
using MelbeTro.Helpers;
using System.Web.Hosting;
using MelbeTro.Domain.Entities.NFe.Servicos.Inutilizacao;
using MelbeTro.Domain.DTO.NFe;
using MelbeTro.Agents.NFe.Retorno;
using System.Net.Http;
using MelbeTro.Domain.Interfaces.Application;

using System.Xml.Serialization;
using Newtonsoft.Json;
using MelbeTro.Domain.Services;


namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {
        /// <summary>
        /// Context used by ConfiguracaoServicoNFe for its local and configuration lookups; the
        /// constructor guarantees it is never null.
        /// </summary>
        private MelbeTroContext _contexto;

        EstadoIBGE estadoIbge;
        /// <summary>
        /// Version given to the status, authorization, authorization-return and download services
        /// in ConfiguracaoServicoNFe; the other services get fixed versions there.
        /// </summary>
        private VersaoServico _versaoServico = VersaoServico.ve400;
        /// <summary>
        /// Resolves a local's state from its lcd_id, giving the code used for cUF and the sigla
        /// sent with distribution queries.
        /// </summary>
        private LogradouroCidadeAppService _logradouroCidadeService = new LogradouroCidadeAppService();
        private NormaTecnicaSefazAppService _normaTecnicaService = new NormaTecnicaSefazAppService();

        private ICMSTot _icmsTot = new ICMSTot();
        private ISSQNtot _issqnTot = new ISSQNtot();
        private retTrib _retTrib = new retTrib();
        private ide _ide = new ide();

        private RetencaoDTO _valoreRetencao = new RetencaoDTO();

        /// <summary>
        /// When no context is passed, a new MelbeTroContext is created, so the caller can either
        /// share its unit of work or let the service own one.
        /// </summary>
        public NfeAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Resolves the effective local, picks its LocalConfigNFe or the matrix's, and copies
        /// certificate, environment, emission type, model and service versions into a
        /// ConfiguracaoServico. Example: local 7 is a distribution center of company 3 with CNPJ X
        /// and local 5 has the same company and CNPJ but is not a distribution center, so
        /// everything below runs for local 5. Throws when neither the local nor the company's
        /// matrix has a configuration with a certificate.
        /// </summary>
        public ConfiguracaoServico ConfiguracaoServicoNFe(long localId, int modeloDocumento = 55, bool enviarParaAmbienteNacional = false)
        {
            RepositoryBase<Local> _localBaseRepository = new RepositoryBase<Local>(_contexto);


            if (_localBaseRepository.BuscarPorId(localId).loc_centrodistribuicao)
            {
                long codEmpresa = _localBaseRepository.BuscarPorId(localId).emp_id;
                string cnpj = _localBaseRepository.BuscarPorId(localId).loc_cnpj.Numero;

                // The redirect needs a non-distribution local with the same emp_id and CNPJ to
                // exist; its loc_id replaces localId for the rest of the method.
                var LocalMatriz = _localBaseRepository.Buscar(c => c.emp_id == codEmpresa && c.loc_cnpj.Numero.Equals(cnpj) && !c.loc_centrodistribuicao);

                localId = LocalMatriz.loc_id;
            }




            LocalRepository _localRepository;
            LocalConfigNFeRepository _localConfigNFe;

            _localRepository = new LocalRepository(_contexto);
            _localConfigNFe = new LocalConfigNFeRepository(_contexto);

            var local = _localRepository.BuscarPorId(localId);
            var localConfig = _localConfigNFe.Buscar(c => c.loc_id == localId);

            // A matrix local without its own configuration has nothing to fall back to, so it
            // fails here; other locals go on to the matrix fallback below.
            if (localConfig == null && local.loc_matriz)
            {
                throw new Exception("Você não possui os parametros de emissor de NF-e configurados para este local");
            }
            // A configuration row without a stored certificate counts as missing and also triggers
            // the matrix fallback.
            if (localConfig == null || localConfig.lcn_certificadoa1 == null)
            {
                var localMatriz = _localRepository.Buscar(l => l.emp_id == local.emp_id && l.loc_matriz == true);
                if (localMatriz == null)
                {
                    throw new Exception("Você não possui os parametros de emissor de NF-e configurados para este local");
                }
                localConfig = _localConfigNFe.Buscar(c => c.loc_id == localMatriz.loc_id);
                if (localConfig == null || localConfig.lcn_certificadoa1 == null)
                {
                    throw new Exception("Você não possui os parametros de emissor de NF-e configurados para este local");
                }
            }


            // The state comes from the resolved local even when the certificate and environment
            // come from the matrix's configuration.
            var estado = _logradouroCidadeService.RetornaEstado(local.lcd_id);

            ConfiguracaoCertificado _configuracaoCertificado = new ConfiguracaoCertificado();
            _configuracaoCertificado.tipoStore = TipoStore.From;
            _configuracaoCertificado.tipoDestinoCertificado = TipoDestinoCertificado.Ernvio;
            _configuracaoCertificado.tipoCertificado = Domain.Enuns.Cobranca.TipoCertificado.A3;

            // Certificate content and password come from whichever configuration was chosen above,
            // possibly the matrix's.
            _configuracaoCertificado.arquivo = localConfig.lcn_certificadoa1;
            _configuracaoCertificado.senha = localConfig.lcn_senhacertificado;

            var configuracaoServicoNFe = new ConfiguracaoServico(_configuracaoCertificado);

            configuracaoServicoNFe.Certificado = _configuracaoCertificado;
            // When enviarParaAmbienteNacional is set, cUF is EstadoIBGE.AN regardless of the
            // local's state; otherwise est_codigocno is parsed by Enum.Parse, which accepts a
            // member name or a numeric string and throws if it matches neither.
            configuracaoServicoNFe.cUF = enviarParaAmbienteNacional ? EstadoIBGE.AN : (EstadoIBGE)System.Enum.Parse(typeof(EstadoIBGE), estado.est_codigocno);
            configuracaoServicoNFe.tpAmb = (TipoAmbiente)localConfig.lcn_ambienteemissao;
            // The configured emission type can be overridden only by the local's own SVC
            // contingency types.
            configuracaoServicoNFe.tpEmis = (TipoEmissao)localConfig.lcn_tipoemissao;
            if (local.loc_tipoemissao == TipoEmissao.ContingenciaSVCRS || local.loc_tipoemissao == TipoEmissao.ContingenciaSVCAN)
                configuracaoServicoNFe.tpEmis = local.loc_tipoemissao;

            // For model 65 any non-Normal type, including the SVC overrides just applied, becomes
            // ContingenciaOffLine; for example a local set to ContingenciaSVCAN emitting model 65
            // ends up offline.
            if (configuracaoServicoNFe.tpEmis != TipoEmissao.Normal && modeloDocumento == 65) //NFC-e
                configuracaoServicoNFe.tpEmis = TipoEmissao.ContingenciaOffLine;

            configuracaoServicoNFe.ModeloDocumento = (ModeloDocumentoNFe)modeloDocumento;

            // Only a local whose number passes CNPJ validation gets its tax regime cast to
            // TipoDeEmissoraNFe; any other number gets 0.
            if (Domain.Funcoes.Validador.ValidarCnpj(local.loc_cnpj.Numero))
                configuracaoServicoNFe.TipoDeEmissora = (TipoDeEmissoraNFe)Convert.ToInt32(local.loc_regimetributario);
            else
                configuracaoServicoNFe.TipoDeEmissora = 0;

            configuracaoServicoNFe.VersaoNfeStatusServico = _versaoServico;
            configuracaoServicoNFe.VersaoNFeRetAutorizacao = _versaoServico;
            configuracaoServicoNFe.VersaoNFeAutorizacao = _versaoServico;
            configuracaoServicoNFe.VersaoNfeDownloadNF = _versaoServico;
            configuracaoServicoNFe.VersaoRecepcaoEvento = VersaoServico.ve400;

            configuracaoServicoNFe.VersaoNfeConsultaProtocolo = VersaoServico.ve400;
            configuracaoServicoNFe.VersaoNfeInutilizacao = VersaoServico.ve400;
            configuracaoServicoNFe.VersaoNFeDistribuicaoDFe = VersaoServico.ve100;
            configuracaoServicoNFe.VersaoNfeCartaCorrecao = VersaoServico.ve100;
            configuracaoServicoNFe.VersaoNfeConsultaCadastro = VersaoServico.ve100;
            configuracaoServicoNFe.DiretorioSchemas = AppDomain.CurrentDomain.BaseDirectory + @"XsdNFe";
            configuracaoServicoNFe.TimeOut = 40000;
            // The CT-e OS authorization version is set only for locals in coexistence mode and is
            // otherwise left as ConfiguracaoServico's default.
            if (local.loc_ModoCoexistencia)
                configuracaoServicoNFe.VersaoNFeCTeOSAutorizacao = VersaoServico.ve400;
            return configuracaoServicoNFe;
        }


        /// <summary>
        /// Builds the configuration for the local and model and returns the agent's status
        /// response, boxed as object.
        /// </summary>
        public object StatusServico(long localId, int modeloDocumento = 55)
        {



            var config = ConfiguracaoServicoNFe(localId, modeloDocumento);
            var agente = new ServicosNFe(config);

            return agente.NfeStatusServico().Retorno;
        }

        /// <summary>
        /// Fetches a single NF-e by key from the distribution service and stores its full XML in
        /// MongoDB. If the key is already stored, it returns true without calling the service.
        /// Otherwise it queries through the national environment using the given local's CNPJ and
        /// state sigla; any cStat other than 138 throws with cStat and xMotivo.
        /// </summary>
        public bool DownloadNFe(long localId, string chaveNfe)
        {
            MelbeTroContext contexto2 = new MelbeTroContext();
            LocalRepository localRepository = new LocalRepository(contexto2);
            MongoDbRepository<XmlNfe> xmlNfeMongo = new MongoDbRepository<XmlNfe>();


            // DefaultIfEmpty().FirstOrDefault() yields null when the key is not stored, which is
            // what selects the download branch.
            XmlNfe xmlExistente = xmlNfeMongo.BuscarPor(x => x.chaveNfe == chaveNfe).DefaultIfEmpty().FirstOrDefault();

            if (xmlExistente == null)
            {
                var config = ConfiguracaoServicoNFe(localId, 55, true);

                ServicosNFe agente = new ServicosNFe(config);

                Local localDestinatario = localRepository.BuscarPorId(localId);
                var estado = _logradouroCidadeService.RetornaEstado(localDestinatario.lcd_id);
                // estado?.est_sigla sends null when the local's state is not found instead of
                // throwing.
                retDistDFeInt retorno = agente.NfeDistDFeInteresse(localDestinatario.loc_cnpj.Numero, "0", "0", chaveNfe, estado?.est_sigla).Retorno;

                if (retorno.cStat == 138)
                {
                    if (retorno.loteDistDFeInt != null)
                    {
                        for (int i = 0; i < retorno.loteDistDFeInt.Length; i++)
                        {
                            // Each lot entry is Base64 text of compressed XML; it is decoded,
                            // unzipped and trimmed so that leading whitespace does not defeat the
                            // StartsWith checks below.
                            string compactada = NFeHelper.Unzip(Convert.FromBase64String(retorno.loteDistDFeInt[i].Value));
                            compactada = compactada.Trim();
                            string chaveSchema = string.Empty;
                            // Summaries and events are only parsed into their classes to read the
                            // key; only a full nfeProc document is persisted.
                            if (compactada.StartsWith("<resNFe"))
                            {
                                resNFe resumoNFe = FuncoesXml.XmlStringParaClasse<resNFe>(compactada);
                                chaveSchema = resumoNFe.chNFe;
                            }
                            else if (compactada.StartsWith("<procEventoNFe"))
                            {
                                procEventoNFe procEvento = FuncoesXml.XmlStringParaClasse<procEventoNFe>(compactada);
                                chaveSchema = procEvento.retEvento.infEvento.chNFe;
                            }
                            else if (compactada.StartsWith("<resEvento"))
                            {
                                resEvento resumoEvento = FuncoesXml.XmlStringParaClasse<resEvento>(compactada);
                                chaveSchema = resumoEvento.chNFe;
                            }
                            else if (compactada.StartsWith("<nfeProc"))
                            {
                                // The record is stored under the requested key rather than a key
                                // read from the document.
                                xmlExistente = new XmlNfe();
                                xmlExistente.chaveNfe = chaveNfe;
                                xmlExistente.xmlDistribuicaoNfe = compactada;
                                xmlNfeMongo.Incluir(xmlExistente);
                            }
                        }
                    }
                    // Returns true on cStat 138 even when the lot held no nfeProc and nothing was
                    // stored.
                    return true;
                }
                else
                    throw new Exception($"{retorno.cStat} - {retorno.xMotivo}");

            }

            return true;
        }

        /// <summary>
        /// Sends one of four recipient manifestation events through the national environment and
        /// records an EventosNfe when it is accepted. The justification is kept only for
        /// OperacaoNaoRealizada. The raw retEnvEvento is returned whether or not the event was
        /// accepted.
        /// </summary>
        public object ManifestarNFe(long localId, TipoManifesto tipoManifesto, string chaveNFe, string justificativa = null)
        {
            MelbeTroContext contexto = new MelbeTroContext();
            LocalRepository localRepository = new LocalRepository(contexto);
            EventosNfeRepository eventosNfeRepository = new EventosNfeRepository(contexto);
            var local = localRepository.BuscarPorId(localId);

            var configuracaoServicoNFe = ConfiguracaoServicoNFe(localId, 55, true);
            configuracaoServicoNFe.VersaoRecepcaoEvento = VersaoServico.ve400;

            ServicosNFe servicosNFe = new ServicosNFe(configuracaoServicoNFe);

            retEnvEvento retornoEnvioEvento = new retEnvEvento();

            // Captured before sending, so the stored event date is the request time; the SEFAZ
            // registration time is stored separately from dhRegEvento.
            DateTime data = DateTime.Now;

            if (tipoManifesto != TipoManifesto.OperacaoNaoRealizada)
                justificativa = null;

            switch (tipoManifesto)
            {
                case TipoManifesto.CienciaEmissao: retornoEnvioEvento = servicosNFe.RecepcaoEventoCienciaOperacao(1, 1, chaveNFe, local.loc_cnpj.Numero).Retorno; break;
                case TipoManifesto.ConfirmacaoOperacao: retornoEnvioEvento = servicosNFe.RecepcaoEventoConfirmacaoOperacao(1, 1, chaveNFe, local.loc_cnpj.Numero).Retorno; break;
                case TipoManifesto.DesconhecimentoOperacao: retornoEnvioEvento = servicosNFe.RecepcaoEventoDesconhecimentoOperacao(1, 1, chaveNFe, local.loc_cnpj.Numero).Retorno; break;
                case TipoManifesto.OperacaoNaoRealizada: retornoEnvioEvento = servicosNFe.RecepcaoEventoOperacaoNaoRealizada(1, 1, chaveNFe, justificativa, local.loc_cnpj.Numero).Retorno; break;
            }

            // The && short-circuits, so retEvento[0] is read only after the lot returns 128; the
            // event is saved only when its first result is 135.
            if (retornoEnvioEvento.cStat == 128 && retornoEnvioEvento.retEvento[0].infEvento.cStat == 135)
            {
                EventosNfe evento = new EventosNfe(chaveNFe
                    , TipoRecepcaoEvento.ManifestacaoDestinatario
                    , data
                    , 1
                    , justificativa
                    , Convert.ToDateTime(retornoEnvioEvento.retEvento[0].infEvento.dhRegEvento)
                    , retornoEnvioEvento.retEvento[0].infEvento.nProt);

                // Inserted and committed immediately through this method's own context.
                eventosNfeRepository.Inserir(evento);
                eventosNfeRepository.Commit();
            }
            return retornoEnvioEvento;
        }

        /// <summary>
        /// Runs Monitoramento for every LocalConfigNFe row; exceptions are swallowed per local so
        /// one failing local does not stop the rest.
        /// </summary>
        public void MonitoramentoNfe()
        {
            MelbeTroContext contexto2 = new MelbeTroContext();
            LocalConfigNFeRepository localConfigRepository = new LocalConfigNFeRepository(contexto2);

            var listaConfig = localConfigRepository.ListarTodos();
            foreach (var config in listaConfig)
            {
                try
                {
                    Monitoramento(config.loc_id);
                }
                catch { }
            }
        }

        /// <summary>
        /// Walks the distribution feed from the last stored NSU for the local's environment,
        /// production or homologation, where an empty value means 0. It stores new resNFe summaries
        /// as NfeDestinada, updates the situation of known ones from procEventoNFe entries, and
        /// finally writes the reached NSU back to the same environment field. Reads the local's own
        /// configuration row, with no matrix fallback.
        /// </summary>
        public object Monitoramento(long localId)
        {
            MelbeTroContext contexto = new MelbeTroContext();
            LocalRepository localRepository = new LocalRepository(contexto);
            var agente = new ServicosNFe(ConfiguracaoServicoNFe(localId, (int)ModeloDocumentoNFe.NFe));
            NfeDestinadaRepository nfeDestinadaRepository = new NfeDestinadaRepository(contexto);
            LocalConfigNFeRepository localConfigRepository = new LocalConfigNFeRepository(contexto);

            retDistDFeInt retorno = new retDistDFeInt();
            Local localDestinatario = localRepository.BuscarPorId(localId);

            LocalConfigNFe localConfig = localConfigRepository.Buscar(c => c.loc_id == localId);

            long ultimoNSU = 0;
            if (localConfig.lcn_ambienteemissao == (int)TipoAmbiente.taProducao)
            {
                if (!string.IsNullOrEmpty(localConfig.lcn_monitoramentonsuproducao))
                    ultimoNSU = Convert.ToInt64(localConfig.lcn_monitoramentonsuproducao);
            }
            else
            {
                if (!string.IsNullOrEmpty(localConfig.lcn_monitoramentonsuhomologacao))
                    ultimoNSU = Convert.ToInt64(localConfig.lcn_monitoramentonsuhomologacao);
            }

            // Starting the bound one above the stored NSU guarantees at least one request.
            long ultNSU = ultimoNSU + 1;
            while (ultimoNSU < ultNSU)
            {

                // The NSU is zero-padded to 15 digits, for example 120 becomes "000000000000120".
                retorno = agente.NfeDistribuicaoDFe(localDestinatario.loc_cnpj.Numero, ultimoNSU.ToString("D15")).Retorno;

                // Both bounds come from the response, so the loop stops once ultNSU reaches
                // maxNSU; for example ultNSU 150 with maxNSU 200 asks again from 150, and 200 with
                // 200 ends the loop. long.Parse throws on a missing or non-numeric value.
                ultimoNSU = long.Parse(retorno.ultNSU);
                ultNSU = long.Parse(retorno.maxNSU);

                // Documents are handled only on cStat 138 with a lot present; the NSU bounds are
                // updated from every response either way.
                if (retorno.cStat == 138 && retorno.loteDistDFeInt != null)
                {
                    List<string> lsChaveNfeDest = new List<string>();
                    foreach (loteDistDFeInt registro in retorno.loteDistDFeInt)
                    {
                        // The schema prefix before the first underscore is upper-cased, so
                        // "resNFe_v1.01.xsd" gives "RESNFE".
                        string schema = registro.schema.Split('_')[0].ToUpper();
                        if (registro.schema.Split('_')[0].ToUpper() == "RESNFE")
                        {
                            NfeDestinada nfeDest = new NfeDestinada(
                                localId
                                , localConfig.lcn_ambienteemissao
                                , registro
                                , schema);
                            // A summary is inserted only when its key is neither in the database
                            // nor already seen in this lot; Commit runs right after each new key.
                            if (nfeDestinadaRepository.Buscar(n => n.nfd_chavenfe == nfeDest.nfd_chavenfe) == null)
                            {
                                string chavePortoLista = lsChaveNfeDest.Where(campo => campo == nfeDest.nfd_chavenfe).DefaultIfEmpty().First();
                                if (string.IsNullOrEmpty(chavePortoLista))
                                    nfeDestinadaRepository.Inserir(nfeDest);
                                lsChaveNfeDest.Add(nfeDest.nfd_chavenfe);
                                nfeDestinadaRepository.Commit();
                            }
                        }
                        // An event entry is turned into an NfeDestinada only to read its key and
                        // new situation; events for keys not yet stored are ignored.
                        if (registro.schema.Split('_')[0].ToUpper() == "PROCEVENTONFE")
                        {
                            NfeDestinada nfeDest = new NfeDestinada(
                                localId
                                , localConfig.lcn_ambienteemissao
                                , registro
                                , schema);
                            // The existing row is loaded, edited and committed through a new
                            // context, separate from nfeDestinadaRepository.
                            NfeDestinadaRepository _nfeDestinadaRepository = new NfeDestinadaRepository(new MelbeTroContext());
                            NfeDestinada nfeBanco = _nfeDestinadaRepository.Buscar(n => n.nfd_chavenfe == nfeDest.nfd_chavenfe);
                            if (nfeBanco != null)
                            {
                                nfeBanco.SetNfd_SituacaoNfe(nfeDest.nfd_situacaonfe);
                                _nfeDestinadaRepository.Editar(nfeBanco);
                                _nfeDestinadaRepository.Commit();
                            }

                        }
                    }
                }
            }
            // The configuration is reloaded by lcn_id, and the field matching its environment
            // receives the last ultimoNSU returned by the service.
            localConfig = localConfigRepository.BuscarPorId(localConfig.lcn_id);
            if (localConfig.lcn_ambienteemissao == (int)TipoAmbiente.taProducao)
            {
                localConfig.SetLcn_MonitoramentoNsuProducao(ultimoNSU);
            }
            else
            {
                localConfig.SetLcn_MonitoramentoNsuHomologacao(ultimoNSU);
            }
            localConfigRepository.Editar(localConfig);
            localConfigRepository.Commit();
            // The lot is cleared so the returned object carries only status and NSU data, not the
            // documents.
            retorno.loteDistDFeInt = null;

            return retorno;


        }

        /// <summary>
        /// Returns the local's lcn_ambienteemissao, boxed as object. A distribution-center local is
        /// first swapped for the non-distribution local with the same CNPJ in the given
        /// codigoEmpresa, which is used instead of the local's own emp_id.
        /// </summary>
        public object VerificarAmbiente(long codigoEmpresa, long localId)
        {



            RepositoryBase<Local> _localBaseRepository = new RepositoryBase<Local>(new MelbeTroContext());


            if (_localBaseRepository.BuscarPorId(localId).loc_centrodistribuicao)
            {
                string cnpj = _localBaseRepository.BuscarPorId(localId).loc_cnpj.Numero;

                localId = _localBaseRepository.Buscar(c => c.emp_id == codigoEmpresa && c.loc_cnpj.Numero.Equals(cnpj) && !c.loc_centrodistribuicao).loc_id;
            }


            LocalConfigNfeAppService _localConfigNfeAppService = new LocalConfigNfeAppService();

            return _localConfigNfeAppService.RetornaConfiguracaoNfe(localId).lcn_ambienteemissao;
        }

        /// <summary>
        /// Sends one inutilization request per DTO and returns each response in order. The model
        /// comes from the series of localCentral matching the DTO's ser_id, and the year is the
        /// last two digits of the current year, taken once before the loop. Accepted ranges are
        /// saved as InutilizacaoNfe and marked on NotaFiscal; for cStat 563 only the NotaFiscal
        /// rows are marked. Both repositories commit once, after every request has been processed.
        /// </summary>
        public List<retInutNFe> InutilizarNumeracao(long localId, long usuarioId, List<InutilizacaoNFeDTO> dadosInutilizacao)
        {
            MelbeTroContext contexto2 = new MelbeTroContext();
            LocalRepository localRepository = new LocalRepository(contexto2);
            List<retInutNFe> retornoLote = new List<retInutNFe>();
            Local localCentral = localRepository.BuscarPorId(localId);
            InutilizacaoNfeRepository nfeInutilizacaoRepository = new InutilizacaoNfeRepository(contexto2);
            NotaFiscalRepository nfeRepository = new NotaFiscalRepository(contexto2);
            SerieFiscalRepository serieFiscalRepository = new SerieFiscalRepository(contexto2);
            DateTime data = DateTime.Now;
            int ano_InutNfe = Convert.ToInt32(data.ToString("yy"));
            foreach (var solicitacaoInutilizacao in dadosInutilizacao)
            {
                // An empty justification is replaced by a fixed default text before sending.
                if (string.IsNullOrEmpty(solicitacaoInutilizacao.justificativa))
                    solicitacaoInutilizacao.justificativa = "Solicitada a inutilização dos números dos documentos eletrônicos da respectiva série fiscal pois a numeração não foi utilizada por motivo de rejeição ou falha no processo de emissão do sistema.";
                SerieFiscal serieFiscal = serieFiscalRepository.Buscar(s => s.loc_id == localCentral.loc_id && s.ser_id == solicitacaoInutilizacao.ser_id);
                ModeloDocumentoNFe modeloDocumento = (ModeloDocumentoNFe)Convert.ToInt32(serieFiscal.mdf_id);
                // Configuration and agent are rebuilt for each request because the model can
                // differ between series.
                var config = ConfiguracaoServicoNFe(localId, (int)modeloDocumento);
                var agente = new ServicosNFe(config);

                RepositoryBase<Local> _localBaseRepository = new RepositoryBase<Local>(new MelbeTroContext());

                Local localAtual = _localBaseRepository.BuscarPorId(localId);


                // The redirect happens after the agent is built and changes localId for the rest
                // of the loop; the CNPJ and series lookup keep using localCentral, while the
                // stored record and the UPDATE use the redirected id.
                if (localAtual.loc_centrodistribuicao)
                {
                    string cnpj = _localBaseRepository.BuscarPorId(localId).loc_cnpj.Numero;

                    localId = _localBaseRepository.Buscar(c => c.emp_id == localAtual.emp_id && c.loc_cnpj.Numero.Equals(cnpj) && !c.loc_centrodistribuicao).loc_id;
                }

                // Refreshed for each request so every stored record gets its own timestamp.
                data = DateTime.Now;
                var retorno = agente.NfeInutilizacao(
                        localCentral.loc_cnpj.Numero
                        , ano_InutNfe
                        , modeloDocumento
                        , serieFiscal.ser_numero
                        , solicitacaoInutilizacao.numeroInicial
                        , solicitacaoInutilizacao.numeroFinal
                        , solicitacaoInutilizacao.justificativa);
                retornoLote.Add(retorno.Retorno);

                if (retorno.Retorno.infInut.cStat == 102 || retorno.Retorno.infInut.cStat == 135 || retorno.Retorno.infInut.cStat == 206)
                {
                    XmlDocument xmlInutilizacao = new XmlDocument();
                    xmlInutilizacao.LoadXml(retorno.RetornoCompletoStr);
                    // The full response XML is stored as bytes in Encoding.Default.
                    var xmldados = Encoding.Default.GetBytes(xmlInutilizacao.OuterXml);

                    InutilizacaoNfe nfeInutilizada = new InutilizacaoNfe(localId, usuarioId, config.tpAmb, serieFiscal.ser_numero, (int)modeloDocumento, solicitacaoInutilizacao.numeroInicial, solicitacaoInutilizacao.numeroFinal, solicitacaoInutilizacao.justificativa, retorno.Retorno.infInut.nProt, xmldados, data);
                    nfeInutilizacaoRepository.Inserir(nfeInutilizada);
                    // BETWEEN includes both ends, so the range 10 to 12 marks notes 10, 11 and 12
                    // for this local, series and environment.
                    nfeRepository.ExecutarSql($"UPDATE NotaFiscal SET ntf_nroinutilizadosefaz = true WHERE loc_id = {localId} AND ser_id = {serieFiscal.ser_id} AND ntf_ambiente = {(int)config.tpAmb} AND ntf_numero BETWEEN {solicitacaoInutilizacao.numeroInicial} AND {solicitacaoInutilizacao.numeroFinal}", null);
                }
                else if (retorno.Retorno.infInut.cStat == 563)
                {
                    nfeRepository.ExecutarSql($"UPDATE NotaFiscal SET ntf_nroinutilizadosefaz = true WHERE loc_id = {localId} AND ser_id = {serieFiscal.ser_id} AND ntf_ambiente = {(int)config.tpAmb} AND ntf_numero BETWEEN {solicitacaoInutilizacao.numeroInicial} AND {solicitacaoInutilizacao.numeroFinal}", null);
                }
            }
            nfeInutilizacaoRepository.Commit();
            nfeRepository.Commit();
            return retornoLote;
        }
    }
}
