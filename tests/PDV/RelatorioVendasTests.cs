/*
 * Checks the period summary returned by RetornaTicketMedio, a JSON object with valorTotal,
 * numeroTransacoes, ticketMedio and vendaLiquida. The test writes five notes and asks for a
 * two-day period.
 */
using System;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.Tests.DataLocal;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// O ticket médio do período no PDV: só vendas não canceladas contam; devoluções saem da venda líquida.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class RelatorioVendasTests : BancoDadosLocalTemporario
    {
        [Fact]
        public void TicketMedioDoPeriodo()
        {
            // The repository and the app service open their own BancoDados connections, so they
            // share the temporary local database that the base class prepares.
            var notas = new RepositorioBase<NotaFiscal>(new BancoDados());
            var dia = new DateTime(2026, 12, 10, 15, 0, 0);
            notas.Incluir(new NotaFiscal { ntf_status = 1, ntf_finalidade = 1, ntf_valortotal = 100m, ntf_dataemissao = dia });
            notas.Incluir(new NotaFiscal { ntf_status = 1, ntf_finalidade = 1, ntf_valortotal = 50m, ntf_dataemissao = dia.AddDays(1) });
            // The expected numbers follow from these rows. The two status 1, finalidade 1 notes
            // inside the period give 100 + 50 = 150 over 2 transactions, so the average is 75. The
            // status 2 note (70) and the finalidade 4 note (30) stay out of that total.
            // Subtracting the 30 gives 150 − 30 = 120 as vendaLiquida.
            notas.Incluir(new NotaFiscal { ntf_status = 2, ntf_finalidade = 1, ntf_valortotal = 70m, ntf_dataemissao = dia });
            notas.Incluir(new NotaFiscal { ntf_status = 1, ntf_finalidade = 4, ntf_valortotal = 30m, ntf_dataemissao = dia });
            // This note is dated five days after the first one, so it falls outside the period.
            // Leaving out its 900 is the only way valorTotal can come to 150.
            notas.Incluir(new NotaFiscal { ntf_status = 1, ntf_finalidade = 1, ntf_valortotal = 900m, ntf_dataemissao = dia.AddDays(5) });

            // The end date is given without a time, yet the 50 note at 15:00 on that day is
            // counted, so the service treats the whole final day as part of the period.
            var ticket = JObject.Parse(new NotaFiscalAppService().RetornaTicketMedio("2026-12-10", "2026-12-11"));

            Assert.Equal(150m, (decimal)ticket["valorTotal"]);
            Assert.Equal(2, (int)ticket["numeroTransacoes"]);
            Assert.Equal(75m, (decimal)ticket["ticketMedio"]);
            Assert.Equal(120m, (decimal)ticket["vendaLiquida"]);
        }
    }
}
