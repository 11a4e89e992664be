using MelbeTro.Application;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Data
{
    /// <summary>As funções do banco (FuncoesBancoDados.sql) seguem as regras de estoque da aplicação.</summary>
    [Collection("BancoDados")]
    public class FuncoesBancoDadosTestes
    {
        [Fact]
        public void QuantidadeEmEstoqueContaAPartirDoUltimoInventario()
        {
            EmpresaTeste.Criar(9301);
            EmpresaTeste.Produto(9301, 930101, "PARAFUSO");
            var estoque = new EstoqueAppService();

            estoque.IncluirRegistroEntrada(9301, 930101, 5m, null, null, 0, "1", 2m, 2m, 2m, 2m);
            estoque.IncluirRegistroSaida(9301, 930101, 2m, null, null, 0, "1");
            Assert.Equal(3m, estoque.BuscaEstoqueProduto(9301, 930101).ValorTotal);

            // O inventário passa a ser a posição: o que entrou e saiu antes dele não conta mais.
            estoque.IncluirRegistroInventario(9301, 930101, 10m, null, null, 2m, 2m, 2m, 2m, System.DateTime.Now, "Contagem");
            estoque.IncluirRegistroEntrada(9301, 930101, 1m, null, null, 0, "2", 2m, 2m, 2m, 2m);
            Assert.Equal(11m, estoque.BuscaEstoqueProduto(9301, 930101).ValorTotal);
        }
    }
}
