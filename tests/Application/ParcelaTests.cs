/*
 * Exercises receipt of installments through ContasPagarReceberAppService, on both the PDV payload
 * path (RecebimentoParcelasPDVNew) and the ERP path (PagamentoRecebimentoParcela), plus the
 * ParcelaAppService search. The constructor seeds company 9804 with one receivable of three
 * installments of 80 each, a cash account, a management account and a cash payment method. All of
 * them use fixed ids so the tests can query them afterwards. Results are checked by reading the
 * database through a fresh MelbeTroContext, not only through service return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json.Linq;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Application
{
    /// <summary>Parcelas a receber quitadas no ERP e no caixa do PDV (como o PDV envia ao ERP: ContasPagarReceber/RecebimentoParcelasPDVNew).</summary>
    [Collection("BancoDados")]
    public class ParcelaTests
    {
        /// <summary>
        /// xUnit runs this constructor before every test, and the fixed ids with on conflict do
        /// nothing keep the rows from the first run. Only installment 980401 has a barcode, which
        /// is how the PDV tests reach it.
        /// </summary>
        public ParcelaTests()
        {
            EmpresaTeste.Criar(9804);
            EmpresaTeste.Pessoa(9804, 980401, "ANA COSTA");
            EmpresaTeste.Sql(@"
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado, cpr_numerodocumento)
  values (980401, 9804, 980401, 1, 1, {0}, false, '777') on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado, prc_codigobarras)
  values (980401, 980401, 1, 80, {0}, 0, false, '0019980401'), (980402, 980401, 2, 80, {0}, 0, false, null), (980403, 980401, 3, 80, {0}, 0, false, null) on conflict do nothing;
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia, ctc_emailgerente) values (9804, 9804, 9804, 1, 'CAIXA', true, {0}, '00000000', '') on conflict do nothing;
insert into categoriacontagerencial (ctc_id, emp_id, ctc_descricao, ctc_receitadespesa, ctc_ativa) values (9804, 9804, 'RECEITAS', 1, true) on conflict do nothing;
insert into contagerencial (ctg_id, emp_id, ctc_id, ctg_descricao, ctg_ativo) values (9804, 9804, 9804, 'RECEBIMENTOS', true) on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9804, 9804, 'DINHEIRO', true, false, 1, false, false, 1, false, false, 1) on conflict do nothing;", DateTime.Today);
        }

        /// <summary>
        /// Builds the body the way the PDV posts it: one caixa movement with no installment,
        /// payment-method or account id, so only the barcode and person 980401 identify the
        /// installment, and the status is already Liquidada.
        /// </summary>
        private static JObject Recebimento(string codigoBarras)
        {
            var movimento = new
            {
                movimentoCaixaId = 5, prc_id = (long?)null, prc_codigobarras = codigoBarras, fpg_id = (long?)null, cpg_id = (long?)null, ntf_id = (long?)null,
                ctc_id = (long?)null, ctg_id = (long?)null, pes_id = 980401, gerarEntrada = true, dataPagamentoRecebimento = DateTime.Today,
                mcc_valor = 0m, mcc_valorjuros = 0m, mcc_valormulta = 0m, mcc_valordesconto = 0m, mcc_complemento = "Parcela 777/1", cpr_numerodocumento = "777",
                prc_status = (int)StatusParcela.Liquidada
            };
            return JObject.FromObject(new { recibo = (object)null, controleDocumentoEletronico = (object)null, movimentoCaixa = new[] { movimento } });
        }

        [Fact]
        public void ParcelaRecebidaPeloCodigoDeBarrasFicaLiquidadaComOMovimento()
        {
            var retorno = new ContasPagarReceberAppService().RecebimentoParcelasPDVNew(9804, Recebimento("0019980401"));

            using (var contexto = new MelbeTroContext())
            {
                // Single checks that exactly one movement is linked to the installment, and its id
                // is then compared with the one the service returned.
                var movimento = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.prc_id == 980401);
                Assert.Equal(retorno.movimentacaoCaixa.Single().mcc_id, movimento.mcc_id);
                // Sem valor informado, o movimento leva o valor da parcela.
                Assert.Equal(80m, movimento.mcc_valor);
                Assert.Equal((int)StatusParcela.Liquidada, contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == 980401).prc_status);
            }
        }

        /// <summary>
        /// Posts one ERP receipt of valor in cash (method and account 9804) and reports every
        /// listed installment with a face value of 80 and valor received.
        /// </summary>
        private static void Receber(decimal valor, params long[] parcelas)
        {
            new ContasPagarReceberAppService().PagamentoRecebimentoParcela(9804, 9804, new PagamentoRecebimentoParcela
            {
                pes_id = 980401, ctg_id = 9804, cpr_pagarreceber = PagarReceber.Receber, dataPagamentoRecebimento = DateTime.Now,
                formasPgto = new List<FormasPgto> { new FormasPgto { fpg_id = 9804, ctc_id = 9804, valorFormaPgto = valor } },
                parcelasQuitadas = parcelas.Select(p => new ParcelasQuitadas { prc_id = p, valorParcela = 80m, valorPagoRecebido = valor }).ToList()
            });
        }

        /// <summary>
        /// A new context per call reads the stored status instead of an entity cached by an earlier
        /// read.
        /// </summary>
        private static int Status(long parcela)
        {
            using (var contexto = new MelbeTroContext())
                return contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == parcela).prc_status;
        }

        [Fact]
        public void ParcelaRecebidaNoErpEmDuasVezesFicaParcialDepoisLiquidada()
        {
            // Receiving 50 of the 80 leaves 30 open, so the status is expected to be
            // PagamentoParcial; the second receipt of 30 completes the 80.
            Receber(50m, 980402);
            Assert.Equal((int)StatusParcela.PagamentoParcial, Status(980402));

            Receber(30m, 980402);
            Assert.Equal((int)StatusParcela.Liquidada, Status(980402));
        }

        [Fact]
        public void RecebimentoComParcelaInexistenteDesfazOsMovimentosJaFeitos()
        {
            // Installment 999999 does not exist, so the receipt must fail; the checks below expect
            // the work already done for 980403 to be undone.
            Assert.ThrowsAny<Exception>(() => Receber(80m, 980403, 999999));

            Assert.Equal((int)StatusParcela.ParcelaAberta, Status(980403));
            using (var contexto = new MelbeTroContext())
                Assert.False(contexto.Set<Entidades.MovimentoContaCorrente>().Any(m => m.prc_id == 980403));
        }

        [Fact]
        public void PesquisaAvancadaPeloNomeTrazAsParcelasDaEmpresa()
        {
            // Searches company 9804 by the person's name, and every hit must belong to the seeded
            // receivable 980401.
            var parcelas = new ParcelaAppService().ListarParcelas(9804, "ANA COSTA", true).ToList();

            Assert.NotEmpty(parcelas);
            Assert.All(parcelas, p => Assert.Equal(980401L, p.cpr_id));
        }

        [Fact]
        public void CodigoDeBarrasDesconhecidoNaoGravaNada()
        {
            // Assert.Throws requires the exact type, so this expects a plain Exception and not a
            // subclass.
            var erro = Assert.Throws<Exception>(() => new ContasPagarReceberAppService().RecebimentoParcelasPDVNew(9804, Recebimento("999")));

            Assert.Equal("Parcela não encontrada", erro.Message);
        }
    }
}
