/*
 * Checks the PIX setup without calling the bank: ConfiguracaoServico finds the bank integration
 * through the payment form's account, and BacenPixProvider builds the charge body from that
 * configuration. The constructor runs before each test and seeds two companies and two 041
 * accounts. Form 9610 points to account 9610, which has an integration with a PIX key. Form 9611
 * points to account 9611, which has none. Both refusal cases depend on this data.
 */
using System;
using MelbeTro.Application;
using MelbeTro.Application.Cobranca.Provedor;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Enuns;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>
    /// Cobrança PIX até onde ela não depende do banco: a configuração montada da integração bancária da conta da forma de
    /// pagamento (PixAppService.ConfiguracaoServico) e a cobrança que a estratégia do banco envia (BacenPixProvider).
    /// </summary>
    [Collection("BancoDados")]
    public class PixTests
    {
        public PixTests()
        {
            EmpresaTeste.Criar(9610);
            EmpresaTeste.Criar(9620);
            // The '\x3082' certificate is only an opaque bytea value here; no request is signed in
            // this file.
            EmpresaTeste.Sql(@"
insert into banco (ban_id, ban_digitoverificador, ban_descricao, ban_emiteboleto) values ('041', '8', 'BANRISUL', true) on conflict do nothing;
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (2, 'BANCO', 2) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, ban_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values
  (9610, 9610, 9610, '041', 2, 'BANRISUL', true, {0}, ''), (9611, 9610, 9610, '041', 2, 'BANRISUL SEM PIX', true, {0}, '') on conflict do nothing;
insert into integracaobanco (int_id, ctc_id, int_clienteid, int_clientesecret, int_datainclusao, int_appkey, int_tipointegracao, int_certificadoa1, int_senhacertificado, int_chavepixemissor)
  values (9610, 9610, 'cliente', 'segredo', {0}, 'appkey', {1}, '\x3082', '1234', '12345678000195') on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, ctc_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9610, 9610, 9610, 'PIX', true, false, {2}, false, false, 0, false, false, 10), (9611, 9610, 9611, 'PIX', true, false, {2}, false, false, 0, false, false, 11) on conflict do nothing;",
                    DateTime.Today, (int)IntegracaoBancoTipo.WEBSERVICE, (int)MelbeTro.Domain.Enuns.FormaPagamento.Pix);
        }

        [Fact]
        public void CobrancaLevaAChavePixDaIntegracaoDaContaDaFormaDePagamento()
        {
            // The arguments are the logged company and the payment form; the form leads to account
            // 9610 and from there to its integracaobanco row.
            var config = new PixAppService().ConfiguracaoServico(9610, 9610);

            Assert.Equal("041", config.CodigoBanco);
            // BuildUrl joins the homologation base URL of bank 041 with the configured cobranca
            // path.
            Assert.Equal("http://127.0.0.1:8095/pix/homologacao/cob", config.BuildUrl(config.GetPix().CobrancaPath));
            var cobranca = new BacenPixProvider().GerarCobrancaPix(new CobrancaPixCommand { Valor = 99.9m, Descricao = "Pedido 12", IdFormaPagamento = 9610 }, config);
            // The charge key comes from int_chavepixemissor of the account's integration, not from
            // anything in the command.
            Assert.Equal("12345678000195", cobranca.chave);
            Assert.Equal(99.9m, cobranca.valor.original);

            // Company 9620 exists but does not own form 9610, so the ownership check fails before
            // any integration lookup.
            Assert.Equal("Forma de pagamento não pertence a empresa logada.", Assert.Throws<Exception>(() => new PixAppService().ConfiguracaoServico(9620, 9610)).Message);
            // Form 9611 belongs to company 9610, but account 9611 has no integracaobanco row,
            // which gives the second message.
            Assert.Equal("Não existe integração bancária do tipo PIX para esta forma de pagamento.", Assert.Throws<Exception>(() => new PixAppService().ConfiguracaoServico(9610, 9611)).Message);
        }
    }
}
