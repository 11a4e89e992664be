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
            EmpresaTeste.Criar(9901);
            EmpresaTeste.Produto(9901, 990101, "PARAFUSO");
            var estoque = new EstoqueAppService();

            estoque.IncluirRegistroEntrada(9901, 990101, 5m, null, null, 0, "1", 2m, 2m, 2m, 2m);
            estoque.IncluirRegistroSaida(9901, 990101, 2m, null, null, 0, "1");
            Assert.Equal(3m, estoque.BuscaEstoqueProduto(9901, 990101).ValorTotal);

            // O inventário passa a ser a posição: o que entrou e saiu antes dele não conta mais.
            estoque.IncluirRegistroInventario(9901, 990101, 10m, null, null, 2m, 2m, 2m, 2m, System.DateTime.Now, "Contagem");
            estoque.IncluirRegistroEntrada(9901, 990101, 1m, null, null, 0, "2", 2m, 2m, 2m, 2m);
            Assert.Equal(11m, estoque.BuscaEstoqueProduto(9901, 990101).ValorTotal);
        }
    }
}
