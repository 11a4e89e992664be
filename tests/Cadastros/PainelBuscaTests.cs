/*
 * Tests for the stock dashboard and the global search, all run against the shared database. The
 * constructor seeds company 9310 with a São Paulo local, the products CANETA AZUL and LAPIS, and
 * the person CARLOS CANETTI. One dashboard test records stock through EstoqueAppService and reads
 * the valued totals from DashboardAppService. Another test uses its own company 9324 so earlier
 * rows cannot change its totals. The search tests call BuscaGlobalAppService.Buscar and cast its
 * result to a dictionary of lists keyed by category. A financial test inserts a receivable and a
 * payable, each settled by two cash movements, and checks what the search reports for them.
 */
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
        /// <summary>
        /// The product and the person share the text "canet", so a single search term can match
        /// both categories. Every test instance runs these helpers again against the same database.
        /// </summary>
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
            // Inventory count of 4 units for CANETA AZUL, with 2.5 for every cost argument except
            // 3 in the second position.
            estoque.IncluirRegistroInventario(9310, 931001, 4m, null, null, 2.5m, 3m, 2.5m, 2.5m, DateTime.Now.AddDays(-1), "Contagem");
            // LAPIS is counted at 0 units, so its cost of 9 adds nothing to any total.
            estoque.IncluirRegistroInventario(9310, 931002, 0m, null, null, 9m, 9m, 9m, 9m, DateTime.Now.AddDays(-1), "Contagem");

            var totais = new DashboardAppService().ListarTotalizadoresEstoque(9310, "9310", null, null, null).Single();
            // Average cost total: 4 × 2.5 = 10.
            Assert.Equal(10m, totais.vlr_custo_medio);
            // Last-purchase total: 4 × 3 = 12. This shows the second cost argument of the
            // inventory call is the one used as last-purchase cost.
            Assert.Equal(12m, totais.vlr_custo_ultima_compra);
        }

        /// <summary>
        /// CAFE registered at 11 (its informed cost), then bought at 15 (average 13) by an entry note, whose row carries no
        /// informed cost: each cost is the last one stored for it.
        /// </summary>
        [Fact]
        public void PainelValorizaCadaCustoPeloUltimoGravado()
        {
            EmpresaTeste.Criar(9324);
            EmpresaTeste.Produto(9324, 932401, "CAFE");
            var estoque = new EstoqueAppService();
            // First entry: 10 units at cost 11, with 11 also passed as the informed cost.
            estoque.IncluirRegistroEntrada(9324, 932401, 10m, null, null, 0, null, 11m, null, null, null, null, 11m, "Cadastro de Produto", false);
            // Second entry: 10 more units, with costs 15, 13, 12.3 and 15 and no informed cost.
            estoque.IncluirRegistroEntrada(9324, 932401, 10m, null, null, 1, "1", 15m, 13m, 12.3m, 15m);

            var totais = new DashboardAppService().ListarTotalizadoresEstoque(9324, "9324", null, null, null).Single();
            // The stock is now 20 units. Average 20 × 13 = 260, last purchase 20 × 15 = 300. The
            // informed cost still comes from the first entry: 20 × 11 = 220.
            Assert.Equal(new[] { 260m, 300m, 220m }, new[] { totais.vlr_custo_medio, totais.vlr_custo_ultima_compra, totais.vlr_custo_informado });
        }

        [Fact]
        public void BuscaGlobalAchaProdutoEPessoaPeloTexto()
        {
            // The category argument is "produtos", yet the dictionary also holds "pessoas" and
            // "notafiscal" lists. The lists are read through dynamic, so the property names in the
            // lambdas are only checked when the test runs.
            var busca = (IDictionary<string, object>)new BuscaGlobalAppService().Buscar(9310, 9310, "produtos", "canet");

            // "canet" in lower case finds CANETA AZUL but not LAPIS.
            Assert.Equal(new[] { "CANETA AZUL" }, ((IEnumerable<dynamic>)busca["produtos"]).Select(p => (string)p.pro_descricao).ToArray());
            Assert.Equal(new[] { "CARLOS CANETTI" }, ((IEnumerable<dynamic>)busca["pessoas"]).Select(p => (string)p.pes_nome).ToArray());
            // No invoice matches the text, so the "notafiscal" list is present but empty.
            Assert.Empty((IEnumerable<object>)busca["notafiscal"]);
        }

        /// <summary>Uma parcela a receber e uma a pagar, de 100 cada, pagas em dois movimentos: cada linha mostra a parcela paga por inteiro.</summary>
        [Fact]
        public void BuscaGlobalMostraParcelaPagaEmDoisMovimentosComoQuitada()
        {
            EmpresaTeste.Pessoa(9310, 931002, "DORA DEVEDORA");
            // Receivable R1 and payable P1 each have one parcel of 100 for DORA DEVEDORA.
            // Movements of 60 + 40 settle the receivable and 30 + 70 settle the payable, all dated
            // today.
            EmpresaTeste.Sql(@"
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9310, 9310, 9310, 1, 'CAIXA', true, {0}, '') on conflict do nothing;
insert into categoriacontagerencial (ctc_id, emp_id, ctc_descricao, ctc_receitadespesa, ctc_ativa) values (9310, 9310, 'GERAL', 1, true) on conflict do nothing;
insert into contagerencial (ctg_id, emp_id, ctc_id, ctg_descricao, ctg_ativo) values (9310, 9310, 9310, 'GERAL', true) on conflict do nothing;
insert into contapagarreceber (cpr_id, loc_id, pes_id, ctg_id, ctc_id, cpr_numerodocumento, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values
  (931001, 9310, 931002, 9310, 9310, 'R1', 1, 1, {0}, false), (931002, 9310, 931002, 9310, 9310, 'P1', 1, 0, {0}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_dataprevisao, prc_status, prc_estornado) values
  (931001, 931001, 1, 100, {0}, {0}, 2, false), (931002, 931002, 1, 100, {0}, {0}, 2, false) on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, prc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa) values
  (931001, 9310, 9310, 931001, {0}, 60, 2, false, false, false), (931002, 9310, 9310, 931001, {0}, 40, 2, false, false, false),
  (931003, 9310, 9310, 931002, {0}, 30, 1, false, false, false), (931004, 9310, 9310, 931002, {0}, 70, 1, false, false, false) on conflict do nothing;", DateTime.Today);

            // "dora" matches the person's name, which is what links both accounts to the search.
            var busca = (IDictionary<string, object>)new BuscaGlobalAppService().Buscar(9310, 9310, "contasareceber", "dora");

            // Each list is expected to have two rows, matching the two movements. Every row shows
            // the full 100 as settled with a balance of 0. The status reads "Recebido" for the
            // receivable and "Quitada" for the payable.
            foreach (var (lista, status) in new[] { ("contasareceber", "Recebido"), ("contasapagar", "Quitada") })
                Assert.Equal(new[] { (100m, 0m, status), (100m, 0m, status) },
                    ((IEnumerable<MelbeTro.Domain.DTO.BuscaGlobal.ParcelaDTO>)busca[lista]).Select(p => (p.valor_quitado.Value, p.saldo.Value, p.statusConta)));
        }

        [Fact]
        public void BuscaGlobalComLetrasEDigitosAchaOProduto()
        {
            EmpresaTeste.Produto(9310, 931003, "LAPIS 2B");

            // The term mixes letters and digits. Only LAPIS 2B may come back, not the plain LAPIS
            // seeded by the constructor.
            var busca = (IDictionary<string, object>)new BuscaGlobalAppService().Buscar(9310, 9310, "produtos", "lapis 2b");

            Assert.Equal(new[] { "LAPIS 2B" }, ((IEnumerable<dynamic>)busca["produtos"]).Select(p => (string)p.pro_descricao).ToArray());
        }
    }
}
