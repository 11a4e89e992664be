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
            EmpresaTeste.Sql(@"
insert into listapreco (ltp_id, emp_id, ltp_nome, ltp_principal, ltp_ativa, ltp_consideradescontopgto) values (930301, 9303, 'PADRAO', true, true, false) on conflict do nothing;
insert into listaprecoitem (lpi_id, ltp_id, pro_id, lpi_valorvenda, lpi_naocalculacomissao) values (930301, 930301, 930301, 20, false), (930302, 930301, 930302, 8, false) on conflict do nothing;");
        }

        [Fact]
        public void ListaNovaImportaOsItensEReajustaEmPercentual()
        {
            var servico = new ListaPrecoAppService();
            var lista = servico.Incluir(9303, 9303, JObject.Parse("{ listaEmpresa: true, ltp_nome: 'ATACADO', ltp_datainicial: null, ltp_datafinal: null, ltp_principal: false, ltp_consideradescontopgto: false, ltp_ativa: true }"));
            Assert.Null(lista.loc_id);

            Assert.True(servico.ImportarProdutos(9303, 930301, lista.ltp_id));
            Assert.True(servico.AtualizarPrecosProdutos(9303, lista.ltp_id, TipoAtualizacaoPreco.AumentarPrecoEmPercentual, 0.1m));

            using (var contexto = new MelbeTroContext())
            {
                var precos = contexto.Set<Entidades.ListaPrecoItem>().Where(i => i.ltp_id == lista.ltp_id).OrderBy(i => i.pro_id).Select(i => i.lpi_valorvenda).ToList();
                Assert.Equal(new[] { 22m, 8.8m }, precos);
                // A lista de origem fica como estava.
                Assert.Equal(20m, contexto.Set<Entidades.ListaPrecoItem>().Single(i => i.lpi_id == 930301).lpi_valorvenda);
            }
        }

        [Fact]
        public void PrecoDoProdutoConsultadoParaOCliente()
        {
            var precos = new ListaPrecoItemAppService().ListarListaPrecoItem(9303, 9303, 930301, null, 930301).ToList();
            Assert.Equal(20m, precos.Single(p => p.ltp_id == 930301).lpi_valorvenda);
        }

        [Fact]
        public void ReajusteSemValorEhRecusado()
        {
            Assert.Throws<System.Exception>(() => new ListaPrecoAppService().AtualizarPrecosProdutos(9303, 930301, TipoAtualizacaoPreco.FixarPreco, 0m));
        }

        /// <summary>Uma lista buscada pelo nome, que traz datas, e a lista padrão do local.</summary>
        [Fact]
        public void ListaBuscadaPeloNomeComDatasEListaPadrao()
        {
            EmpresaTeste.Sql("insert into listapreco (ltp_id, emp_id, ltp_nome, ltp_principal, ltp_ativa, ltp_consideradescontopgto, ltp_datainicial, ltp_datafinal) values (930303, 9303, 'PROMOCAO 01/01/2025 A 31/12/2025', false, true, false, '2025-01-01', '2025-12-31') on conflict do nothing;");
            var servico = new ListaPrecoAppService();
            Assert.Equal(930303, servico.ListarListaPreco(9303, 9303, null, null, null, null, 1, 10, "+ltp_nome", "PROMOCAO 01/01/2025 A 31/12/2025").dados.Single().ltp_id);
            Assert.Equal(930301, servico.VerificarListaPadrao(9303, 9303).ToList().Single().ltp_id);
        }
    }
}
