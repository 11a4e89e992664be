/*
 * Drives inventory counts through the service: create an inventory, load or add counted items,
 * finalize, then read stock and costs back. Each test seeds its own company and product, with
 * opening stock written by an inventory or entry record dated before the count. That lets the
 * count's differences and the final stock be traced from fixed numbers. Items can be added only
 * before Finalizar; afterwards adding throws.
 */
using System;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Tests.Application;
using Xunit;
using ItemContado = MelbeTro.Domain.DTO.API.InventarioItem;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>A contagem de inventário: produtos carregados com o estoque atual, leituras somadas por produto, e o estoque contado gravado ao finalizar (e consultado).</summary>
    [Collection("BancoDados")]
    public class InventarioTests
    {
        public InventarioTests()
        {
            EmpresaTeste.Criar(9302);
            EmpresaTeste.Produto(9302, 930201, "CAFE");
        }

        [Fact]
        public void ContagemSomaAsLeiturasEFinalizarGravaOEstoqueContado()
        {
            // Opening stock of 10 dated yesterday, so the count taken now is compared against it.
            new EstoqueAppService().IncluirRegistroInventario(9302, 930201, 10m, null, null, 5m, 5m, 5m, 5m, DateTime.Now.AddDays(-1), "Saldo anterior");
            var servico = new InventarioAppService();
            var inventario = servico.Incluir(9302, 9302, new Inventario());
            // The first inventory of company 9302 is numbered 1.
            Assert.Equal(1, inventario.inv_numero);

            // Lido pelo código do produto, duas vezes.
            servico.AdicionarItem(9302, 9302, 9302, new ItemContado { inv_id = inventario.inv_id, CodigoProduto = "930201", TipoCodigoProduto = 2, qtde = 3m });
            // Both readings go to the same item: 3 + 2 = 5 counted, and the difference is 5 - 10 =
            // -5 against the opening stock.
            var item = servico.AdicionarItem(9302, 9302, 9302, new ItemContado { inv_id = inventario.inv_id, CodigoProduto = "930201", TipoCodigoProduto = 2, qtde = 2m });
            Assert.Equal(5m, item.ivi_estoqueatual);
            Assert.Equal(-5m, item.ivi_diferencaestoque);

            // Finalizing stamps the conclusion and writes the counted 5 as stock, replacing the
            // 10.
            Assert.NotNull(servico.Finalizar(9302, inventario.inv_id).inv_conclusao);
            using (var contexto = new MelbeTroContext())
                Assert.Equal(5m, contexto.Database.SqlQuery<decimal>("select f_qtdeestoque(930201, 9302, null)").Single());
            // A finalized inventory rejects new items. Assert.Throws requires exactly Exception,
            // not a subclass.
            Assert.Throws<Exception>(() => servico.AdicionarItem(9302, 9302, 9302, new ItemContado { inv_id = inventario.inv_id, pro_id = 930201, qtde = 1m }));
        }

        [Fact]
        public void CarregarProdutosTrazOEstoqueAtualDeCadaProduto()
        {
            EmpresaTeste.Criar(9318);
            EmpresaTeste.Produto(9318, 931801, "CHA");
            // The last argument, 6, comes back as the loaded item's ivi_valorcustoinformado, next
            // to the prior stock of 7.
            new EstoqueAppService().IncluirRegistroInventario(9318, 931801, 7m, null, null, 5m, 5m, 5m, 5m, DateTime.Now.AddDays(-1), "Saldo anterior", 6m);
            var servico = new InventarioAppService();
            var inventario = servico.Incluir(9318, 9318, new Inventario());

            // Loading returns true and creates exactly one item for the single product.
            Assert.True(servico.CarregarProdutosInventario(9318, 9318, inventario.inv_id));
            using (var contexto = new MelbeTroContext())
            {
                var item = contexto.Set<InventarioItem>().Single(i => i.inv_id == inventario.inv_id);
                Assert.Equal(new decimal?[] { 7m, 6m }, new[] { item.ivi_estoqueanterior, item.ivi_valorcustoinformado });
            }
        }

        [Fact]
        public void ProdutosCarregadosFicamComFaltaDoEstoqueAtualEContagemBuscadaPelaDescricao()
        {
            EmpresaTeste.Criar(9342);
            EmpresaTeste.Produto(9342, 934201, "MATE");
            new EstoqueAppService().IncluirRegistroInventario(9342, 934201, 7m, null, null, 5m, 5m, 5m, 5m, DateTime.Now.AddDays(-1), "Saldo anterior");
            var servico = new InventarioAppService();
            var inventario = servico.Incluir(9342, 9342, new Inventario { inv_descricao = "GIRO MENSAL" });
            // A second inventory with another description, so the search has something to leave
            // out.
            servico.Incluir(9342, 9342, new Inventario { inv_descricao = "BALANCO" });

            servico.CarregarProdutosInventario(9342, 9342, inventario.inv_id);
            using (var contexto = new MelbeTroContext())
                Assert.Equal(-7m, contexto.Set<InventarioItem>().Single(i => i.inv_id == inventario.inv_id).ivi_diferencaestoque);

            // The lowercase search text still finds GIRO MENSAL, and the total agrees with the
            // list.
            Assert.Equal(new[] { inventario.inv_id }, servico.Listar(9342, "mensal").ToList().Select(i => i.inv_id).ToArray());
            Assert.Equal(1, servico.TotalRegistros(9342, "mensal"));
        }

        /// <summary>
        /// CANECA registered at 9,00 (its row carries no average), never bought, loaded and counted 28: the count takes 9,00
        /// as average, and 50 bought at 9,50 onto it average (28 x 9,00 + 50 x 9,50) / 78.
        /// </summary>
        [Fact]
        public void ProdutoAindaNaoCompradoEntraNoInventarioComOCustoDaCompraComoMedio()
        {
            EmpresaTeste.Criar(9341);
            EmpresaTeste.Produto(9341, 934101, "CANECA");
            var estoque = new EstoqueAppService();
            // An entry of 10 at cost 9, recorded under the text Cadastro de Produto rather than as
            // a purchase.
            estoque.IncluirRegistroEntrada(9341, 934101, 10m, null, null, 0, null, 9m, null, null, null, null, 9m, "Cadastro de Produto", false);
            var servico = new InventarioAppService();
            var inventario = servico.Incluir(9341, 9341, new Inventario());
            servico.CarregarProdutosInventario(9341, 9341, inventario.inv_id);
            servico.AdicionarItem(9341, 9341, 9341, new ItemContado { inv_id = inventario.inv_id, pro_id = 934101, qtde = 28m });
            servico.Finalizar(9341, inventario.inv_id);

            // After counting 28, the average cost is still the registration cost of 9.
            Assert.Equal(9m, estoque.BuscaCustosProduto(934101, 9341).pre_valorcustomedio);
            // (28 x 9 + 50 x 9.5) / 78 = 727 / 78 = 9.3205128..., rounded to six places.
            Assert.Equal(9.320513m, Math.Round(estoque.CalcularCustoMedio(9341, 50m, 9.5m, 934101, null, null, null, null, 9341, null, null, null, null, null, null, null, null, null, null), 6));
        }

        [Fact]
        public void EstoqueConsultadoSomaAsGradesContadasEmMomentosDiferentes()
        {
            EmpresaTeste.Criar(9319);
            EmpresaTeste.Produto(9319, 931901, "CAMISETA");
            // The product becomes a grade product with two grades, each with its own EAN.
            EmpresaTeste.Sql("update produto set pro_usagrade = true where pro_id = 931901; insert into produtograde (prg_id, pro_id, prg_ean, prg_ativa) values (931901, 931901, '7890000931901', true), (931902, 931901, '7890000931902', true) on conflict do nothing;");
            // Uma grade recebe 15 numa entrada; depois a outra é contada num inventário (14) e vende 1.
            new EstoqueAppService().IncluirRegistroEntrada(9319, 931901, 15m, null, null, 1, "1", 5m, 5m, 5m, 5m, 931901);
            var servico = new InventarioAppService();
            var inventario = servico.Incluir(9319, 9319, new Inventario());
            // Grade 931902 is counted at 14, while grade 931901 keeps the 15 from the entry.
            servico.AdicionarItem(9319, 9319, 9319, new ItemContado { inv_id = inventario.inv_id, pro_id = 931901, prg_id = 931902, qtde = 14m });
            servico.Finalizar(9319, inventario.inv_id);
            // Selling 1 from the counted grade leaves it at 13.
            new EstoqueAppService().IncluirRegistroSaida(9319, 931901, 1m, null, null, 2, "1", 931902);

            // The consulted quantity sums both grades, 15 + 13 = 28, although they were set at
            // different moments.
            Assert.Equal(28m, new EstoqueAppService().ConsultarEstoque(9319, 9319, 931901).Single().pro_quantidadereal);
        }
    }
}
