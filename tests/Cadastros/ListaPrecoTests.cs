/*
 * Tests the price-list services against the database shared by the "BancoDados" collection. xUnit
 * builds a new instance for each test, so the constructor's seeding runs before every test, and
 * "on conflict do nothing" lets it and each test's own inserts run again without failing. Each
 * test checks its results either through the services or by reading the tables straight from
 * MelbeTroContext.
 */
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Enuns;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>Uma lista de preço nova que importa os itens da lista padrão e os reajusta em percentual; o preço de um produto consultado para o cliente.</summary>
    [Collection("BancoDados")]
    public class ListaPrecoTests
    {
        public ListaPrecoTests()
        {
            EmpresaTeste.Criar(9303);
            EmpresaTeste.Produto(9303, 930301, "ARROZ");
            EmpresaTeste.Produto(9303, 930302, "FEIJAO");
            // List 930301 is the company's principal, active list, with ARROZ at 20 and FEIJAO at
            // 8. The other tests import from it, expect its price, and expect it as the single
            // default list.
            EmpresaTeste.Sql(@"
insert into listapreco (ltp_id, emp_id, ltp_nome, ltp_principal, ltp_ativa, ltp_consideradescontopgto) values (930301, 9303, 'PADRAO', true, true, false) on conflict do nothing;
insert into listaprecoitem (lpi_id, ltp_id, pro_id, lpi_valorvenda, lpi_naocalculacomissao) values (930301, 930301, 930301, 20, false), (930302, 930301, 930302, 8, false) on conflict do nothing;");
        }

        [Fact]
        public void ListaNovaImportaOsItensEReajustaEmPercentual()
        {
            var servico = new ListaPrecoAppService();
            // The test expects a list created with listaEmpresa true to come back with no loc_id.
            var lista = servico.Incluir(9303, 9303, JObject.Parse("{ listaEmpresa: true, ltp_nome: 'ATACADO', ltp_datainicial: null, ltp_datafinal: null, ltp_principal: false, ltp_consideradescontopgto: false, ltp_ativa: true }"));
            Assert.Null(lista.loc_id);

            Assert.True(servico.ImportarProdutos(9303, 930301, lista.ltp_id));
            // The percentage is passed as a fraction, so 0.1m means 10%: 20 × 1.1 = 22 and 8 × 1.1
            // = 8.8.
            Assert.True(servico.AtualizarPrecosProdutos(9303, lista.ltp_id, TipoAtualizacaoPreco.AumentarPrecoEmPercentual, 0.1m));

            using (var contexto = new MelbeTroContext())
            {
                // Ordering by pro_id puts 930301 (ARROZ, 20 → 22) before 930302 (FEIJAO, 8 → 8.8),
                // which matches the order of the expected array.
                var precos = contexto.Set<Entidades.ListaPrecoItem>().Where(i => i.ltp_id == lista.ltp_id).OrderBy(i => i.pro_id).Select(i => i.lpi_valorvenda).ToList();
                Assert.Equal(new[] { 22m, 8.8m }, precos);
                // A lista de origem fica como estava.
                Assert.Equal(20m, contexto.Set<Entidades.ListaPrecoItem>().Single(i => i.lpi_id == 930301).lpi_valorvenda);
            }
        }

        [Fact]
        public void PrecoDoProdutoConsultadoParaOCliente()
        {
            // Listas de outro cliente, de outro vendedor, de outro local da empresa e a inativa ficam de fora; a do cliente e a padrão, não.
            EmpresaTeste.Pessoa(9303, 930301, "CLIENTE A");
            EmpresaTeste.Pessoa(9303, 930302, "CLIENTE B");
            // Every {0} gets DateTime.Now. Local 930399 is a second local of company 9303, so list
            // 930307 is tied to a local other than 9303. Vendor 930302 belongs to person 930302
            // (CLIENTE B). Each of lists 930304–930308 prices product 930301 differently (18 down
            // to 14), so a wrongly included list would show up.
            EmpresaTeste.Sql(@"
insert into cliente (cli_id, pes_id, cli_codigo, cli_naoprotestar, cli_ativo, cli_datainclusao, cli_dataalteracao, cli_vendasomenteavista, cli_clientecontribuinteicms, cli_prospect)
  values (930301, 930301, 930301, false, true, {0}, {0}, false, false, false), (930302, 930302, 930302, false, true, {0}, {0}, false, false, false) on conflict do nothing;
insert into vendedor (ven_id, pes_id, loc_id, ven_externo, ven_consideradesconto, ven_ativo) values (930302, 930302, 9303, false, false, true) on conflict do nothing;
insert into local (loc_id, emp_id, loc_cnpj, loc_cpf, lcd_id, loc_email, loc_substitutotributario, loc_ativo, loc_cpfresponsavel, loc_datainclusao, loc_matriz, loc_incentivofiscalissqn, loc_centrodistribuicao, loc_tipoemissao, ""loc_ModoCoexistencia"")
  values (930399, 9303, '11222333000262', '', 9303, 'filial@teste.com.br', false, true, '', {0}, false, false, false, 1, false) on conflict do nothing;
insert into listapreco (ltp_id, emp_id, loc_id, ltp_nome, ltp_principal, ltp_ativa, ltp_consideradescontopgto) values
  (930304, 9303, null, 'CLIENTE A', false, true, false), (930305, 9303, null, 'CLIENTE B', false, true, false), (930306, 9303, null, 'VENDEDOR B', false, true, false), (930307, 9303, 930399, 'FILIAL', false, true, false),
  (930308, 9303, null, 'INATIVA', false, false, false) on conflict do nothing;
insert into listapreco_cliente (ltp_id, cli_id) values (930304, 930301), (930305, 930302) on conflict do nothing;
insert into listapreco_vendedor (ltp_id, ven_id) values (930306, 930302) on conflict do nothing;
insert into listaprecoitem (lpi_id, ltp_id, pro_id, lpi_valorvenda, lpi_naocalculacomissao) values
  (930304, 930304, 930301, 18, false), (930305, 930305, 930301, 17, false), (930306, 930306, 930301, 16, false), (930307, 930307, 930301, 15, false), (930308, 930308, 930301, 14, false) on conflict do nothing;", System.DateTime.Now);

            var precos = new ListaPrecoItemAppService().ListarListaPrecoItem(9303, 9303, 930301, 930301, 930301).ToList();
            // The principal list still appears with its price of 20 next to the client's own list.
            Assert.Equal(20m, precos.Single(p => p.ltp_id == 930301).lpi_valorvenda);
            // Only the ids seeded by this test are checked, so lists left by other tests do not
            // affect the result. Of these, only CLIENTE A's list 930304 may appear.
            Assert.Equal(new long[] { 930304 }, precos.Select(p => p.ltp_id).Where(l => l >= 930304 && l <= 930308).ToArray());
        }

        [Fact]
        public void ReajusteSemValorEhRecusado()
        {
            // Assert.Throws matches the exact type, so the service has to throw System.Exception
            // itself, not a subclass of it.
            Assert.Throws<System.Exception>(() => new ListaPrecoAppService().AtualizarPrecosProdutos(9303, 930301, TipoAtualizacaoPreco.FixarPreco, 0m));
        }

        /// <summary>Uma lista buscada pelo nome, que traz datas, e a lista padrão do local.</summary>
        [Fact]
        public void ListaBuscadaPeloNomeComDatasEListaPadrao()
        {
            EmpresaTeste.Sql("insert into listapreco (ltp_id, emp_id, ltp_nome, ltp_principal, ltp_ativa, ltp_consideradescontopgto, ltp_datainicial, ltp_datafinal) values (930303, 9303, 'PROMOCAO 01/01/2025 A 31/12/2025', false, true, false, '2025-01-01', '2025-12-31') on conflict do nothing;");
            var servico = new ListaPrecoAppService();
            // The full name, dates included, is passed as the search text. The expected result is
            // list 930303, which has start and end dates.
            Assert.Equal(930303, servico.ListarListaPreco(9303, 9303, null, null, null, null, 1, 10, "+ltp_nome", "PROMOCAO 01/01/2025 A 31/12/2025").dados.Single().ltp_id);
            // List 930301 is the only list this class seeds with ltp_principal true; the list
            // created in the first test has it false.
            Assert.Equal(930301, servico.VerificarListaPadrao(9303, 9303).ToList().Single().ltp_id);
        }
    }
}
