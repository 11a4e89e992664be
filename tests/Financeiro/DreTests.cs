/*
 * Checks how DreAppService.DreEstruturado flattens the income statement accounts of company 9601
 * into a parent-first list with a depth and a selection flag. It also checks that a text filter
 * keeps the matching account together with its ancestors.
 */
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>A estrutura do DRE da empresa, em árvore de três níveis (DreAppService.DreEstruturado).</summary>
    [Collection("BancoDados")]
    public class DreTests
    {
        public DreTests()
        {
            EmpresaTeste.Criar(9601);
            // Root 3 has no parent, 3.1 sits under it, and two leaves sit under 3.1. The two upper
            // levels have dre_analiticosintetico 1 and the leaves 0.
            EmpresaTeste.Sql(@"
insert into dre (dre_id, emp_id, dre_pai, dre_codigoestruturado, dre_descricao, dre_analiticosintetico) values
  (960101, 9601, null, '3', 'RECEITAS', 1), (960102, 9601, 960101, '3.1', 'RECEITA BRUTA', 1),
  (960103, 9601, 960102, '3.1.1', 'VENDAS DE MERCADORIAS', 0), (960104, 9601, 960102, '3.1.2', 'SERVICOS PRESTADOS', 0) on conflict do nothing;");
        }

        [Fact]
        public void ContasVemAbaixoDoPaiComNivelEAsAnaliticasSaoSelecionaveis()
        {
            var dre = new DreAppService().DreEstruturado(9601).ToList();

            Assert.Equal(new[] { "3", "3.1", "3.1.1", "3.1.2" }, dre.Select(d => d.dre_codigoestruturado));
            // The depth counts parents: the root is 0, 3.1 is 1 and both leaves are 2.
            Assert.Equal(new[] { 0, 1, 2, 2 }, dre.Select(d => d.nivel));
            // Only the rows with dre_analiticosintetico 0, the leaves, are selectable.
            Assert.Equal(new[] { false, false, true, true }, dre.Select(d => d.podeSelecionar));

            // O filtro traz a conta encontrada com seus ancestrais.
            var filtrado = new DreAppService().DreEstruturado(9601, "vendas").ToList();
            // Lowercase vendas matches VENDAS DE MERCADORIAS, so the match ignores case. The
            // sibling 3.1.2 is left out.
            Assert.Equal(new[] { "3", "3.1", "3.1.1" }, filtrado.Select(d => d.dre_codigoestruturado));
        }
    }
}
