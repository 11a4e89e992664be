/*
 * Runs PIX charges end to end against a local HTTP server that answers at the homologation base
 * URL configured for bank 041, using the real factory, OAuth service and token cache. The
 * constructor seeds company 9651 with a bank account, a web-service integration holding client
 * credentials and a generated PFX certificate, and a PIX payment form tied to that account. Each
 * test starts the server with the credentials it accepts, drives the charge and checks the status
 * the server reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using MelbeTro.Application;
using MelbeTro.Application.Cobranca;
using MelbeTro.Application.Cobranca.Auth;
using MelbeTro.Application.Cobranca.Bancos;
using MelbeTro.Application.Cobranca.Provedor;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Enuns.Cobranca;
using MelbeTro.Domain.Interfaces.Application.Cobranca;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using MelbeTro.Tests.Sefaz;
using PixBancoServer;
using Xunit;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>
    /// Cobrança PIX até o banco: PixAppService com a estratégia do Banrisul, como o host web a entrega, falando com o
    /// stand-in da API Pix no endereço de homologação de EmissorSettings/Bancos/041.json.
    /// </summary>
    [Collection("BancoDados")]
    public class PixBancoTests
    {
        /// <summary>
        /// Read from the same bank configuration the application uses, so the server listens
        /// exactly where the charges are sent.
        /// </summary>
        private readonly string urlBase = new BancoServicoConfig("041", TipoAmbiente.taHomologacao).GetPix().BaseUrl;
        /// <summary>
        /// One factory per test instance, built with a single strategy object and its own token
        /// cache.
        /// </summary>
        private readonly BancoEmissorFactory fabrica = new BancoEmissorFactory(new IServicoPixStrategy[] { new BanrisulPixService(new OAuth2Service(new OAuthTokenCache()), new BacenPixProvider()) });

        public PixBancoTests()
        {
            EmpresaTeste.Criar(9651);
            // The placeholders take today's date ({0}), the integration type ({1}), the PIX
            // payment type ({2}) and the PFX ({3}). "on conflict do nothing" lets every test's
            // constructor rerun the inserts without failing on rows already there.
            EmpresaTeste.Sql(@"
insert into banco (ban_id, ban_digitoverificador, ban_descricao, ban_emiteboleto) values ('041', '8', 'BANRISUL', true) on conflict do nothing;
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (2, 'BANCO', 2) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, ban_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values
  (9651, 9651, 9651, '041', 2, 'BANRISUL', true, {0}, '') on conflict do nothing;
insert into integracaobanco (int_id, ctc_id, int_clienteid, int_clientesecret, int_datainclusao, int_appkey, int_tipointegracao, int_certificadoa1, int_senhacertificado, int_chavepixemissor)
  values (9651, 9651, 'cliente9651', 'segredo', {0}, 'appkey', {1}, {3}, '1234', '12345678000195') on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, ctc_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9651, 9651, 9651, 'PIX', true, false, {2}, false, false, 0, false, false, 51) on conflict do nothing;",
                    DateTime.Today, (int)IntegracaoBancoTipo.WEBSERVICE, (int)MelbeTro.Domain.Enuns.FormaPagamento.Pix, SefazFixture.CriarPfx("CN=EMPRESA TESTE PIX"));
        }

        [Fact]
        public void CobrancaGeradaNoBancoEConsultadaDepoisDePagaFicaConcluida()
        {
            using (var banco = new ServidorPixBanco(urlBase, new Dictionary<string, string> { { "cliente9651", "segredo" } }))
            {
                banco.Iniciar();

                var gerada = new PixAppService(null, fabrica).GerarPix(9651, 9651, new CobrancaPixCommand { Valor = 25.5m, Descricao = "Pedido 51", IdFormaPagamento = 9651 }).Result;
                Assert.Equal((int)StatusPixCobranca.Ativa, gerada.pxc_statuspix);
                Assert.StartsWith("000201010212", gerada.pxc_pixcopiacola);

                // Payment is made straight on the server's pagar route with the txid, outside the
                // application. Its JSON reply carries the endToEndId that the later query must
                // bring back.
                var pagamento = JObject.Parse(new WebClient().UploadString(urlBase + "pagar/" + gerada.pxc_txid, ""));
                // A fresh PixAppService, so the Concluida status and endToEndId must come from
                // querying by pxc_id.
                var consultada = new PixAppService(null, fabrica).ConsultarPix(9651, gerada.pxc_id).Result;
                Assert.Equal((int)StatusPixCobranca.Concluida, consultada.pxc_statuspix);
                Assert.Equal((string)pagamento["endToEndId"], consultada.pxc_pixendtoendid);
            }
        }

        [Fact]
        public void CobrancaVaiComAsCredenciaisDaSuaEmpresaMesmoQueOutraConfigureOMesmoBanco()
        {
            using (var banco = new ServidorPixBanco(urlBase, new Dictionary<string, string> { { "cliente9651", "segredo" } }))
            {
                banco.Iniciar();
                // Built from company 9651's own settings and then given credentials the server
                // does not accept, acting as another company configured on the same bank.
                var daOutraEmpresa = new PixAppService().ConfiguracaoServico(9651, 9651);
                daOutraEmpresa.ConfiguraOAuth("cliente9652", "outro", "cob.write");

                var daEmpresa = fabrica.CriarBancoEmissorPix("041");
                daEmpresa.Configurar(new PixAppService().ConfiguracaoServico(9651, 9651));
                // The order matters. If this later Configurar on an emissor from the same factory
                // overwrote daEmpresa's credentials, the server would reject cliente9652 and the
                // charge below would not come back ATIVA.
                fabrica.CriarBancoEmissorPix("041").Configurar(daOutraEmpresa);

                Assert.Equal("ATIVA", daEmpresa.GerarPixAsync(new CobrancaPixCommand { Valor = 10m, Descricao = "Pedido 52", IdFormaPagamento = 9651 }).Result.status);
            }
        }
    }
}
