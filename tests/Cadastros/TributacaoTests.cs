/*
 * Checks the tax tables against the database, all run as companies 9313 and 9315. The constructor
 * seeds 9315 with an NCM, a PIS/COFINS rule, an SP-to-SP ICMS rule with base reduction, a sale
 * operation and one invoice, all with fixed ids. The tests then call the application services.
 * They check which ICMS rule applies to a product, the tax rows written for an invoice item, how
 * PIS/COFINS rules are stored and refused, and that searches stay inside the asking company.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>As tabelas de tributação: ICMS por origem e destino ligado ao produto pela UF, e a regra de PIS/COFINS.</summary>
    [Collection("BancoDados")]
    public class TributacaoTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this seeding runs before each one against
        /// the shared database. Every insert uses "on conflict do nothing" so a second run does not
        /// fail on the fixed ids.
        /// </summary>
        public TributacaoTests()
        {
            // Two companies are needed: 9315 carries the invoice scenario, and 9313 shows that
            // 9315's rows never leak into its queries.
            EmpresaTeste.Criar(9313);
            EmpresaTeste.Criar(9315);
            CadastrosTeste.LocalEmSaoPaulo(9315);
            CadastrosTeste.Produto(9315, 931501, "MESA DE CENTRO");
            CadastrosTeste.Produto(9313, 931301, "CADEIRA");
            // Rows that already exist are left as they are, so the updates force the values the
            // tests depend on. The NCM gets 10% IPI with output CST 50, and the operation is
            // switched to calculate IPI even though it is inserted with false. DateTime.Now fills
            // both {0} placeholders, the invoice's emission and inclusion dates.
            EmpresaTeste.Sql(@"
insert into csticms (cst_id, cst_descricao) values ('00', 'TRIBUTADA INTEGRALMENTE'), ('20', 'COM REDUCAO DE BASE') on conflict do nothing;
insert into cstpiscofins (cpc_id, cpc_descricao) values ('01', 'ALIQUOTA BASICA'), ('50', 'CREDITO') on conflict do nothing;
update empresa set emp_regimetributario = 3 where emp_id = 9315;
insert into ncm (ncm_id, emp_id, ncm_codigo, ncm_descricao, ncm_ativo) values (931501, 9315, '94036000', 'MOVEIS DE MADEIRA', true) on conflict do nothing;
insert into tributacaopiscofins (pis_id, emp_id, cpc_saidacstpis, cpc_saidacstcofins, pis_descricao, pis_saidapercpis, pis_saidaperccofins, pis_ativo)
  values (931501, 9315, '01', '01', 'GERAL', 1.65, 7.6, true) on conflict do nothing;
update produto set pis_id = 931501, ncm_id = 931501 where pro_id = 931501;
insert into tributacaoicms (icm_id, emp_id, icm_descricao, icm_ativo) values (931501, 9315, 'MOVEIS', true) on conflict do nothing;
insert into icmsorigemdestino (iod_id, icm_id, cst_id, iod_uforigem, iod_ufdestino, iod_percicms, iod_percicmsreducaobc, iod_percdiferimentoicms)
  values (931501, 931501, '20', 'SP', 'SP', 18, 10, 0) on conflict do nothing;
insert into tipooperacao (tip_id, tip_descricao, tip_ativo, tip_finalidadenfe, tip_entradasaida) values (1, 'VENDA', true, 1, 1) on conflict do nothing;
insert into operacaofiscal (ope_id, loc_id, tip_id, ctg_id, ope_descricao, ope_ativo, ope_calculaicms, ope_calculaissqn, ope_calculapiscofins, ope_calculaipi, ope_calculaicmsst, ope_indicadorpresenca,
  ope_alteracontagerencial, ope_calculacomissao, ope_tipoprecoutilizar, ope_calcularetencao, ope_notaimportacao, ope_notaprodutorrural, ope_codigo)
  values (931501, 9315, 1, 0, 'VENDA', true, true, false, true, false, false, 1, false, false, 0, false, false, false, 1) on conflict do nothing;
insert into cstipincm (cip_id, cip_descricao) values ('50', 'SAIDA TRIBUTADA') on conflict do nothing;
update ncm set ncm_percentual = 10, cip_saida = '50' where ncm_id = 931501;
update operacaofiscal set ope_calculaipi = true where ope_id = 931501;
insert into notafiscal (ntf_id, ntf_nroinutilizadosefaz, loc_id, ope_id, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao, ntf_numero, ntf_identificadordestino,
  ntf_tipoemissao, ntf_codigoibgemundest, ntf_cepdest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_tiponota, ntf_docfiscal, ntf_indicadorpresenca, ntf_consumidorfinal, ntf_ufdest, ntf_modelo)
  values (931501, false, 9315, 931501, 1, 2, 0, {0}, {0}, 1, 1, 1, 1, 3550308, '01310100', 1058, 9, 0, true, 1, 1, 'SP', '55') on conflict do nothing;", DateTime.Now);
        }

        /// <summary>
        /// A new ICMS rule is linked to a product through a UF and then resolved for SP to RJ, by
        /// product code and for a transfer.
        /// </summary>
        [Fact]
        public void IcmsPorOrigemEDestinoValeParaOProdutoDaUf()
        {
            // The rule has two origin/destination rows, SP to SP with CST 00 at 18% and SP to RJ
            // with CST 20 at 12% and 10% base reduction. Only the RJ row should be picked below.
            var tributacao = new TributacaoIcmsAppService().Incluir(9313, new TributacaoIcms
            {
                icm_descricao = "MOVEIS", icm_ativo = true, listaOrigemDestino = new List<IcmsOrigemDestino>
                {
                    new IcmsOrigemDestino { cst_id = "00", iod_uforigem = "SP", iod_ufdestino = "SP", iod_percicms = 18m },
                    new IcmsOrigemDestino { cst_id = "20", iod_uforigem = "SP", iod_ufdestino = "RJ", iod_percicms = 12m, iod_percicmsreducaobc = 10m },
                }
            });
            // Links product 931301 in UF SP to the new rule. Without this link the per-product
            // lookups below have nothing to find.
            new IcmsUfProdutoAppService().IncluirAlterar(931301, "SP", tributacao.icm_id);

            // Single fails if the listing returns no row or several rows for this rule, so
            // duplicate origin/destination matches would also fail the test.
            var paraRj = new TributacaoIcmsAppService().ListarTributacaoIcmsOrigemDestinoProduto(931301, "SP", "RJ").Single(t => t.icm_id == tributacao.icm_id);
            // classeProduto is expected to carry the rule's id, so the returned row shows which
            // rule it came from.
            Assert.Equal(new object[] { "20", 12m, 10m, tributacao.icm_id }, new object[] { paraRj.cst_id, paraRj.iod_percicms, paraRj.iod_percicmsreducaobc, paraRj.classeProduto });
            Assert.Equal("MOVEIS", new TributacaoIcmsAppService().BuscarTributacaoPorCodigoDoProduto(9313, 931301).icm_descricao);
            // A transferência de SP para RJ usa a regra de origem SP e destino RJ.
            Assert.Equal("20", new ProdutoAppService().BuscarDadosProdutoTransferencia(9313, 931301, "RJ", "SP", 1, 3, 2, 9313, 1).cst_id);
        }

        /// <summary>
        /// The item is added through the shared context, and its ICMS, PIS, COFINS and IPI rows are
        /// read back from the same context.
        /// </summary>
        [Fact]
        public void ItemDaNotaCalculaIcmsComReducaoEPisCofins()
        {
            // One context is used for loading the invoice, inserting the item and reading the tax
            // rows, so the service works on the same tracked invoice.
            using (var contexto = new MelbeTroContext())
            {
                // This is the invoice seeded in the constructor, with location 9315 and operation
                // 931501, which enables ICMS, PIS/COFINS and IPI.
                var nota = contexto.Set<Entidades.NotaFiscal>().Single(n => n.ntf_id == 931501);
                // 2 x 50,00 com 10,00 de frete na nota.
                var item = new NotaFiscalItemAppService(contexto).Incluir(9315, nota, new NotaFiscal
                {
                    valorFrete = 10m, notaFiscalItem = new List<NotaFiscalItem>
                    {
                        new NotaFiscalItem { pro_id = 931501, icm_id = 931501, nfi_numeroitem = 1, nfi_qtde = 2, nfi_valorunitario = 50m, nfi_ncm = new MelbeTro.Domain.ValueObjects.NCM("94036000"), nfi_cfop = new MelbeTro.Domain.ValueObjects.CFOP("5102") }
                    }
                }).Single();

                // ICMS: (100 + 10) com 10% de redução = 99,00 de base, a 18% = 17,82. PIS 1,65% e COFINS 7,6% sobre 110,00, sem arredondar.
                var icms = contexto.Set<Entidades.NfItemIcms>().Single(i => i.nfi_id == item.nfi_id);
                // CST 20 comes from the seeded SP-to-SP row, not from a CST set on the item.
                Assert.Equal(new object[] { "20", 99m, 17.82m }, new object[] { icms.nig_cst, icms.nig_valorbc, icms.nig_valoricms });
                // 110.00 × 1.65% = 1.815, kept with three decimals.
                Assert.Equal(1.815m, contexto.Set<Entidades.NfItemPis>().Single(i => i.nfi_id == item.nfi_id).nps_valorpis);
                // 110.00 × 7.6% = 8.36.
                Assert.Equal(8.36m, contexto.Set<Entidades.NfItemCofins>().Single(i => i.nfi_id == item.nfi_id).nco_valorcofins);
                // IPI a 10% (a alíquota do NCM) sobre 100 + 10 de frete.
                var ipi = contexto.Set<Entidades.NfItemIpi>().Single(i => i.nfi_id == item.nfi_id);
                // CST 50 is the NCM's cip_saida set in the constructor.
                Assert.Equal(new object[] { "50", 110m, 11m }, new object[] { ipi.npi_cstipi, ipi.npi_valorbcipi, ipi.npi_valoripi });
            }
        }

        /// <summary>
        /// The rule is sent as JSON, with each CST as an object that holds its cpc_id.
        /// </summary>
        [Fact]
        public void RegraGeralDePisCofinsGuardaOsCstsDeSaidaEEntrada()
        {
            // No entry-side PIS/COFINS CST for individuals is sent, and nat_id is explicitly null.
            var regra = new TributacaoPisCofinsAppService().Incluir(9313, JObject.Parse(@"{ pis_descricao: 'GERAL', nat_id: null, pis_ativo: true,
                cpc_saidacstpis: { cpc_id: '01' }, cpc_saidacstcofins: { cpc_id: '01' }, pis_saidapercpis: 1.65, pis_saidaperccofins: 7.6,
                cpc_entradacstpispj: { cpc_id: '50' }, cpc_entradacstcofinspj: { cpc_id: '50' } }"));

            using (var contexto = new MelbeTroContext())
            {
                // Reads the stored row directly from the database rather than through the service,
                // so the check covers what was persisted.
                var gravada = contexto.Set<Entidades.TributacaoPisCofins>().Single(p => p.pis_id == regra.pis_id);
                // Each nested CST object is stored as its plain code. The entry CST for
                // individuals, which was left out of the JSON, is stored as an empty string, and a
                // null nat_id stays null.
                Assert.Equal(new object[] { null, "01", "50", "", 7.6m }, new object[] { gravada.nat_id, gravada.cpc_saidacstcofins, gravada.cpc_entradacstcofinspj, gravada.cpc_entradacstpispf, gravada.pis_saidaperccofins });
            }
        }

        /// <summary>
        /// The rule must be refused with an ArgumentException before it is saved.
        /// </summary>
        [Fact]
        public void RegraDePisCofinsComCstQuePedeNaturezaRecusaNaturezaZero()
        {
            // nat_id is given as an array with the single value 0.
            var erro = Assert.Throws<ArgumentException>(() => new TributacaoPisCofinsAppService().Incluir(9313, JObject.Parse(@"{ pis_descricao: 'ALIQUOTA ZERO', nat_id: [0], pis_ativo: true,
                cpc_saidacstpis: { cpc_id: '04' }, cpc_saidacstcofins: { cpc_id: '04' } }")));
            // Only part of the message is checked, so the wording around it may change.
            Assert.Contains("natureza da receita", erro.Message);
        }

        /// <summary>
        /// The location's UF is taken from its state registration, and only adjustment codes of
        /// that UF are listed.
        /// </summary>
        [Fact]
        public void TabelaDeAjustesSemFiltroTrazSoOsDaUfDoLocal()
        {
            // Sets location 9313's state registration UF to SP and inserts one SP and one RJ
            // adjustment. The RJ row must not come back.
            EmpresaTeste.Sql(@"
update local set loc_inscricaoestadual = '110042490114', loc_inscricaoestadual_ufestado = 'SP' where loc_id = 9313;
insert into tabelaajuste53 (taj_id, taj_uf, taj_codigoajuste, taj_descricao, taj_datainicio) values (931301, 'SP', 'SP10090718', 'ESTORNO DE CREDITO', '2020-01-01'),
  (931302, 'RJ', 'RJ10000001', 'OUTROS CREDITOS', '2020-01-01') on conflict do nothing;");

            var ajustes = new TabelaAjuste53AppService().ListarPorUf(9313).ToList();
            // This check comes before Assert.All because Assert.All also passes on an empty list.
            Assert.Contains(ajustes, a => a.taj_id == 931301);
            Assert.All(ajustes, a => Assert.Equal("SP", a.taj_uf));
        }

        /// <summary>
        /// The code text matches 9315's rule id exactly, yet a search made as 9313 must not return
        /// it.
        /// </summary>
        [Fact]
        public void BuscaPeloCodigoNaoTrazRegraIcmsDeOutraEmpresa()
        {
            // 931501 é a regra MOVEIS da empresa 9315.
            Assert.DoesNotContain(new TributacaoIcmsAppService().Listar(9313, "931501").ToList(), r => r.icm_id == 931501);
        }

        /// <summary>A alíquota do Simples do mês e as buscas por nome de histórico, subgrupo e condição de pagamento ficam na empresa que pede.</summary>
        [Fact]
        public void ConsultasTrazemSoOsCadastrosDaPropriaEmpresa()
        {
            // The same month and year are stored for both companies with different rates, so only
            // the company filter can tell them apart.
            var servico = new AliquotaSimplesNacionalAppService();
            servico.Incluir(9313, new AliquotaSimplesNacional { asn_mes = 1, asn_ano = 2001, asn_percaliquota = 4m });
            servico.Incluir(9315, new AliquotaSimplesNacional { asn_mes = 1, asn_ano = 2001, asn_percaliquota = 6m });
            // Expects 6, 9315's rate, and not 4, 9313's rate, for the same January 2001.
            Assert.Equal(6m, servico.Listar(9315, 1, 2001).asn_percaliquota);

            // Each name below contains "9315", the text searched for next.
            new HistoricoAppService().Incluir(9315, "ALUGUEL 9315", 1, true);
            // A subgroup needs a group, so the group is created first and its gru_id is passed in.
            new SubGrupoAppService().Incluir(9315, new GrupoProdutoAppService().Incluir(9315, "MOVEIS 9315", true).gru_id, "MESAS 9315", true);
            EmpresaTeste.Sql("insert into condicaopagamento (cpg_id, emp_id, cpg_descricao, cpg_ativo, cpg_codigo) values (931501, 9315, 'PRAZO 9315', true, 1) on conflict do nothing;");
            // Exactly one history matches "9315" in company 9315.
            Assert.Single(new HistoricoAppService().BuscarHistorico(9315, "9315"));
            // The same text searched as company 9313 finds none of 9315's history, subgroup or
            // payment condition.
            Assert.Empty(new HistoricoAppService().BuscarHistorico(9313, "9315"));
            Assert.Empty(new SubGrupoAppService().BuscarSubGrupo(9313, "9315"));
            Assert.Empty(new CondicaoPagamentoAppService().BuscarCondicaoPagamento(9313, "9315"));
        }
    }
}
