/*
 * Seeds one active payment form for company 9616 whose description ends in a long run of digits.
 * It then checks that Listar, ListarFormasAVista and ListarFormaPdvWeb each find that row when
 * filtered by those digits.
 */
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Listagem das formas de pagamento da empresa com filtro de texto (FormaPagamento/Listar).</summary>
    [Collection("BancoDados")]
    public class FormaPagamentoTests
    {
        public FormaPagamentoTests()
        {
            EmpresaTeste.Criar(9616);
            EmpresaTeste.Sql(@"
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9616, 9616, 'DINHEIRO CHAVE 11987654321', true, false, 1, false, false, 0, false, false, 1) on conflict do nothing;");
        }

        [Fact]
        public void FiltroComMaisDigitosQueUmCodigoBuscaPelaDescricao()
        {
            var app = new FormaPagamentoAppService();

            // The filter is all digits and far longer than the row's fpg_codigo of 1, so the match
            // can only come from fpg_descricao. Single also fails the test if a second row
            // matches.
            Assert.Equal(9616, app.Listar(9616, null, "11987654321").ToList().Single().fpg_id);
            Assert.Equal(9616, app.ListarFormasAVista(9616, null, "11987654321").ToList().Single().fpg_id);
            Assert.Equal(9616, app.ListarFormaPdvWeb(9616, null, "11987654321").ToList().Single().fpg_id);
        }
    }
}
