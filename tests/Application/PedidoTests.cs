/*
 * Checks order creation through PedidoAppService for company 9802, using two seeded products and a
 * person who has no customer record. NovoPedido builds the same two-item order each time and
 * changes only the person. One test follows the discount split and the customer link; the other
 * follows the rejection of an order without a person.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.API;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Application
{
    /// <summary>
    /// xUnit does not run classes in the same collection in parallel, which matters because they
    /// all write to one database.
    /// </summary>
    [Collection("BancoDados")]
    public class PedidoTests
    {
        public PedidoTests()
        {
            EmpresaTeste.Criar(9802);
            EmpresaTeste.Produto(9802, 980201, "CANETA");
            EmpresaTeste.Produto(9802, 980202, "CADERNO");
            EmpresaTeste.Pessoa(9802, 980201, "JOSE PEREIRA");
        }

        /// <summary>
        /// The items total 2 × 10 + 1 × 30 = 50, matching ped_valorTotalitens, with an order-level
        /// discount of 5.
        /// </summary>
        private static Pedido NovoPedido(long? pessoa)
        {
            return new Pedido
            {
                emp_id = 9802, loc_id = 9802, usu_id = 9802, pes_id = pessoa, ped_dataprevisaoentrega = DateTime.Today, ped_datavalidade = DateTime.Today.AddDays(10),
                pes_cep = "01310100", pes_cidade = "SAO PAULO", pes_uf = "SP", pes_bairro = "CENTRO", pes_nroestabelecimento = "10", pes_endereco = "RUA A", pes_telefone = "1133334444",
                ped_valorTotalitens = 50m, ped_valorTotalDesc = 5m, fatura = new List<FaturaPedido>(),
                itensPedido = new List<ItemPedido>
                {
                    new ItemPedido { pro_id = 980201, pdi_quantidade = 2, pdi_valorunitario = 10m, pdi_valortotal = 20m },
                    new ItemPedido { pro_id = 980202, pdi_quantidade = 1, pdi_valorunitario = 30m, pdi_valortotal = 30m },
                }
            };
        }

        [Fact]
        public void PedidoComItensRateiaODescontoEVinculaOCliente()
        {
            var pedido = new PedidoAppService().IncluirPedido(NovoPedido(980201));

            // A lista de pedidos soma o total dos itens: 20 + 30 - 5 de desconto.
            var lista = new PedidoAppService().ListarPedido(9802, 9802, DateTime.Today, DateTime.Today, pedido.stp_id.ToString());
            Assert.Equal(45m, lista.Single(p => p.ped_id == pedido.ped_id).ped_valortotal);

            using (var contexto = new MelbeTroContext())
            {
                var itens = contexto.Set<Entidades.PedidoItem>().Where(i => i.ped_id == pedido.ped_id).OrderBy(i => i.pro_id).ToList();
                // With items ordered by product, the discount of 5 is expected to be split in
                // proportion to each item's total: 5 × 20/50 = 2 and 5 × 30/50 = 3.
                Assert.Equal(new[] { 2m, 3m }, itens.Select(i => i.pdi_valordesconto).ToArray());
                // A pessoa sem cadastro de cliente ganha um ao fazer o pedido.
                Assert.Equal(980201, contexto.Set<Entidades.Cliente>().Single(c => c.cli_id == pedido.cli_id).pes_id);
                Assert.Equal("ABERTO", contexto.Set<Entidades.StatusPedido>().Single(s => s.stp_id == pedido.stp_id).stp_descricao);
            }
        }

        [Fact]
        public void PedidoSemClienteEhRecusado()
        {
            // Expects exactly ArgumentException, with this message, when pes_id is null.
            var erro = Assert.Throws<ArgumentException>(() => new PedidoAppService().IncluirPedido(NovoPedido(null)));
            Assert.Equal("Cliente não informado no Pedido!", erro.Message);
        }
    }
}
