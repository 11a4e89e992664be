using System;
using MelbeTro.Application;
using Xunit;

namespace MelbeTro.Tests.Application
{
    /// <summary>A entrada de estoque de uma nota de compra, como a nota de entrada a faz: custo médio calculado, depois o registro.</summary>
    [Collection("BancoDados")]
    public class EstoqueTests
    {
        public EstoqueTests()
        {
            EmpresaTeste.Criar(9805);
            EmpresaTeste.Produto(9805, 980501, "CAFE");
            EmpresaTeste.Produto(9805, 980502, "ACUCAR");
        }

        // 5 unidades a 6,00 com 5,00 de frete e 3,00 de ICMS na nota.
        private static decimal CustoMedio(EstoqueAppService estoque, long produto, int? regime)
        {
            return estoque.CalcularCustoMedio(9805, 5m, 6m, produto, null, null, 3m, 0m, 9805, null, null, null, 5m, null, null, null, null, null, null, regime);
        }

        [Fact]
        public void EntradaSobreOInventarioGravaOCustoMedioPonderado()
        {
            var estoque = new EstoqueAppService();
            estoque.IncluirRegistroInventario(9805, 980501, 10m, null, null, 5m, 5m, 5m, 5m, DateTime.Now.AddDays(-1), "Inventario");

            // Simples Nacional (o regime da empresa): o ICMS não entra no custo; (10 x 5,00 + 5 x 6,00 + 5,00) / 15.
            var custoMedio = CustoMedio(estoque, 980501, null);
            estoque.IncluirRegistroEntrada(9805, 980501, 5m, null, null, 123, "1", 6m, custoMedio, 6m, 6m);

            Assert.Equal(85m / 15m, estoque.BuscaCustosProduto(980501, 9805).pre_valorcustomedio);
        }

        [Fact]
        public void ForaDoSimplesOIcmsDaNotaEntraNoCusto()
        {
            Assert.Equal((30m + 5m + 3m) / 5m, CustoMedio(new EstoqueAppService(), 980502, 3));
        }

        /// <summary>O inventário, que não tem nota, aparece na movimentação do produto pedida sem datas.</summary>
        [Fact]
        public void MovimentacaoSemDatasTrazOInventario()
        {
            EmpresaTeste.Produto(9805, 980503, "SAL");
            var estoque = new EstoqueAppService();
            estoque.IncluirRegistroInventario(9805, 980503, 8m, null, null, 4m, 4m, 4m, 4m, DateTime.Now.AddDays(-1), "Inventario");

            var movimento = Assert.Single(estoque.RetornaDadosMovimentacaoEstoqueCRMProduto(9805, 980503));
            Assert.Equal("Inventário", movimento.tipoRegistro);
            Assert.Equal(8m, movimento.quantidade);
        }
    }
}
