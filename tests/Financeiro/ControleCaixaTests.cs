/*
 * Exercises the cash register session of a PDV for company 9604: opening a session, finding the
 * open one, closing it with a rounded shortage, and printing the closing report. The constructor
 * registers PDV 9604 in local 9604. The report test adds a second PDV tied to a cash account, plus
 * movements in two accounts. Sessions are opened and closed through ControleCaixaAppService, and
 * the report is read as a PDF with iTextSharp.
 */
using System;
using System.Text;
using iTextSharp.text.pdf;
using MelbeTro.Application;
using MelbeTro.Domain.DTO;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Abertura e fechamento do caixa de um PDV (ControleCaixaAppService).</summary>
    [Collection("BancoDados")]
    public class ControleCaixaTests
    {
        public ControleCaixaTests()
        {
            EmpresaTeste.Criar(9604);
            // PDV 9604 is created without a ctc_id, unlike PDV 9614 in the report test, which is
            // tied to a cash account.
            EmpresaTeste.Sql(@"
insert into pdv (pdv_id, loc_id, usu_id, pdv_configuracao, pdv_registro, pdv_dataregistro, pdv_ativado, pdv_nomecomputador, pdv_ipredelocal, pdv_cpu, pdv_ram, pdv_disco, pdv_resolucaotela, pdv_sistemaoperacional, pdv_nroprevenda, pdv_nrocondicional, pdv_nropedido, pdv_nroorcamento)
  values (9604, 9604, 9604, 0, 'REG9604', {0}, true, 'CAIXA1', '127.0.0.1', 'x', 4096, 500, '1024x768', 'LINUX', 0, 0, 0, 0) on conflict do nothing;", DateTime.Now);
        }

        [Fact]
        public void CaixaAbertoFicaPendenteAteOFechamentoComAQuebraArredondada()
        {
            var servico = new ControleCaixaAppService();
            // Opens a session with 100 in the drawer; the returned DTO carries the new ctx_id that
            // the later calls use.
            var abertura = servico.RealizarAbertura(9604, new ControleCaixaDTO { pdv_id = 9604, usu_id = 9604, ctx_datahoraabertura = DateTime.UtcNow, ctx_valorabertura = 100m });
            // While the session is open, it is the one ListaControleCaixaAberto returns for this
            // PDV.
            Assert.Equal(abertura.ctx_id, servico.ListaControleCaixaAberto(9604, 9604).ctx_id);

            // Closes with 250 counted and a shortage of -1.004, one decimal place more than money
            // uses.
            var fechamento = servico.RealizarFechamento(9604, new ControleCaixaDTO { ctx_id = abertura.ctx_id, pdv_id = 9604, usu_id = 9604, ctx_valorfechamento = 250m, ctx_quebracaixa = -1.004m });

            // The stored shortage is rounded to two decimal places, so -1.004 becomes -1.00.
            Assert.Equal(-1.00m, fechamento.ctx_quebracaixa);
            // Once closed, no open session remains, so the lookup returns null rather than the
            // closed session.
            Assert.Null(servico.ListaControleCaixaAberto(9604, 9604));
            // Um PDV de outro local não fecha o caixa.
            Assert.ThrowsAny<Exception>(() => servico.RealizarFechamento(9601, new ControleCaixaDTO { ctx_id = abertura.ctx_id, pdv_id = 9604 }));
        }

        [Fact]
        public void RelatorioDoCaixaListaSoOsRecebimentosDaContaDoCaixa()
        {
            EmpresaTeste.Pessoa(9604, 960401, "CLIENTE");
            // The local gets a phone number, and two current accounts are created: CAIXA 9604,
            // with a zero balance at yesterday's closing, and BANCO 9614. PDV 9614 is tied to
            // CAIXA through ctc_id. Installment 960401 of 65 is received as an inflow into CAIXA,
            // and 960402 of 700 is recorded as an outflow of BANCO, both five minutes ago.
            EmpresaTeste.Sql(@"
update local set loc_telefone = '1133334444' where loc_id = 9604;
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9604, 9604, 9604, 1, 'CAIXA', true, {1}, ''), (9614, 9604, 9604, 1, 'BANCO', true, {1}, '') on conflict do nothing;
insert into saldoscontacorrente (scc_id, ctc_id, scc_datahora, scc_saldo) values (9604, 9604, {1}, 0) on conflict do nothing;
insert into pdv (pdv_id, loc_id, usu_id, ctc_id, pdv_configuracao, pdv_registro, pdv_dataregistro, pdv_ativado, pdv_nomecomputador, pdv_ipredelocal, pdv_cpu, pdv_ram, pdv_disco, pdv_resolucaotela, pdv_sistemaoperacional, pdv_nroprevenda, pdv_nrocondicional, pdv_nropedido, pdv_nroorcamento)
  values (9614, 9604, 9604, 9604, 0, 'REG9614', {0}, true, 'CAIXA2', '127.0.0.1', 'x', 4096, 500, '1024x768', 'LINUX', 0, 0, 0, 0) on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9604, 9604, 'DINHEIRO', true, false, 1, false, false, 0, false, false, 1) on conflict do nothing;
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values (9604, 9604, 960401, 2, 1, {0}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values (960401, 9604, 1, 65, {0}, 1, false), (960402, 9604, 2, 700, {0}, 1, false) on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, prc_id, fpg_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa) values
  (960401, 9604, 9604, 960401, 9604, {0}, 65, 2, false, false, false), (960402, 9614, 9604, 960402, 9604, {0}, 700, 1, false, false, false) on conflict do nothing;", DateTime.Now.AddMinutes(-5), DateTime.Today.AddDays(-1));
            // Opened one hour ago on PDV 9614, so the movements from five minutes ago fall after
            // the opening.
            var caixa = new ControleCaixaAppService().RealizarAbertura(9604, new ControleCaixaDTO { pdv_id = 9614, usu_id = 9604, ctx_datahoraabertura = DateTime.UtcNow.AddHours(-1), ctx_valorabertura = 0m });
            // Closing with 65 matches the single receipt into the PDV's cash account.
            new ControleCaixaAppService().RealizarFechamento(9604, new ControleCaixaDTO { ctx_id = caixa.ctx_id, pdv_id = 9614, usu_id = 9604, ctx_valorfechamento = 65m, ctx_quebracaixa = 0m });

            // Imprimir returns the report bytes. The text is taken from the raw content stream of
            // page 1, decoded as ASCII.
            var texto = Encoding.ASCII.GetString(new PdfReader(new ControleCaixaAppService().Imprimir(caixa.ctx_id)).GetPageContent(1));

            Assert.Contains("R$ 65", texto);
            // 765 would appear if the 700 on BANCO were added to the 65 on CAIXA; only the account
            // tied to the PDV may count.
            Assert.DoesNotContain("765", texto);
        }
    }
}
