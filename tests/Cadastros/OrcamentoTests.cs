/*
 * Tests for quotes and consignment sales, both run against the shared test database. Each test
 * instance first creates company 9308 with one product (MESA), a customer person, a salesperson
 * person, and the matching vendedor and cliente rows. The quote test calls OrcamentoAppService in
 * order: create, reload, cancel. After each call it checks the result and the rows stored. The
 * consignment test opens one VendaCondicional and reports returns twice. Its status must stay open
 * after a partial return and close only once the whole quantity has come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Tests.Application;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>O orçamento (numerado no local, cliente criado para a pessoa, itens gravados, carregado; e o cancelamento) e a venda condicional (consignação ao cliente).</summary>
    [Collection("BancoDados")]
    public class OrcamentoTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, and the database is shared by the whole
        /// collection. That is why every insert here ends in "on conflict do nothing": the second
        /// test would otherwise fail on keys the first one already wrote. The {0} placeholders take
        /// the DateTime.Now passed after the script.
        /// </summary>
        public OrcamentoTests()
        {
            EmpresaTeste.Criar(9308);
            EmpresaTeste.Produto(9308, 930801, "MESA");
            EmpresaTeste.Pessoa(9308, 930801, "ANA SOUZA");
            EmpresaTeste.Pessoa(9308, 930802, "VENDEDOR");
            EmpresaTeste.Sql(@"insert into vendedor (ven_id, pes_id, loc_id, ven_externo, ven_consideradesconto, ven_ativo) values (930801, 930802, 9308, false, false, true) on conflict do nothing;
insert into cliente (cli_id, pes_id, cli_codigo, cli_naoprotestar, cli_ativo, cli_datainclusao, cli_dataalteracao, cli_vendasomenteavista, cli_clientecontribuinteicms, cli_prospect)
  values (930802, 930802, 930802, false, true, {0}, {0}, false, false, false) on conflict do nothing;", DateTime.Now);
        }

        [Fact]
        public void OrcamentoGanhaNumeroEClienteECancelarApaga()
        {
            // The quote's payment line refers to fpg_id 930801, so this payment form has to exist
            // before IncluirOrcamento is called.
            EmpresaTeste.Sql(@"insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (930801, 9308, 'DINHEIRO', true, false, 1, true, false, 0, false, false, 1) on conflict do nothing;");
            var servico = new OrcamentoAppService();
            // The quote has one item of 2 × 150 and a 5% discount on its payment line. pes_id
            // 930801 has a person but no cliente row, which is why the next checks look for a
            // customer created for that person.
            var orcamento = servico.IncluirOrcamento(9308, 9308, new Orcamento
            {
                pes_id = 930801, ven_id = 930801, orc_responsavelorcamento = "MARIA", orc_datainclusao = DateTime.Now, orc_datavalidade = DateTime.Now.AddDays(7),
                fatura = new List<FaturaOrcamento> { new FaturaOrcamento { fpg_id = 930801, orf_percentualdesconto = 5m } },
                itensOrcamento = new List<ItemOrcamento> { new ItemOrcamento { pro_id = 930801, oit_qtde = 2, oit_valorunitario = 150m } }
            });

            // The quote is the first one numbered for local 9308, so the test expects number "1P".
            Assert.Equal("1P", orcamento.orc_numero);
            // The quote was sent with DateTime.Now, but the stored date is expected to have its
            // time part dropped.
            Assert.Equal(DateTime.Today, orcamento.orc_datainclusao);
            using (var contexto = new MelbeTroContext())
            {
                // The quote's cli_id must point to a customer whose pes_id is the quoted person
                // (930801).
                Assert.Equal(930801, contexto.Set<Entidades.Cliente>().Single(c => c.cli_id == orcamento.cli_id).pes_id);
                var item = contexto.Set<Entidades.OrcamentoItem>().Single(i => i.orc_id == orcamento.orc_id);
                // The 5% discount sits on the payment line, so the stored item is expected to
                // carry no discount of its own.
                Assert.Equal(0m, item.oit_desconto);
            }

            // Carregado (para virar pedido): itens e forma de pagamento.
            var carregado = servico.OrcamentoDTO(9308, orcamento.orc_id).Single();
            // The item is 2 × 150, so the total reloaded from the database is 300.
            Assert.Equal(300m, carregado.orc_valortotal);
            Assert.Equal(5m, carregado.OrcamentoFormaPagamento.Single().orf_percdesconto);

            // After cancelling, neither the quote nor any of its items may remain in the database.
            servico.CancelarOrcamento(orcamento.orc_id);
            using (var contexto = new MelbeTroContext())
                Assert.False(contexto.Set<Entidades.OrcamentoItem>().Any(i => i.orc_id == orcamento.orc_id) || contexto.Set<Entidades.Orcamento>().Any(o => o.orc_id == orcamento.orc_id));
        }

        [Fact]
        public void CondicionalSoSeEncerraQuandoTudoVolta()
        {
            var servico = new VendaCondicionalAppService();
            // This consignment lends 2 units of MESA to customer 930802, the customer row created
            // in the constructor.
            var condicional = servico.Incluir(9308, new VendaCondicional
            {
                ven_id = 930801, cli_id = 930802, vnc_telefonecliente = "11999998888", vnc_prazoretorno = DateTime.Today.AddDays(3), itens = new List<VendaCondicionalItem>
                {
                    new VendaCondicionalItem { pro_id = 930801, vci_sequencia = 1, vci_quantidade = 2, vci_valorun = 150m },
                }
            });
            // "1N" is the first consignment number expected for this local, and a new consignment
            // starts as Pendente.
            Assert.Equal("1N", condicional.vnc_numero);
            Assert.Equal((int)MelbeTro.Domain.Enuns.SituacaoVendaCondicional.Pendente, condicional.vnc_situacao);

            var item = new VendaCondicionalItem { pro_id = 930801, vci_sequencia = 1, vci_quantidade = 2, vci_valorun = 150m, vci_devolvido = 1 };
            // Reporting 1 of the 2 lent units as returned leaves the consignment Pendente.
            Assert.Equal((int)MelbeTro.Domain.Enuns.SituacaoVendaCondicional.Pendente, servico.DevolucaoCondicional(9308, condicional.vnc_id, new List<VendaCondicionalItem> { item }).vnc_situacao);
            // The same item object is reused and now reports 2 returned, which equals the 2 units
            // lent.
            item.vci_devolvido = 2;
            // With the full quantity back, the status becomes Cancelada.
            Assert.Equal((int)MelbeTro.Domain.Enuns.SituacaoVendaCondicional.Cancelada, servico.DevolucaoCondicional(9308, condicional.vnc_id, new List<VendaCondicionalItem> { item }).vnc_situacao);
        }
    }
}
