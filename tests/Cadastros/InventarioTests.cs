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
    /// <summary>A contagem de inventário: leituras somadas por produto, e o estoque contado gravado ao finalizar.</summary>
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
            new EstoqueAppService().IncluirRegistroInventario(9302, 930201, 10m, null, null, 5m, 5m, 5m, 5m, DateTime.Now.AddDays(-1), "Saldo anterior");
            var servico = new InventarioAppService();
            var inventario = servico.Incluir(9302, 9302, new Inventario());
            Assert.Equal(1, inventario.inv_numero);

            // Lido pelo código do produto, duas vezes.
            servico.AdicionarItem(9302, 9302, 9302, new ItemContado { inv_id = inventario.inv_id, CodigoProduto = "930201", TipoCodigoProduto = 2, qtde = 3m });
            var item = servico.AdicionarItem(9302, 9302, 9302, new ItemContado { inv_id = inventario.inv_id, CodigoProduto = "930201", TipoCodigoProduto = 2, qtde = 2m });
            Assert.Equal(5m, item.ivi_estoqueatual);
            Assert.Equal(-5m, item.ivi_diferencaestoque);

            Assert.NotNull(servico.Finalizar(9302, inventario.inv_id).inv_conclusao);
            using (var contexto = new MelbeTroContext())
                Assert.Equal(5m, contexto.Database.SqlQuery<decimal>("select f_qtdeestoque(930201, 9302, null)").Single());
            Assert.Throws<Exception>(() => servico.AdicionarItem(9302, 9302, 9302, new ItemContado { inv_id = inventario.inv_id, pro_id = 930201, qtde = 1m }));
        }
    }
}
