/*
 * Checks, against the shared test database, how ComissaoAppService turns the instalments of sales
 * note 9611 into seller commission rows. Before each test the constructor seeds a company, a
 * customer, a seller with a 2% cash rate and a 3% term rate, the note, and its receivable with two
 * instalments. `on conflict do nothing` lets that seeding run again without duplicate-key errors.
 * Each test then calls the service and reads the Comissao rows back through a fresh
 * MelbeTroContext.
 */
using System;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Enuns;
using MelbeTro.Tests.Application;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Comissão do vendedor sobre as parcelas de uma nota de venda (ComissaoAppService.gerarComissao).</summary>
    [Collection("BancoDados")]
    public class ComissaoTests
    {
        public ComissaoTests()
        {
            EmpresaTeste.Criar(9611);
            EmpresaTeste.Pessoa(9611, 961101, "CLIENTE");
            EmpresaTeste.Pessoa(9611, 961102, "VENDEDOR");
            // The dates after the SQL fill {0} and {1}. The first instalment (300) falls due now
            // and the second (500) thirty days ahead, and that difference is what sorts them into
            // the cash and term rates.
            EmpresaTeste.Sql(@"
insert into vendedor (ven_id, pes_id, loc_id, ven_externo, ven_perccomissaoavista, ven_perccomissaoaprazo, ven_consideradesconto, ven_ativo) values (9611, 961102, 9611, false, 2, 3, false, true) on conflict do nothing;
insert into notafiscal (ntf_id, loc_id, pes_id, ven_id, ntf_nroinutilizadosefaz, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao,
  ntf_numero, ntf_identificadordestino, ntf_tipoemissao, ntf_codigoibgemundest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_tiponota, ntf_docfiscal,
  ntf_indicadorpresenca, ntf_consumidorfinal, ntf_modelo, ntf_cepdest)
  values (9611, 9611, 961101, 9611, false, 1, 2, 1, {0}, {0}, 1, 9611, 1, 1, 0, 1058, 9, 0, true, 1, 1, '55', '01001000') on conflict do nothing;
insert into contapagarreceber (cpr_id, loc_id, pes_id, ntf_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values (9611, 9611, 961101, 9611, 2, 1, {0}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values
  (961101, 9611, 1, 300, {0}, 0, false), (961102, 9611, 2, 500, {1}, 0, false) on conflict do nothing;", DateTime.Now, DateTime.Today.AddDays(30));
        }

        [Fact]
        public void EntradaNoDiaLevaATaxaAVistaEAsDemaisATaxaAPrazo()
        {
            Assert.True(new ComissaoAppService().gerarComissao(9611));
            // Gerar de novo refaz, sem duplicar.
            Assert.True(new ComissaoAppService().gerarComissao(9611));

            using (var contexto = new MelbeTroContext())
            {
                var comissoes = contexto.Set<Entidades.Comissao>().Where(c => c.ntf_id == 9611).OrderBy(c => c.prc_id).ToList();
                // Expected values come from the seller's rates: 300 × 2% = 6.00 and 500 × 3% =
                // 15.00. Comparing the whole sequence also fails if the repeated generation left
                // extra rows.
                Assert.Equal(new[] { 6.00m, 15.00m }, comissoes.Select(c => c.com_valorcomissao));
                // Ordering by prc_id puts the instalment due now first, so the first row must be
                // marked cash and the second term.
                Assert.Equal(new int?[] { (int)TipoFormaPagamento.AVista, (int)TipoFormaPagamento.APrazo }, comissoes.Select(c => c.com_tipoavistaaprazo));
            }
        }

        [Fact]
        public void FiltroComLetrasEDigitosBuscaPeloNomeEPeloCodigoDoVendedor()
        {
            // The filter mixes the seller's name with its code 9611. Single requires exactly one
            // matching row, and its ven_id must be the seeded seller.
            Assert.Equal(9611, new ComissaoAppService().ListaComissao(9611, 9611, "vendedor 9611").ToList().Single().ven_id);
        }

        [Fact]
        public void RecalculoDoPeriodoPagaComissaoSobreCadaContaAReceberDaVenda()
        {
            // Adds a second note 9621 with an exit date and gives note 9611 an exit date equal to
            // its issue date. It then hangs two separate receivables on note 9621: 300 due now and
            // 200 due in thirty days.
            EmpresaTeste.Sql(@"
insert into notafiscal (ntf_id, loc_id, pes_id, ven_id, ntf_nroinutilizadosefaz, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao,
  ntf_numero, ntf_identificadordestino, ntf_tipoemissao, ntf_codigoibgemundest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_tiponota, ntf_docfiscal,
  ntf_indicadorpresenca, ntf_consumidorfinal, ntf_modelo, ntf_cepdest, ntf_dhsaient)
  values (9621, 9611, 961101, 9611, false, 1, 2, 1, {0}, {0}, 1, 9621, 1, 1, 0, 1058, 9, 0, true, 1, 1, '55', '01001000', {0}) on conflict do nothing;
update notafiscal set ntf_dhsaient = ntf_dataemissao where ntf_id = 9611;
insert into contapagarreceber (cpr_id, loc_id, pes_id, ntf_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values
  (9621, 9611, 961101, 9621, 1, 1, {0}, false), (9631, 9611, 961101, 9621, 1, 1, {0}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values
  (962101, 9621, 1, 300, {0}, 0, false), (963101, 9631, 2, 200, {1}, 0, false) on conflict do nothing;", DateTime.Now, DateTime.Today.AddDays(30));

            // The recalculation runs over a period of a single day, today, and must succeed.
            Assert.True(new ComissaoAppService().recalcularComissao(9611, 9611, DateTime.Today, DateTime.Today));

            using (var contexto = new MelbeTroContext())
                Assert.Equal(new[] { 6.00m, 6.00m }, contexto.Set<Entidades.Comissao>().Where(c => c.ntf_id == 9621).OrderBy(c => c.prc_id).Select(c => c.com_valorcomissao).ToList());
        }
    }
}
