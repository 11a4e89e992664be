/*
 * Keeps the sale in progress as one NFe object graph whose parts are also held in fields, so
 * subclasses can change _ide, _icmsTot, _transp and the det and pag lists and _nfe sees it. The
 * constructor reads this PDV's series, store, company and NF-e settings from the local database,
 * then starts an empty sale from them; IniciaVenda needs that data first. At the end of a sale
 * GravaNotaBancoLocal stores the note, its items, Simples Nacional ICMS rows, payments, cash
 * movements or installments, advances the series number and queues the note for the ERP.
 * Operations a document type does not offer throw NotSupportedException, and EmitirDocumentoFiscal
 * picks the subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    /// <summary>
    /// O documento fiscal da venda em curso (NFC-e, NF-e ou DAV-LS): a nota sendo montada item a item, os dados
    /// deste PDV e a gravação da nota emitida no banco local. Cada tipo de documento implementa as operações.
    /// </summary>
    public partial class DocumentoFiscal
    {
        /// <summary>
        /// _nfe wraps _infNFe, which holds _ide, _icmsTot and _transp by reference; assigning a new
        /// object to one of these fields without setting it in _infNFe leaves the note unchanged.
        /// </summary>
        protected NFe _nfe;
        protected infNFe _infNFe;
        protected ide _ide;
        protected det _det;
        protected prod _prod;
        protected ICMSTot _icmsTot;
        protected ISSQNtot _issqnTot;
        protected retTrib _retTrib;
        protected transp _transp;
        protected infNFeSupl _infNFeSupl;
        protected retEnviNFe _enviNFe;
        protected TributacaoPisCofins _pisCofins;
        protected CfopCupomFiscal _cfopCupom;
        /// <summary>
        /// The version feeds infNFe.versao, the dest constructor and the authorization services in
        /// ConfiguracaoServicoNFe.
        /// </summary>
        protected VersaoServico _versaoServico = VersaoServico.ve400;
        protected IntegraPagto _integraPagto;
        protected bool _usaTEF;
        /// <summary>
        /// Reset to 0 by IniciaVenda at the start of every sale.
        /// </summary>
        protected decimal valorTroco;
        protected Pdv pdv;
        protected SerieFiscal serie;
        protected TefAppService tefAppService = new TefAppService();
        protected PdvAppService pdvAppService = new PdvAppService();
        protected IQueryable<Pdv> pdvLista;
        protected LocaisEmpresa local;
        protected Empresa empresa;
        protected LocalConfigNFe configNfe;
        protected Cliente cliente;
        protected IcmsOrigemDestino icms;
        protected EstadoIBGE estadoIbge;
        protected IbptAppService ibptAppService = new IbptAppService();

        protected RepositorioBase<SerieFiscal> _repositorioSerie = new RepositorioBase<SerieFiscal>(new BancoDados());
        protected RepositorioBase<CfopCupomFiscal> _repositorioCfopCupomFiscal = new RepositorioBase<CfopCupomFiscal>(new BancoDados());
        protected RepositorioBase<Produto> _repositorioProduto = new RepositorioBase<Produto>(new BancoDados());
        protected RepositorioBase<Cliente> _repositorioCliente = new RepositorioBase<Cliente>(new BancoDados());
        protected RepositorioBase<IcmsOrigemDestino> _repositorioIcms = new RepositorioBase<IcmsOrigemDestino>(new BancoDados());
        protected RepositorioBase<TributacaoPisCofins> _repositorioPisCofins = new RepositorioBase<TributacaoPisCofins>(new BancoDados());
        protected RepositorioBase<CestNcm> _repositorioCestNcm = new RepositorioBase<CestNcm>(new BancoDados());
        protected RepositorioBase<Pdv> _pdvRepositoy = new RepositorioBase<Pdv>(new BancoDados());
        protected RepositorioBase<LocaisEmpresa> _localRepository = new RepositorioBase<LocaisEmpresa>(new BancoDados());
        protected RepositorioBase<Empresa> _empresaRepository = new RepositorioBase<Empresa>(new BancoDados());
        protected RepositorioBase<LocalConfigNFe> _localConfigRepository = new RepositorioBase<LocalConfigNFe>(new BancoDados());

        /// <summary>
        /// Order matters: IniciaVenda reads local, empresa and configNfe, which BuscarDadosPdv must
        /// fill first.
        /// </summary>
        public DocumentoFiscal()
        {
            BuscarDadosPdv();
            IniciaVenda(null, null);
        }

        /// <summary>
        /// Only the first PDV row is used; with none, serie, local, empresa and configNfe stay
        /// null, IniciaVenda builds an empty ide with no emitter and ConfiguracaoServicoNFe throws.
        /// </summary>
        protected void BuscarDadosPdv()
        {
            pdv = _pdvRepositoy.ListarTodos().FirstOrDefault();
            if (pdv == null)
                return;
            serie = _repositorioSerie.Buscar(s => s.ser_id == pdv.ser_id);
            local = _localRepository.BuscarPorId(pdv.loc_id);
            empresa = _empresaRepository.BuscarPorId(pdv.emp_id);
            configNfe = _localConfigRepository.Buscar(c => c.loc_id == pdv.loc_id);
        }

        /// <summary>
        /// Começa uma venda nova: nota vazia, sem itens nem pagamentos, com o destinatário quando informado.
        /// </summary>
        protected void IniciaVenda(string cpfCnpj, string nomeCliente)
        {
            // O cabeçalho e o emitente vêm da loja deste PDV (Local, LocalConfigNFe); série, número, modelo e data, da venda.
            var homologacao = configNfe?.lcn_ambienteemissao != (int)TipoAmbiente.taProducao;
            // homologacao is true unless configNfe says production, so a missing config means
            // homologation. cNF is a random number from 0 to 99,999,999 padded to eight digits,
            // for example 4217 becomes 00004217.
            _ide = local == null ? new ide() : new ide
            {
                cUF = EnumHelper.ToEnum<EstadoIBGE>(local.loc_uf), cNF = new Random().Next(100000000).ToString("D8"), natOp = "VENDA", tpNF = TipoNFe.tnSaida,
                idDest = DestinoOperacao.doInterna, cMunFG = local.loc_cidibge, tpEmis = TipoEmissao.Normal, tpAmb = homologacao ? TipoAmbiente.taHomologacao : TipoAmbiente.taProducao,
                finNFe = FinalidadeNfe.NFeNormal, indFinal = ConsumidorFinal.cfConsumidorFinal, indPres = PresencaComprador.Presencial,
                indIntermed = IndicadorIntermediador.indSemIntermediador, procEmi = ProcessoEmissao.AplicativoContribuinte, verProc = "MelbeTro"
            };
            // Every per-sale field is reset so that a restarted sale never keeps ISSQN,
            // supplement, authorization reply, TEF data or change from the previous one.
            _icmsTot = new ICMSTot();
            _issqnTot = null;
            _retTrib = null;
            _transp = new transp();
            _infNFeSupl = null;
            _enviNFe = null;
            _integraPagto = null;
            _usaTEF = false;
            valorTroco = 0;
            // CRT falls back to 1 without a company; in homologation xNome is replaced by the
            // fixed warning text; xFant prefers the store's fantasy name; fone stays null when the
            // phone digits do not parse as a long, for example an empty phone.
            _infNFe = new infNFe
            {
                versao = Domain.Services.NFe.Auxiliar.VersaoServicoParaString(_versaoServico),
                ide = _ide,
                emit = local == null ? null : new Domain.Entities.NFe.Informacoes.Emitente.emit
                {
                    CNPJ = local.loc_cnpj, IE = local.loc_inscricaoestadual, CRT = (CRT)(empresa?.emp_regimetributario ?? 1),
                    xNome = homologacao ? "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL" : TextoHelper.RemoverAcentos(empresa?.emp_razaosocial),
                    xFant = TextoHelper.RemoverAcentos(string.IsNullOrEmpty(local.loc_nomefantasia) ? empresa?.emp_nomefantasia : local.loc_nomefantasia),
                    enderEmit = new Domain.Entities.NFe.Informacoes.Emitente.enderEmit
                    {
                        xLgr = TextoHelper.RemoverAcentos(local.loc_logradouro), nro = local.loc_numeroestabelecimento, xCpl = TextoHelper.RemoverAcentos(local.loc_complemento),
                        xBairro = TextoHelper.RemoverAcentos(local.loc_bairro), cMun = local.loc_cidibge, xMun = TextoHelper.RemoverAcentos(local.loc_cidade), UF = local.loc_uf,
                        CEP = local.loc_cep, cPais = 1058, xPais = "BRASIL", fone = long.TryParse(TextoHelper.RetornaNumeros(local.loc_telefone), out var fone) ? fone : (long?)null
                    }
                },
                det = new List<det>(),
                total = new total { ICMSTot = _icmsTot },
                transp = _transp,
                pag = new pag { detPag = new List<detPag>() }
            };

            // Only the digits count: an 11-digit result fills CPF, 14 digits fill CNPJ, and any
            // other non-empty length still creates dest with neither; empty or null input leaves
            // no destinatário.
            var documento = TextoHelper.RetornaNumeros(cpfCnpj);
            if (!string.IsNullOrEmpty(documento))
                _infNFe.dest = new Domain.Entities.NFe.Informacoes.Destinatario.dest(_versaoServico)
                {
                    CPF = documento.Length == 11 ? documento : null,
                    CNPJ = documento.Length == 14 ? documento : null,
                    xNome = nomeCliente
                };

            // _nfe is built last so it wraps the infNFe just created.
            _nfe = new NFe { infNFe = _infNFe };
        }

        /// <summary>
        /// Grava no banco local a nota emitida (ou em contingência), os seus itens e as formas de pagamento.
        /// </summary>
        protected RetornoGravarNotaFiscalDTO GravaNotaBancoLocal(NFe nfe, retEnviNFe retorno, List<dynamic> formasPagamento, int? vendedorId,
            bool contingencia, decimal troco, bool emitirDocFiscal, int? idCliente, string nomeCliente)
        {
            var ide = nfe.infNFe.ide;
            // Only the first protNFe of the reply is used; with no reply, as in contingency,
            // nProt, cStat and xMotivo are stored as null.
            var protocolo = retorno?.protNFe?.FirstOrDefault()?.infProt;
            var cliente = idCliente.HasValue ? _repositorioCliente.BuscarPorId(idCliente) : null;
            var vendedor = vendedorId.HasValue ? new RepositorioBase<Vendedor>(new BancoDados()).Buscar(v => v.ven_id == vendedorId) : null;
            var dest = nfe.infNFe.dest;

            // The destinatário's name wins, and nomeCliente is used only when dest or its xNome is
            // null; the total stored is ICMSTot.vNF.
            var notaFiscal = new NotaFiscal(cliente?.Id, cliente?.pes_id, vendedor?.ven_id, serie?.ser_id, ide.serie, (int)ide.tpAmb,
                contingencia ? 5 : 1, Convert.ToDateTime(ide.dhEmi), DateTime.Now, 0, ide.nNF, DFeHelper.ExtrairChaveAcesso(nfe.infNFe.Id), 1, contingencia ? 9 : 1,
                dest?.CPF ?? dest?.CNPJ, dest?.idEstrangeiro, dest?.xNome ?? nomeCliente, dest?.enderDest?.xLgr, dest?.enderDest?.nro, dest?.enderDest?.xBairro,
                null, dest?.enderDest?.xMun, dest?.enderDest?.UF.ToString(), dest?.enderDest?.CEP, null, 9, null, nfe.infNFe.infAdic?.infCpl,
                ((int)ide.mod).ToString(), 1, protocolo?.nProt, 0, nfe.infNFe.total.ICMSTot.vNF, emitirDocFiscal, protocolo?.cStat, protocolo?.xMotivo);

            // The record returned by Incluir supplies the Id that items, payments, cash movements
            // and the sync entry all point to.
            notaFiscal = new RepositorioBase<NotaFiscal>(new BancoDados()).Incluir(notaFiscal);

            var repositorioItem = new RepositorioBase<NotaFiscalItem>(new BancoDados());
            foreach (var item in nfe.infNFe.det)
            {
                // Null freight, insurance and other charges are stored as 0, while vDesc stays
                // nullable.
                var itemNota = repositorioItem.Incluir(new NotaFiscalItem
                {
                    NotaFiscalId = (long)notaFiscal.Id,
                    pro_id = item.prod.pro_id,
                    prg_id = item.prod.ProdutoGradeId,
                    nfi_numeroitem = item.nItem,
                    nfi_ean = item.prod.cEAN,
                    nfi_ncm = item.prod.NCM,
                    nfi_cfop = item.prod.CFOP.ToString(),
                    nfi_unidademedida = item.prod.uCom,
                    nfi_qtde = item.prod.qCom,
                    nfi_valorunitario = item.prod.vUnCom,
                    nfi_valordesconto = item.prod.vDesc,
                    nfi_valorfrete = item.prod.vFrete ?? 0, nfi_valorseguro = item.prod.vSeg ?? 0, nfi_valoroutros = item.prod.vOutro ?? 0,
                    nfi_compoevalornota = true,
                    nfi_informacaoadicional = item.infAdProd
                });
                // O CSOSN do item, que a devolução (listarNotaFiscalDevolucao) leva para a sua nota.
                if (item.imposto?.ICMS?.TipoICMS is Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual.ICMSSimplesNacional simples)
                    new RepositorioBase<NfItemIcmsSimples>(new BancoDados()).Incluir(new NfItemIcmsSimples(itemNota.Id, (int)simples.orig, ((int)simples.CSOSN).ToString()));
            }

            // Cada forma de pagamento da página ({ formaPagamento, condicaoPagamento, valorPago, ... }) vira a linha da nota;
            // o troco fica com o dinheiro. O que entra no caixa (os tipos que o recebimento de parcela também lança no caixa)
            // gera o movimento da venda, e o crediário as suas parcelas: o cancelamento estorna ambos pela nota.
            var pagamentos = new List<dynamic>();
            // All the change goes to the first cash payment. Example: change 5 with card 30 then
            // cash 20 gives the card no change, the cash 5, and a cash movement of 20 - 5 = 15; a
            // later cash payment gets none.
            var trocoRestante = troco;
            // Each element is cast to IDictionary<string, object>, so any other element type
            // throws InvalidCastException.
            foreach (IDictionary<string, object> forma in formasPagamento)
            {
                var dadosForma = Valor(forma, "formaPagamento") as IDictionary<string, object>;
                var condicao = Valor(forma, "condicaoPagamento") as IDictionary<string, object>;
                // An entry without formaPagamento is skipped entirely: no payment row, no cash
                // movement, no installments.
                if (dadosForma == null)
                    continue;
                var tipoPagamento = Convert.ToInt32(Valor(dadosForma, "fpg_tipopagamento"));
                decimal? trocoForma = tipoPagamento == (int)Domain.Enuns.FormaPagamento.Dinheiro && trocoRestante > 0 ? trocoRestante : (decimal?)null;
                trocoRestante -= trocoForma ?? 0;

                dynamic pagamento = new System.Dynamic.ExpandoObject();
                pagamento.fpg_id = Valor(dadosForma, "fpg_id");
                pagamento.fpg_descricao = Valor(dadosForma, "fpg_descricao");
                pagamento.cpg_id = Valor(condicao, "cpg_id");
                pagamento.cpg_descricao = Valor(condicao, "cpg_descricao");
                pagamento.nfp_valor = Convert.ToDecimal(Valor(forma, "valorPago"));
                pagamento.nfp_valortroco = trocoForma;
                pagamento.codigoValePresente = Valor(forma, "codigoValePresente");
                pagamento.integrapgto = Valor(forma, "integrapgto");
                pagamento.recebimentoCartao = Valor(forma, "recebimentoCartao");
                pagamento.parcelas = Valor(forma, "parcelas");
                pagamentos.Add(pagamento);

                // Types that enter the cash register book the paid value minus its change on the
                // open cash control; any other type creates installments only when it has parcelas
                // and a client was found, serialized to JSON.
                if (MovimentoCaixaAppService.TipoPagamentoEntraNoCaixa(tipoPagamento))
                    new MovimentoCaixaAppService().Incluir(new
                    {
                        mvx_datahoramovimento = DateTime.Now, ctx_id = new ControleCaixaAppService().ListaControleCaixaAberto(),
                        mvx_operacaomovimento = (int)Data.Local.Enum.OperacaoMovimentoCaixa.Venda, mvx_tipomovimento = (int)Data.Local.Enum.TipoMovimentoCaixa.Entrada,
                        mvx_valormovimento = (decimal)pagamento.nfp_valor - (trocoForma ?? 0), notaFiscalId = notaFiscal.Id, prc_id = (int?)null,
                        fpg_id = (long?)Convert.ToInt64(pagamento.fpg_id), cpg_id = pagamento.cpg_id == null ? null : (long?)Convert.ToInt64(pagamento.cpg_id),
                        ntf_id = (long?)null, id_valepresente = (int?)null, mvx_observacao = "Venda nº " + ide.nNF
                    });
                else if (pagamento.parcelas != null && cliente != null)
                    new ContaPagarReceberAppService().Incluir(cliente.Id.Value, ide.nNF, notaFiscal.Id,
                        new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(pagamento.parcelas));
            }
            // The payment rows are written together after the loop, once all change has been
            // shared out.
            new NotaFiscalFormaPgtoAppService().Incluir((int)notaFiscal.Id, pagamentos);

            // The series' last number moves only when the note used this PDV's series number.
            if (ide.serie == serie?.ser_numero && serie != null)
            {
                serie.ser_ultimonumemitido = ide.nNF;
                _repositorioSerie.Editar(serie);
            }

            // A venda sobe ao ERP pela fila (entidade NotaFiscal, rota NotaFiscal/Incluir): a nota como gravada aqui, já emitida
            // pelo PDV (emitirNfe falso), com o destinatário, os itens e os pagamentos; a resposta dá à nota local o ntf_id do ERP.
            long idNota = (long)notaFiscal.Id;
            var conteudo = Newtonsoft.Json.Linq.JObject.FromObject(notaFiscal);
            conteudo["emitirNfe"] = false;
            conteudo["dadosDestinatario"] = Newtonsoft.Json.Linq.JObject.FromObject(new { pes_id = new { pes_id = notaFiscal.pes_id, pef_cpf = cliente?.pef_cpf, pej_cnpj = cliente?.pej_cnpj } });
            conteudo["itens"] = Newtonsoft.Json.Linq.JArray.FromObject(repositorioItem.Consultar(i => i.NotaFiscalId == idNota).ToList());
            conteudo["formasPagamento"] = Newtonsoft.Json.Linq.JArray.FromObject(pagamentos);
            // The entry carries route, method, JSON body, entity, local id and ntf_id as the key
            // the reply fills.
            var envio = new SincronizacaoDadosPendentes("NotaFiscal/Incluir", "POST", conteudo.ToString(), "NotaFiscal", idNota, "ntf_id");
            var sincronizaDados = new SincronizaDadosAppService();
            // Stored first, then sent at once by the Id it received.
            sincronizaDados.Incluir(envio);
            sincronizaDados.Enviar(envio.Id);

            return new RetornoGravarNotaFiscalDTO(true, notaFiscal.Id);
        }

        /// <summary>
        /// A null dictionary or a missing key gives null, so a payment without condicaoPagamento
        /// still goes through.
        /// </summary>
        private static object Valor(IDictionary<string, object> dados, string chave)
        {
            object valor = null;
            dados?.TryGetValue(chave, out valor);
            return valor;
        }

        /// <summary>
        /// Manda ao ERP (fila de sincronização, rota Nfe/IncluirXmlBaseDados) o XML da nota com a chave gravada no banco local.
        /// </summary>
        protected void montaJSONNFCeParaSincronizarMelbeTro(NotaFiscal notaFiscal, retEnviNFe retorno, infNFe infNFe)
        {
            // The XML is built only from the given infNFe in a new NFe.
            new NotaFiscalAppService().EnviarApi(new Domain.DTO.NFe.IncluirXmlNfeDTO
            {
                chaveNfe = notaFiscal.ntf_chavenfe,
                xmlDistribuicaoNfe = Domain.Services.FuncoesXml.ClasseParaXmlString(new NFe { infNFe = infNFe })
            });
        }

        /// <summary>
        /// The base class offers no sale flow; each document type overrides this and the other
        /// operations below it offers.
        /// </summary>
        public virtual string FinalizaVenda(bool emitirDocFiscal, dynamic dadosFormaPagamento, string cpfCnpj = null, string nomeCliente = null, int? vendedorId = null, string idEstrangeiro = null, int? idCliente = null, string observacao = null, bool nfeContingenciaAPI = false, string emailEnvioNota = null, bool? ignorarDadosClienteDfe = null, dynamic dadosCliente = null, bool emitirNfeTipo2 = false)
        {
            throw NaoSuportado();
        }

        public virtual string CancelarVenda(string chave, string protocolo, string justificativa) { throw NaoSuportado(); }
        public virtual string ReenviarNfce(string chave) { throw NaoSuportado(); }
        public virtual string FinalizaDevolucao(int idNotaFiscal, string chaveReferenciada) { throw NaoSuportado(); }
        public virtual ResultadoOperacao AdicionaItem(Dictionary<string, object> dadosItem) { throw NaoSuportado(); }
        public virtual bool EditarItem(int numeroItem, Dictionary<string, object> dadosItem) { throw NaoSuportado(); }
        public virtual bool RemoverItem(int indiceItem) { throw NaoSuportado(); }
        public virtual bool RemoverItens() { throw NaoSuportado(); }
        public virtual bool AplicaDescontoVenda(string desconto) { throw NaoSuportado(); }
        public virtual bool AplicarFormaPagamentoDTO(DadosFormaPagamentoDTO dadosFormaPagamento) { throw NaoSuportado(); }
        public virtual bool AplicarFormaPagamento(string dadosFormaPagamento) { throw NaoSuportado(); }
        public virtual bool RemoverFormaPagamento(int indicePagamento) { throw NaoSuportado(); }
        public virtual bool AlteraValorPagamento(object novoValorPagamento, int indicePagamento) { throw NaoSuportado(); }
        /// <summary>
        /// No document type is claimed unless a subclass says so.
        /// </summary>
        public virtual bool TipoDocFiscal(TipoDocumentoFiscal documento) { return false; }
        /// <summary>
        /// Both counts read the lists IniciaVenda created, so they are valid from the constructor
        /// on.
        /// </summary>
        public virtual int QuantidadeItensCupom() { return _infNFe.det.Count; }
        public virtual int QuantidadeFormasPagamentoCupom() { return _infNFe.pag.detPag.Count; }
        /// <summary>
        /// Cancelling restarts the sale, dropping items, payments and the destinatário.
        /// </summary>
        public virtual bool CancelarEmissaoCupom() { IniciaVenda(null, null); return true; }
        public virtual string EnviarTransformarNFCeComoDavLS(string chave) { throw NaoSuportado(); }
        public virtual void EnviarNfceEmContingencia(string chave) { throw NaoSuportado(); }

        /// <summary>
        /// The message names the concrete class through GetType().Name, for example
        /// DocumentoFiscalNfce.
        /// </summary>
        private NotSupportedException NaoSuportado()
        {
            return new NotSupportedException("Operação não disponível para o documento fiscal " + GetType().Name + ".");
        }
    }

    /// <summary>
    /// Escolhe o documento fiscal pelo tipo (NFC-e ou ECF) e atende por ele.
    /// </summary>
    public class EmitirDocumentoFiscal
    {
        private readonly DocumentoFiscal _documento;

        /// <summary>
        /// ECF builds DocumentoFiscalECF and every other value DocumentoFiscalNfce; either way the
        /// base constructor reads the local database.
        /// </summary>
        public EmitirDocumentoFiscal(TipoDocumentoFiscal tipo)
        {
            _documento = tipo == TipoDocumentoFiscal.ECF ? (DocumentoFiscal)new DocumentoFiscalECF() : new DocumentoFiscalNfce();
        }

        /// <summary>
        /// Forwards to the chosen document, whose base version throws NotSupportedException unless
        /// the subclass overrides it.
        /// </summary>
        public void EnviarNfceEmContingencia(string chave)
        {
            _documento.EnviarNfceEmContingencia(chave);
        }
    }
}
