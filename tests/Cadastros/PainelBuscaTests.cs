using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>O painel de estoque e a busca global, sobre os mesmos cadastros.</summary>
    [Collection("BancoDados")]
    public class PainelBuscaTests
    {
        public PainelBuscaTests()
        {
            EmpresaTeste.Criar(9310);
            CadastrosTeste.LocalEmSaoPaulo(9310);
            EmpresaTeste.Produto(9310, 931001, "CANETA AZUL");
            EmpresaTeste.Produto(9310, 931002, "LAPIS");
            EmpresaTeste.Pessoa(9310, 931001, "CARLOS CANETTI");
        }

        [Fact]
        public void PainelSomaOEstoqueValorizadoPeloCusto()
        {
            var estoque = new EstoqueAppService();
            estoque.IncluirRegistroInventario(9310, 931001, 4m, null, null, 2.5m, 3m, 2.5m, 2.5m, DateTime.Now.AddDays(-1), "Contagem");
            estoque.IncluirRegistroInventario(9310, 931002, 0m, null, null, 9m, 9m, 9m, 9m, DateTime.Now.AddDays(-1), "Contagem");

            var totais = new DashboardAppService().ListarTotalizadoresEstoque(9310, "9310", null, null, null).Single();
            Assert.Equal(10m, totais.vlr_custo_medio);
            Assert.Equal(12m, totais.vlr_custo_ultima_compra);
        }

        [Fact]
        public void BuscaGlobalAchaProdutoEPessoaPeloTexto()
        {
            var busca = (IDictionary<string, object>)new BuscaGlobalAppService().Buscar(9310, 9310, "produtos", "canet");

            Assert.Equal(new[] { "CANETA AZUL" }, ((IEnumerable<dynamic>)busca["produtos"]).Select(p => (string)p.pro_descricao).ToArray());
            Assert.Equal(new[] { "CARLOS CANETTI" }, ((IEnumerable<dynamic>)busca["pessoas"]).Select(p => (string)p.pes_nome).ToArray());
            Assert.Empty((IEnumerable<object>)busca["notafiscal"]);
        }
    }
}
