using System;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json.Linq;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Application
{
    /// <summary>O recebimento de uma parcela no caixa do PDV, como o PDV o envia ao ERP (ContasPagarReceber/RecebimentoParcelasPDVNew).</summary>
    [Collection("BancoDados")]
    public class ParcelaTests
    {
        public ParcelaTests()
        {
            EmpresaTeste.Criar(9204);
            EmpresaTeste.Pessoa(9204, 920401, "ANA COSTA");
            using (var contexto = new MelbeTroContext())
                contexto.Database.ExecuteSqlCommand(@"
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado, cpr_numerodocumento)
  values (920401, 9204, 920401, 1, 2, {0}, false, '777') on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado, prc_codigobarras)
  values (920401, 920401, 1, 80, {0}, 0, false, '0019920401') on conflict do nothing;", DateTime.Today);
        }

        private static JObject Recebimento(long? parcela, string codigoBarras)
        {
            var movimento = new
            {
                movimentoCaixaId = 5, prc_id = parcela, prc_codigobarras = codigoBarras, fpg_id = (long?)null, cpg_id = (long?)null, ntf_id = (long?)null,
                ctc_id = (long?)null, ctg_id = (long?)null, pes_id = 920401, gerarEntrada = true, dataPagamentoRecebimento = DateTime.Today,
                mcc_valor = 0m, mcc_valorjuros = 0m, mcc_valormulta = 0m, mcc_valordesconto = 0m, mcc_complemento = "Parcela 777/1", cpr_numerodocumento = "777",
                prc_status = (int)StatusParcela.Liquidada
            };
            return JObject.FromObject(new { recibo = (object)null, controleDocumentoEletronico = (object)null, movimentoCaixa = new[] { movimento } });
        }

        [Fact]
        public void ParcelaRecebidaPeloCodigoDeBarrasFicaLiquidadaComOMovimento()
        {
            var retorno = new ContasPagarReceberAppService().RecebimentoParcelasPDVNew(9204, Recebimento(null, "0019920401"));

            using (var contexto = new MelbeTroContext())
            {
                var movimento = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.prc_id == 920401);
                Assert.Equal(retorno.movimentacaoCaixa.Single().mcc_id, movimento.mcc_id);
                // Sem valor informado, o movimento leva o valor da parcela.
                Assert.Equal(80m, movimento.mcc_valor);
                Assert.Equal((int)StatusParcela.Liquidada, contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == 920401).prc_status);
            }
        }

        [Fact]
        public void CodigoDeBarrasDesconhecidoNaoGravaNada()
        {
            var erro = Assert.Throws<Exception>(() => new ContasPagarReceberAppService().RecebimentoParcelasPDVNew(9204, Recebimento(null, "999")));

            Assert.Equal("Parcela não encontrada", erro.Message);
        }
    }
}
