/*
 * Exercises card payments end to end against the shared database. The constructor seeds company
 * 9608 with a cash account, one card flag tied to that account, a three-installment payment
 * condition, an open parcel of 100 and an unconciliated card receipt of 200. Each test then calls
 * an application service and reads the resulting rows back through a fresh MelbeTroContext. The
 * seed statements end in "on conflict do nothing", so running the constructor again before another
 * test leaves earlier rows as they are, including rows a test changed. xUnit runs the tests of the
 * "BancoDados" collection one after another, so they never race on the same rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Cartões: o recebimento dividido nas parcelas da condição (RecebimentoCartaoAppService) e a conciliação que leva o valor à conta (ConciliacaoCartaoAppService).</summary>
    [Collection("BancoDados")]
    public class CartaoTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so this seeding runs before each test.
        /// </summary>
        public CartaoTests()
        {
            EmpresaTeste.Criar(9608);
            EmpresaTeste.Pessoa(9608, 960801, "CLIENTE CARTAO");
            // The trailing DateTime.Today fills every {0}. The company flag gives debit receipts 1
            // day at 1.5% and credit receipts 30 days at 3.5%. Condition 9608 splits into 33.33%,
            // 33.33% and 33.34% at 30, 60 and 90 days. Management accounts 960801 and 960802
            // receive the gross amounts and the fees.
            EmpresaTeste.Sql(@"
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9608, 9608, 9608, 1, 'CARTOES', true, {0}, '') on conflict do nothing;
insert into bandeiracartao (bnd_id, bnd_nome, bnd_tbandnfe, bnd_ativo) values (9608, 'VISA', '01', true) on conflict do nothing;
insert into bandeiracartaoempresa (bce_id, loc_id, bnd_id, ctc_id, bce_cnpjcredenciadora, bce_nrodiasrecebimentodebito, bce_taxapadraodebito, bce_nrodiasrecebimentocredito, bce_taxapadraocredito, bce_ativo)
  values (9608, 9608, 9608, 9608, '01027058000191', 1, 1.5, 30, 3.5, true) on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9608, 9608, 'CARTAO CREDITO', true, false, 3, false, false, 1, false, false, 3) on conflict do nothing;
insert into condicaopagamento (cpg_id, emp_id, cpg_descricao, cpg_ativo, cpg_codigo) values (9608, 9608, '3X', true, 1) on conflict do nothing;
insert into parcelamento (pcl_id, cpg_id, pcl_numeroparcela, pcl_numerodias, pcl_percparcela) values (960801, 9608, 1, 30, 33.33), (960802, 9608, 2, 60, 33.33), (960803, 9608, 3, 90, 33.34) on conflict do nothing;
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values (960801, 9608, 960801, 1, 1, {0}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values (960801, 960801, 1, 100, {0}, 0, false) on conflict do nothing;
insert into categoriacontagerencial (ctc_id, emp_id, ctc_descricao, ctc_receitadespesa, ctc_ativa) values (9608, 9608, 'CARTOES', 2, true) on conflict do nothing;
insert into contagerencial (ctg_id, emp_id, ctc_id, ctg_descricao, ctg_ativo) values (960801, 9608, 9608, 'RECEBIMENTO CARTOES', true), (960802, 9608, 9608, 'TAXAS CARTOES', true) on conflict do nothing;
insert into recebimentocartao (rcc_id, loc_id, bce_id, rcc_parcelarecebimento, fpg_id, rcc_valor, rcc_previsaorecebimento, rcc_datalancamento, rcc_conciliado)
  values (960890, 9608, 9608, 1, 9608, 200, {0}, {0}, false) on conflict do nothing;", DateTime.Today);
        }

        [Fact]
        public void PagamentoEmTresVezesGeraTresRecebimentosQueSomamOValor()
        {
            // The NSU "123456" is what the assertions below use to find the receipts this call
            // creates, and cpg_id 9608 selects the 3X condition whose percentages split the 100.
            var pagamento = new FormasPgto { fpg_id = 9608, cpg_id = 9608, bce_id = 9608, valorFormaPgto = 100m, rcc_nsu = "123456" };

            // The paid-parcel list ties the new receipts to parcel 960801, with the whole 100
            // applied to it.
            new RecebimentoCartaoAppService().RecebimentoParcelasCartao(9608, pagamento, new List<ParcelasQuitadas> { new ParcelasQuitadas { prc_id = 960801, valorPagoRecebido = 100m } });

            using (var contexto = new MelbeTroContext())
            {
                var recebimentos = contexto.Set<Entidades.RecebimentoCartao>().Where(r => r.loc_id == 9608 && r.rcc_nsu == "123456").OrderBy(r => r.rcc_parcelarecebimento).ToList();
                // 100 split by 33.33%, 33.33% and 33.34% gives 33.33, 33.33 and 33.34, which add
                // back to exactly 100.
                Assert.Equal(new[] { 33.33m, 33.33m, 33.34m }, recebimentos.Select(r => r.rcc_valor));
                // Crédito: 30, 60 e 90 dias.
                Assert.Equal(new[] { 30, 60, 90 }, recebimentos.Select(r => (r.rcc_previsaorecebimento.Date - DateTime.Today).Days));
                // The ids are materialized into a list so the Contains below becomes an SQL IN
                // filter.
                var ids = recebimentos.Select(r => r.rcc_id).ToList();
                // The link rows from the three receipts to parcel 960801 must sum to the full 100,
                // so each receipt records its share of the parcel.
                Assert.Equal(100m, contexto.Set<Entidades.RecebimentoCartaoParcela>().Where(p => ids.Contains(p.rcc_id) && p.prc_id == 960801).Sum(p => p.rcp_valor));
            }
        }
    
        [Fact]
        public void ConciliacaoMarcaORecebimentoEntraOBrutoESaemAsTaxas()
        {
            // EfetuarConciliacao takes JSON, so the request is built from an anonymous object.
            // ctg_id takes the gross entry and ctg_id_taxas the fees. Each listaMovimentacao item
            // carries one flag's debit and credit totals plus the receipts marked for
            // conciliation.
            var conciliacao = JObject.FromObject(new
            {
                observacao = "LOTE 1", ctg_id = 960801L, ctg_id_taxas = 960802L,
                listaMovimentacao = new[]
                {
                    new
                    {
                        // The credit gross of 200 at the flag's 3.5% default rate gives a fee of 7
                        // and a net of 193. The debit totals are zero.
                        bce_id = 9608L, ctc_id = 9608L, hcc_totalbrutodebito = 0m, hcc_taxadebito = 0m, hcc_totalliquidodebito = 0m,
                        hcc_totalbrutocredito = 200m, hcc_taxacredito = 7m, hcc_totalliquidocredito = 193m,
                        conciliacaoCartaoDetalhamento = new[] { new { marcado = true, rcc_id = 960890L } }
                    }
                }
            });

            // Called with 9608 in both id arguments, it must return true when every marked receipt
            // exists.
            Assert.True(new ConciliacaoCartaoAppService().EfetuarConciliacao(conciliacao, 9608, 9608));

            using (var contexto = new MelbeTroContext())
            {
                Assert.True(contexto.Set<Entidades.RecebimentoCartao>().Single(r => r.rcc_id == 960890).rcc_conciliado);
                // Ordering by mcc_id gives insertion order, so the gross entry is expected before
                // the fee exit.
                var movimentos = contexto.Set<Entidades.MovimentoContaCorrente>().Where(m => m.ctc_id == 9608).OrderBy(m => m.mcc_id).ToList();
                // The account gets the gross 200 as an entry and the 7 fee as a separate exit, not
                // a single net entry of 193.
                Assert.Equal(new[] { 200m, 7m }, movimentos.Select(m => m.mcc_valor));
                Assert.Equal(new[] { (int)MelbeTro.Domain.Enuns.TipoMovimentacaoFinanceira.Entrada, (int)MelbeTro.Domain.Enuns.TipoMovimentacaoFinanceira.Saida }, movimentos.Select(m => m.mcc_entradasaida));
            }
        }

        [Fact]
        public void ConciliacaoComRecebimentoQueNaoExisteMaisNaoGravaNadaEDizPorque()
        {
            // Receipt 960891 of 50 exists, but 960898, named by the second flag item, is never
            // seeded.
            EmpresaTeste.Sql(@"insert into recebimentocartao (rcc_id, loc_id, bce_id, rcc_parcelarecebimento, fpg_id, rcc_valor, rcc_previsaorecebimento, rcc_datalancamento, rcc_conciliado)
  values (960891, 9608, 9608, 1, 9608, 50, {0}, {0}, false) on conflict do nothing;", DateTime.Today);
            // Builds a debit-only flag item of 50 for a given receipt id, so the two items differ
            // only in rcc_id.
            Func<long, object> bandeira = rcc_id => new
            {
                bce_id = 9608L, ctc_id = 9608L, hcc_totalbrutodebito = 50m, hcc_taxadebito = 0m, hcc_totalliquidodebito = 50m,
                hcc_totalbrutocredito = 0m, hcc_taxacredito = 0m, hcc_totalliquidocredito = 0m,
                conciliacaoCartaoDetalhamento = new[] { new { marcado = true, rcc_id } }
            };
            // O segundo recebimento foi excluído (nota cancelada) depois de listado.
            var conciliacao = JObject.FromObject(new { observacao = "LOTE 2", ctg_id = 960801L, ctg_id_taxas = 960802L, listaMovimentacao = new[] { bandeira(960891), bandeira(960898) } });

            // Record.Exception captures the throw instead of failing the test. A
            // NullReferenceException is the type expected when the service reaches receipt 960898.
            Assert.IsType<NullReferenceException>(Record.Exception(() => new ConciliacaoCartaoAppService().EfetuarConciliacao(conciliacao, 9608, 9608)));

            using (var contexto = new MelbeTroContext())
            {
                // The first item named a valid receipt, yet that receipt must stay unconciliated
                // and no movement of 50 may exist. Nothing from the batch may remain once the call
                // fails.
                Assert.False(contexto.Set<Entidades.RecebimentoCartao>().Single(r => r.rcc_id == 960891).rcc_conciliado);
                Assert.False(contexto.Set<Entidades.MovimentoContaCorrente>().Any(m => m.ctc_id == 9608 && m.mcc_valor == 50m));
            }
        }

        [Fact]
        public void RecebimentoEhBuscadoPeloSeuId()
        {
            // Receipt 960890 was seeded with a value of 200.
            Assert.Equal(200m, new RecebimentoCartaoAppService().Buscar(9608, 960890).rcc_valor);
        }

        [Fact]
        public void TaxaPorFaturamentoExcluidaSaiDoBanco()
        {
            var servico = new TaxasBandeirasFaturamentoAppService();
            // Incluir returns the stored entity, whose generated tbf_id drives the delete and the
            // lookup below.
            var taxa = servico.Incluir(9608, new Entidades.TaxasBandeirasFaturamento(9608, 0m, 10000m, 1, 1.2m, 30, 3m));

            Assert.True(servico.Excluir(9608, taxa.tbf_id));
            // After Excluir succeeds, Buscar for the same id must return null, so the row itself
            // is removed.
            Assert.Null(servico.Buscar(9608, taxa.tbf_id));
        }

        [Fact]
        public void TotalDeBandeirasDoLocalContaSoAsAtivasQueOListarTraz()
        {
            // Adds a second company flag, 960802, for the same local with bce_ativo false, and
            // gives account 9608 bank '001'.
            EmpresaTeste.Sql(@"
insert into banco (ban_id, ban_digitoverificador, ban_descricao, ban_emiteboleto) values ('001', '9', 'BANCO DO BRASIL', true) on conflict do nothing;
update contacorrente set ban_id = '001' where ctc_id = 9608;
insert into bandeiracartaoempresa (bce_id, loc_id, bnd_id, ctc_id, bce_cnpjcredenciadora, bce_nrodiasrecebimentodebito, bce_taxapadraodebito, bce_nrodiasrecebimentocredito, bce_taxapadraocredito, bce_ativo)
  values (960802, 9608, 9608, 9608, '01425787000104', 1, 1.5, 30, 3.5, false) on conflict do nothing;");

            var servico = new BandeiraCartaoEmpresaAppService();
            // Listar with no filter and TotalRegistros must agree on 1, leaving the inactive flag
            // 960802 out of both.
            Assert.Equal(new[] { 1, 1 }, new[] { servico.Listar(9608, filtro: null).Count(), servico.TotalRegistros(9608) });
        }
    }
}
