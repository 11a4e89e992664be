/*
 * Tests for the report services, all run against the shared database. The constructor seeds
 * company 9311 with two products and a person, and company 9312 with a product of its own so that
 * filtering by company can be seen. One test saves a report definition to the MongoDB repository
 * and runs it through RelatorioAppService. Other tests call the fixed report services, such as
 * client, product, local, address, salesperson and order, passing JSON filter arrays. The
 * remaining tests cover saving a new report group, the dashboard stock cost and monthly result,
 * and the overdue totals by age band. That last test fixes all its dates so the bands do not
 * depend on the current day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Application.Reports;
using MelbeTro.Data.Repositories;
using API = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>Um relatório montado pela definição guardada no MongoDB: colunas, parâmetro da empresa e filtro do usuário.</summary>
    [Collection("BancoDados")]
    public class RelatorioTests
    {
        /// <summary>
        /// The product "CANETA DE OUTRA EMPRESA" belongs to company 9312. It would also match the
        /// text "caneta", so it shows whether reports stay within the requested company.
        /// </summary>
        public RelatorioTests()
        {
            EmpresaTeste.Criar(9311);
            EmpresaTeste.Criar(9312);
            EmpresaTeste.Produto(9311, 931101, "CANETA AZUL");
            EmpresaTeste.Produto(9311, 931102, "LAPIS");
            EmpresaTeste.Produto(9312, 931201, "CANETA DE OUTRA EMPRESA");
            EmpresaTeste.Pessoa(9311, 931101, "MARIA CLIENTE");
        }

        [Fact]
        public void RelatorioDeProdutosFiltraPelaEmpresaEPeloTexto()
        {
            // The definition holds one data source over the produto entity with two displayed
            // columns. Its parameters are emp_id, marked internal, and pro_descricao, marked for
            // the user to fill. Each JSON field is a string that the report service parses.
            var relatorio = new Relatorio
            {
                Nome = "PRODUTOS",
                DataSources = new List<DataSourceRelatorios>
                {
                    new DataSourceRelatorios
                    {
                        Nome = "Produtos", Entidade = "produto", Relacionamento = "[]",
                        AtributoPrincipal = "[{\"possui\": false, \"listarApenasPrincipal\": false}]",
                        Atributos = "[{\"nome\": \"pro_codigo\", \"nomeExibir\": \"Código\"}, {\"nome\": \"pro_descricao\", \"nomeExibir\": \"Descrição\"}]",
                        Parametros = "[{\"nome\": \"emp_id\", \"entidadeParametro\": \"produto\", \"interno\": true, \"tipo\": \"int\"},"
                                   + " {\"nome\": \"pro_descricao\", \"entidadeParametro\": \"produto\", \"utilizar\": true, \"tipo\": \"string\"}]"
                    }
                }
            };
            // The report must be in MongoDB before it can be run, and Incluir is expected to give
            // it the Id used on the next line.
            new MongoDbRepository<Relatorio>().Incluir(relatorio);

            // The user filter gives pro_descricao the value "caneta" in lower case. The internal
            // emp_id is expected to come from the company argument 9311.
            var linhas = new RelatorioAppService().RetornaDadosRelatorio(relatorio.Id, 9311, 9311, null, "[{\"nome\": \"pro_descricao\", \"tipo\": \"string\", \"model\": \"caneta\"}]");

            // Rows are keyed by each column's nomeExibir, not by the field name. Only CANETA AZUL
            // matches: LAPIS fails the text filter and the other company's pen fails the company
            // filter.
            Assert.Equal("CANETA AZUL", (string)linhas.Single()["Descrição"]);
            // The code column is expected to come back as a long with the value 931101.
            Assert.Equal(931101L, (long)linhas.Single()["Código"]);
        }

        [Fact]
        public void RelatoriosDeClienteProdutoLojaEEnderecoTrazemSuasLinhas()
        {
            CadastrosTeste.LocalEmSaoPaulo(9311);
            // The product gets an EAN, and the person gets a cliente row with code 77 plus a main
            // address on lcd_id 9311. This gives the client, product and address reports one row
            // each to find.
            EmpresaTeste.Sql(@"
update produto set pro_ean = '7891234567895', pro_kitcomposicao = false where pro_id = 931101;
insert into cliente (cli_id, pes_id, cli_codigo, cli_naoprotestar, cli_ativo, cli_datainclusao, cli_dataalteracao, cli_vendasomenteavista, cli_clientecontribuinteicms, cli_prospect)
  values (931101, 931101, 77, false, true, {0}, {0}, false, false, false) on conflict do nothing;
insert into tipoendereco (tpe_id, tpe_descricao, tpe_ativo) values (1, 'COMERCIAL', true) on conflict do nothing;
insert into pessoaendereco (pee_id, pes_id, lcd_id, tpe_id, pee_ativo, pee_enderecoprincipal, pee_numero) values (931101, 931101, 9311, 1, true, true, '10') on conflict do nothing;", DateTime.Now);

            // Filtering the client report by the name "maria" should return the single client,
            // with internal code 77.
            Assert.Equal(77L, new ClienteRptAppService().Listar(9311, JArray.Parse("[{\"nome\": \"nome\", \"model\": \"maria\"}]")).Single().codigo_Interno_Cliente);
            // The barcode filter and the description filter are both applied, and only CANETA AZUL
            // satisfies both.
            var produtos = new ProdutoRptAppService().Listar(9311, JArray.Parse("[{\"nome\": \"codigoBarras\", \"model\": \"7891234567895\"}, {\"nome\": \"descricaoProduto\", \"model\": \"caneta\"}]"));
            Assert.Equal("CANETA AZUL", produtos.Single().descricao_Produto);
            // The local report for company 9311 and local 9311 is expected to return a single row.
            var loja = new EmpresaLocalRptAppService().Listar(9311, 9311).Single();
            Assert.Equal("SAO PAULO", loja.cidade_Endereco_Empresa);
            // An empty filter array lists every address of the company, which here is only the one
            // inserted above.
            Assert.Equal("SAO PAULO", new PessoaEnderecoRptAppService().Listar(9311, new JArray()).Single().cidade);
        }

        [Fact]
        public void RelatorioDaLojaDeEmpresaSemMatrizTrazALoja()
        {
            // Company 9312's local is set to not be the head office, yet the local report must
            // still list it.
            EmpresaTeste.Sql("update local set loc_matriz = false where loc_id = 9312;");

            Assert.Equal(9312L, new EmpresaLocalRptAppService().Listar(9312, 9312).Single().codigo_Filial);
        }

        [Fact]
        public void RelatorioDeVendedoresFiltraPeloNome()
        {
            EmpresaTeste.Pessoa(9311, 931102, "ANA VENDEDORA");
            EmpresaTeste.Pessoa(9311, 931103, "BETO VENDEDOR");
            // Two salespeople at local 9311, so the name filter has a second row to exclude.
            EmpresaTeste.Sql(@"
insert into vendedor (ven_id, pes_id, loc_id, ven_externo, ven_consideradesconto, ven_ativo) values (931102, 931102, 9311, false, false, true), (931103, 931103, 9311, false, false, true) on conflict do nothing;");

            // "ana" matches ANA VENDEDORA only.
            Assert.Equal("ANA VENDEDORA", new VendedorRptAppService().Listar(9311, JArray.Parse("[{\"nome\": \"nome\", \"model\": \"ana\"}]")).Single().nome_Vendedor);
        }

        [Fact]
        public void RelatoriosDoPedidoTrazemItensCondicaoDePagamentoEHistorico()
        {
            // A payment form and a payment condition for company 9311, which the order's payment
            // line refers to.
            EmpresaTeste.Sql(@"
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9311, 9311, 'BOLETO', true, true, 4, false, false, 1, false, false, 4) on conflict do nothing;
insert into condicaopagamento (cpg_id, emp_id, cpg_descricao, cpg_ativo, cpg_codigo) values (9311, 9311, '30/60 DIAS', true, 1) on conflict do nothing;");
            // The order has one item of 2 × 10 = 20, and a payment line of 20 that uses both
            // records inserted above.
            var pedido = new PedidoAppService().IncluirPedido(new API.Pedido
            {
                emp_id = 9311, loc_id = 9311, usu_id = 9311, pes_id = 931101, ped_dataprevisaoentrega = DateTime.Today, ped_datavalidade = DateTime.Today.AddDays(10),
                pes_cep = "01310100", pes_cidade = "SAO PAULO", pes_uf = "SP", pes_bairro = "CENTRO", pes_nroestabelecimento = "10", pes_endereco = "RUA A", pes_telefone = "1133334444",
                ped_valorTotalitens = 20m, fatura = new List<API.FaturaPedido> { new API.FaturaPedido { fpg_id = 9311, cpg_id = 9311, pfp_valor = 20m } },
                itensPedido = new List<API.ItemPedido> { new API.ItemPedido { pro_id = 931101, pdi_quantidade = 2, pdi_valorunitario = 10m, pdi_valortotal = 20m } }
            });
            // The order id is joined into the JSON unquoted, so the filter's model is a number.
            var filtro = JArray.Parse("[{\"nome\": \"codigoPedido\", \"model\": " + pedido.ped_id + "}]");

            // The item report is queried by order id directly and returns the single line,
            // totalling 20.
            Assert.Equal(20m, new PedidoItemRptAppService().Listar(9311, pedido.ped_id).Single().valor_Total);
            // The payment report, filtered by order code, shows the description of the condition
            // used.
            Assert.Equal("30/60 DIAS", new PedidoFormaPagtoRptAppService().Listar(9311, filtro).Single().descricao_Condicao_Pagamento);
            // A newly created order is expected to have a single history row, with status ABERTO.
            Assert.Equal("ABERTO", new PedidoHistoricoRptAppService().Listar(9311, filtro).Single().descricao_Status_Pedido);
        }

        [Fact]
        public void RelatorioDaEmpresaGuardaOGrupoNovoSemLocal()
        {
            // The JSON describes a report for company 9311 with no local and a group marked as
            // new. Saving the report is expected to create the group as well.
            var relatorio = new RelatorioAppService().Incluir(JObject.Parse(@"{""emp_id"": 9311, ""loc_id"": null, ""finalizar"": {""DisponivelProducao"": true}, ""estruturaRelatorio"": {},
                ""fonteDados"": {""listaDataSourceUtilizado"": []}, ""informacoesBasicas"": {""nome"": ""VENDAS"", ""listaGrupo"": [{""novo"": true, ""nome"": ""GERENCIAIS""}]}}"));

            // The saved report must list exactly one group, and that group can be fetched by its
            // Id through GrupoRelatorioAppService.
            var grupo = new GrupoRelatorioAppService().BuscarPorId(relatorio.Grupos.Single().Id);
            Assert.Equal("GERENCIAIS", grupo.Nome);
            // The report had no local, so the new group is stored without one.
            Assert.Null(grupo.loc_id);
        }

        [Fact]
        public void DashboardMostraCustoDoEstoqueEResultadoDoMes()
        {
            // 10 units of LAPIS at an average cost of 2.5, plus two cash movements dated today:
            // 225.50 and 40.
            EmpresaTeste.Sql(@"
insert into produtoestoque (loc_id, pro_id, pre_tiporegistro, pre_qtde, pre_dataposicao, pre_valorcustomedio) values (9311, 931102, 3, 10, {0}, 2.5);
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia, ctc_emailgerente) values (9311, 9311, 9311, 1, 'CAIXA', true, {0}, '', '') on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa) values
  (931101, 9311, 9311, {0}, 225.50, 2, false, false, false), (931102, 9311, 9311, {0}, 40, 1, false, false, false);", DateTime.Today);

            // Stock cost of LAPIS: 10 × 2.5 = 25.
            Assert.Equal(25m, new DashboardAppService().ListarEstoqueProduto(9311, null, null, null, null).Single(e => e.produto == "LAPIS").vlr_custo_medio);
            var mes = new DashboardAppService().ListarRecDespAnual(9311, null, null, null, null).Single();
            // 225.50 counts as revenue and 40 as expense, so the month's result is 225.50 − 40 =
            // 185.50.
            Assert.Equal(new[] { 225.50m, 40m, 185.50m }, new[] { mes.vlr_total_receita, mes.vlr_total_despesa, mes.vlr_resultado });
        }

        [Fact]
        public void InadimplenciaSomaOAbertoPorFaixaDeAtraso()
        {
            // Three open parcels of one receivable, due 2026-03-01 (300), 2026-06-15 (200) and
            // 2026-07-10 (100). There is also one cheque of 50 that is good for 2026-05-20.
            EmpresaTeste.Sql(@"
insert into banco (ban_id, ban_digitoverificador, ban_descricao, ban_emiteboleto) values ('001', '9', 'BANCO DO BRASIL', true) on conflict do nothing;
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia, ctc_emailgerente) values (9311, 9311, 9311, 1, 'CAIXA', true, '2026-06-01', '', '') on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa)
  values (931109, 9311, 9311, '2026-05-20', 50, 2, false, false, true) on conflict do nothing;
insert into cheque (chq_id, loc_id, ban_id, mcc_id, pes_id, chq_agencia, chq_numero, chq_dataemissao, chq_bompara, chq_valor, chq_status)
  values (931101, 9311, '001', 931109, 931101, '1234', '000101', '2026-05-01', '2026-05-20', 50, 5) on conflict do nothing;
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values (931101, 9311, 931101, 3, 1, '2026-01-01', false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values
  (931101, 931101, 1, 300, '2026-03-01', 0, false), (931102, 931101, 2, 200, '2026-06-15', 0, false), (931103, 931101, 3, 100, '2026-07-10', 0, false) on conflict do nothing;");
            var servico = new AnaliseInadimplenciaClientesAppService();

            // The reference date is 2026-06-30. On that date the 300 parcel is 121 days late and
            // the 200 parcel is 15 days late, while the 100 parcel is not yet due.
            var crediario = servico.ListarCrediario(9311, "9311", "2026-06-30").Single();
            // Not yet due 100, up to 30 days 200, up to 150 days 300. Overdue total 500 = 200 +
            // 300, and grand total 600. The 50 matches the 300 that is more than 30 days late,
            // taken as a share of 600.
            Assert.Equal(new[] { 100m, 200m, 300m, 500m, 600m, 50m }, new[] { crediario.Vlr_AVencer, crediario.Vlr_Ate30dias, crediario.Vlr_Ate150dias, crediario.Vlr_Vencidos, crediario.Vlr_Total, crediario.Vlr_Indicador_Acima30dias });
            // The cheque's date is 41 days before the reference date, so its 50 falls in the
            // up-to-60-days band.
            Assert.Equal(50m, servico.ListarCheques(9311, "9311", "2026-06-30").Single().Vlr_Ate60dias);
            // No card receivables were inserted, so the card total is 0.
            Assert.Equal(0m, servico.ListarCartoes(9311, "9311", "2026-06-30").Single().Vlr_Total);
            // Overall total 650 = 600 from the receivable, plus 50 from the cheque, plus 0 from
            // cards.
            Assert.Equal(650m, servico.ListarTodos(9311, "9311", "2026-06-30").Single().Vlr_Total);
        }
    }
}
