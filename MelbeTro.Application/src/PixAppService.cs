/*
 * Runs Pix charges for a company. It resolves the bank settings from a payment method, gets that
 * bank's strategy from the factory, configures it, calls the bank and stores the result through
 * the repository. GerarPix creates the record with Incluir. ConsultarPix and CancelarPix load a
 * stored charge, call the bank with its txid, and write back the bank's revision, status and first
 * payment through Alterar. Every bank call is preceded by ConfiguracaoServico, which also checks
 * that the payment method belongs to the given company.
 */
using MelbeTro.Application.Cobranca.Provedor;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Enuns.Cobranca;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Application.Cobranca;
using System;
using System.Linq;
using System.Threading.Tasks;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;
using ContaCorrente = MelbeTro.Domain.Entities.ContaCorrente;

namespace MelbeTro.Application
{
    public class PixAppService : IPixAppService
    {
        /// <summary>
        /// Shared by every repository these methods create, so Incluir and Alterar save through the
        /// same context. ConfiguracaoServico opens its own contexts instead.
        /// </summary>
        private MelbeTroContext _contexto;
        /// <summary>
        /// ConfiguracaoServico overwrites this with homologation before each configuration is
        /// built.
        /// </summary>
        private TipoAmbiente _tipoAmbiente = TipoAmbiente.taProducao;
        private readonly IBancoEmissorFactory _bancoEmissorFactory;

        public PixAppService(MelbeTroContext contexto = null, IBancoEmissorFactory bancoEmissorFactory = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
            // May stay null. GerarPix, ConsultarPix and CancelarPix all call it, so it must be
            // supplied for them to work.
            _bancoEmissorFactory = bancoEmissorFactory;
        }
        /// <summary>
        /// If the bank call throws, nothing is stored. On success the bank's reply is inserted as a
        /// new record.
        /// </summary>
        public async Task<PixCobranca> GerarPix(int codigoEmpresa, long codigoLocal, CobrancaPixCommand cob)
        {
            var configBanco = ConfiguracaoServico(codigoEmpresa, cob.IdFormaPagamento);
            // pegar o código do banco do cliente que contem o pix...(configbanco)..
            var estrategiaBanco = _bancoEmissorFactory.CriarBancoEmissorPix(configBanco.CodigoBanco);
            // The factory returns this request's own copy of the bank's strategy, and Configurar
            // loads this company's settings into it.
            estrategiaBanco.Configurar(configBanco);

            var retornoCobrancaPix = await estrategiaBanco.GerarPixAsync(cob).ConfigureAwait(false);

            // A new charge has no payment yet, so the end-to-end id is empty and the payment time
            // is null. A missing debtor leaves the CPF/CNPJ and the name null.
            return Incluir(codigoLocal, cob.IdFormaPagamento,
                retornoCobrancaPix.txid,
                retornoCobrancaPix.devedor?.cnpj,
                retornoCobrancaPix.devedor?.nome,
                retornoCobrancaPix.valor.original,
                retornoCobrancaPix.solicitacaoPagador,
                retornoCobrancaPix.revisao,
                (int)StatusPixCobrancaHelper.Parse(retornoCobrancaPix.status),
                "", null,
                retornoCobrancaPix.pixCopiaECola, retornoCobrancaPix.location);
        }
        /// <summary>
        /// Inserts and saves on the shared context, and returns the entity that was just saved.
        /// </summary>
        public PixCobranca Incluir(long codigoLocal, long idFormaPagamento, string txid, string cnpjCpfDevedor, string nomeDevedor, decimal valor, string solicitacaoPagador, int revisao, int statusPix, string pixEndToEndId, DateTime? pixHorario, string pixCopiaCola, string location)
        {
            var repPixCobranca = new PixCobrancaRepository(_contexto);
            var itemCad = new PixCobranca(codigoLocal, idFormaPagamento, txid, cnpjCpfDevedor, nomeDevedor, valor, solicitacaoPagador, revisao, statusPix, pixEndToEndId, pixHorario, pixCopiaCola, location);
            repPixCobranca.Inserir(itemCad);
            repPixCobranca.Salvar();
            return itemCad;
        }
        /// <summary>
        /// Only the status, revision, payment time and end-to-end id change; all other fields keep
        /// their stored values.
        /// </summary>
        public PixCobranca Alterar(long pxcId, int revisao, int statusPix, string pixEndToEndId, DateTime? pixHorario)
        {
            var repPixCobranca = new PixCobrancaRepository(_contexto);
            var itemCad = repPixCobranca.BuscarPorId(pxcId);
            itemCad.SetPxc_StatusPix(statusPix);
            itemCad.SetPxc_Revisao(revisao);
            itemCad.SetPxc_PixHorario(pixHorario);
            itemCad.SetPxc_PixEndToEndId(pixEndToEndId);
            repPixCobranca.Editar(itemCad);
            repPixCobranca.Commit();
            return itemCad;
        }
        public async Task<PixCobranca> ConsultarPix(int codigoEmpresa, long pxcId)
        {
            var repPixCobranca = new PixCobrancaRepository(_contexto);
            var pix = repPixCobranca.BuscarPorId(pxcId);
            if (pix == null)
            {
                throw new Exception("Cobrança Pix não encontrada.");
            }

            // The stored payment method id rebuilds the settings. This means a charge can only be
            // queried under the company that owns that payment method.
            var configBanco = ConfiguracaoServico(codigoEmpresa, pix.fpg_id);

            var estrategiaBanco = _bancoEmissorFactory.CriarBancoEmissorPix(configBanco.CodigoBanco);
            estrategiaBanco.Configurar(configBanco);

            var geraPix = await estrategiaBanco.ConsultarPixAsync(pix.pxc_txid).ConfigureAwait(false);
            // Only the first entry of the bank's pix list is used. If the list is null or empty,
            // both payment fields become null.
            return Alterar(pix.pxc_id, geraPix.revisao, (int)StatusPixCobrancaHelper.Parse(geraPix.status), geraPix.pix?.FirstOrDefault()?.endToEndId, geraPix.pix?.FirstOrDefault()?.horario);
        }
        /// <summary>
        /// Same flow as ConsultarPix, except that the bank call cancels the charge identified by
        /// the stored txid.
        /// </summary>
        public async Task<PixCobranca> CancelarPix(int codigoEmpresa, long pxcId)
        {
            var repPixCobranca = new PixCobrancaRepository(_contexto);
            var pix = repPixCobranca.BuscarPorId(pxcId);
            if (pix == null)
            {
                throw new Exception("Cobrança Pix não encontrada.");
            }

            var configBanco = ConfiguracaoServico(codigoEmpresa, pix.fpg_id);

            var estrategiaBanco = _bancoEmissorFactory.CriarBancoEmissorPix(configBanco.CodigoBanco);
            estrategiaBanco.Configurar(configBanco);

            var geraPix = await estrategiaBanco.CancelarPixAsync(pix.pxc_txid).ConfigureAwait(false);
            return Alterar(pix.pxc_id, geraPix.revisao, (int)StatusPixCobrancaHelper.Parse(geraPix.status), geraPix.pix?.FirstOrDefault()?.endToEndId, geraPix.pix?.FirstOrDefault()?.horario);
        }

        #region configurar Servicos

        /// <summary>
        /// Throws if the payment method does not exist, belongs to another company, or its account
        /// has no WEBSERVICE integration. Otherwise it returns a validated configuration built from
        /// that integration's credentials, Pix key and A1 certificate.
        /// </summary>
        public BancoServicoConfig ConfiguracaoServico(int CodigoEmpresa, long IdFormaPagamento)
        {
            // Each lookup here gets a fresh context, separate from _contexto.
            var repFormaPagamento = new RepositoryBase<FormaPagamento>(new MelbeTroContext());
            var formaPagamento = repFormaPagamento.Buscar(c => c.fpg_id == IdFormaPagamento);
            if (formaPagamento == null)
            {
                throw new Exception("Forma de pagamento não encontrada.");
            }
            if (formaPagamento.emp_id != CodigoEmpresa)
            {
                throw new Exception("Forma de pagamento não pertence a empresa logada.");
            }

            var repConta = new RepositoryBase<ContaCorrente>(new MelbeTroContext());
            var contaCorrente = repConta.Buscar(c => c.ctc_id == formaPagamento.ctc_id);
            // Loads the account's integrations so that the filter below can run over them.
            repConta.carregarDadosRelacionados(contaCorrente, "IntegracaoBanco");

            // The first integration of type WEBSERVICE is treated as the Pix integration.
            var integracaoBanco = contaCorrente.IntegracaoBanco.FirstOrDefault(i => i.int_tipointegracao == IntegracaoBancoTipo.WEBSERVICE);
            if (integracaoBanco == null)
            {
                throw new Exception("Não existe integração bancária do tipo PIX para esta forma de pagamento.");
            }
            _tipoAmbiente = TipoAmbiente.taHomologacao;

            // Always receives homologation, because the line above sets it unconditionally.
            var configBanco = new BancoServicoConfig(contaCorrente.ban_id, _tipoAmbiente, 60000);
            configBanco.ConfiguraOAuth(integracaoBanco.int_clienteid, integracaoBanco.int_clientesecret, "pix.read pix.write cob.read cob.write"); // esse escopo foi do manual da sicoob
            configBanco.ConfiguraPix(integracaoBanco.int_appkey, integracaoBanco.int_chavepixemissor);

            // The two URIs are the XML-DSig identifiers for RSA-SHA1 signatures and SHA-1 digests.
            configBanco.ConfiguraCertificadoA1ByteArray(integracaoBanco.int_certificadoa1, integracaoBanco.int_senhacertificado, "http://www.w3.org/2000/09/xmldsig#rsa-sha1", "http://www.w3.org/2000/09/xmldsig#sha1");

            configBanco.Validar();
            configBanco.ConfiguraArquivoEnvioRetorno(true, @"C:\Retorno\PIX");
            return configBanco;
        }

        #endregion
    }
}
