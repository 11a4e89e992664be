/*
 * Seeds two locals on the same plan, one still valid and one expired. It then checks that the plan
 * contract renders as a readable PDF and that plan validity is judged against today.
 */
using System;
using System.Text;
using iTextSharp.text.pdf;
using MelbeTro.Application;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>O contrato do plano em PDF e a validade do plano do local.</summary>
    [Collection("BancoDados")]
    public class ContratoPlanoTests
    {
        public ContratoPlanoTests()
        {
            EmpresaTeste.Criar(9306);
            EmpresaTeste.Criar(9307);
            CadastrosTeste.LocalEmSaoPaulo(9306);
            // The dates after the script fill {0}, {1} and {2} in order. Both links were included
            // a year ago; 9306 runs until a month from today and 9307 ended yesterday. On conflict
            // do nothing keeps reruns from failing on the fixed ids.
            EmpresaTeste.Sql(@"
insert into plano (pla_id, pla_nome, pla_descricao, pla_valor, pla_numeropdvs, pla_matrizfilial, pla_ativo, pla_textocontrato, pla_possuiteste, pla_nivel)
  values (9306, 'PLANO LOJA', 'PLANO LOJA', 99.90, 2, true, true, 'CONTRATO', false, 1) on conflict do nothing;
insert into localplano (lcp_id, pla_id, loc_id, lcp_ativo, lcp_periodoteste, lcp_datainclusao, lcp_validadeplano, lcp_numeropdvs, lcp_periodoassinatura)
  values (9306, 9306, 9306, true, false, {0}, {1}, 2, 12), (9307, 9306, 9307, true, false, {0}, {2}, 2, 12) on conflict do nothing;",
                DateTime.Today.AddYears(-1), DateTime.Today.AddMonths(1), DateTime.Today.AddDays(-1));
        }

        [Fact]
        public void ContratoDoPlanoSaiEmPdf()
        {
            var pdf = new ContratoMelbeTroAppService().GerarPdfContrato("ACEITE-123", 9306, 9306, 12);

            // Every PDF starts with the four ASCII bytes %PDF, so this catches an empty or non-PDF
            // result before parsing.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
            // PdfReader parses the whole byte array, so a truncated or malformed document fails
            // here even when the header is right.
            Assert.True(new PdfReader(pdf).NumberOfPages >= 1);
        }

        [Fact]
        public void PlanoVencidoNaoValeMais()
        {
            var planos = new LocalPlanoAppService();
            // Validity ends a month ahead for 9306 and ended yesterday for 9307, so only the first
            // still has a current plan.
            Assert.True(planos.LocalPossuiPlanoAtualmente(9306));
            Assert.False(planos.LocalPossuiPlanoAtualmente(9307));
        }
    }
}
