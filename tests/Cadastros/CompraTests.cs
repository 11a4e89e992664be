using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Tests.Application;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>A ordem de compra recebida pela nota de entrada, com um item da nota desmembrado em dois produtos; e recebida com duplicatas a pagar.</summary>
    [Collection("BancoDados")]
    public class CompraTests
    {
        public CompraTests()
        {
            EmpresaTeste.Criar(9309);
            CadastrosTeste.LocalEmSaoPaulo(9309);
            CadastrosTeste.Produto(9309, 930901, "CAFE 500G");
            CadastrosTeste.Produto(9309, 930902, "XICARA");
            CadastrosTeste.Produto(9309, 930903, "PIRES");
            EmpresaTeste.Sql(@"
insert into pessoa (pes_id, emp_id, pes_nome, pes_fisicajuridica, pes_datainclusao, pes_ativo, pes_cliente, pes_fornecedor, pes_vendedor, pes_transportador, pes_funcionario, pes_motorista, pes_orgaopublico, pes_contato, pes_parceiro)
  values (930901, 9309, 'TORREFACAO LTDA', 2, {0}, true, false, true, false, false, false, false, false, false, false) on conflict do nothing;
insert into pessoajuridica (pej_id, pes_id, pej_cnpj, pej_baixadoreceita, pej_naoimprimirduplicatas) values (930901, 930901, '93093093000127', false, false) on conflict do nothing;
insert into fornecedor (for_id, pes_id, for_codigo, for_ativo, for_datainclusao, for_dataalteracao) values (930901, 930901, 1, true, {0}, {0}) on conflict do nothing;
insert into tipoendereco (tpe_id, tpe_descricao, tpe_ativo) values (1, 'COMERCIAL', true) on conflict do nothing;
insert into correlacaocfop (crr_id, cfop_entrada, cfop_saida, crr_tiponota) values (930901, '1102', '5102', 1) on conflict do nothing;
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_cepagencia, ctc_ativo, ctc_dataultimofechamento) values (930901, 9309, 9309, 1, 'CAIXA', '', true, {0}) on conflict do nothing;",
                DateTime.Today.AddDays(-1));
        }

        private static ItemNotaEntrada Item(string ean, decimal qtde, decimal valor, long produto, List<ListaDeItens> desmembrados = null)
        {
            return new ItemNotaEntrada
            {
                nfi_ean = ean, nfi_ncm = "09012100", nfi_cfop = "5102", nfi_unidademedida = "UN", nfi_qtde = qtde, nfi_valorunitario = valor, cet_codigo = "9999999",
                nfi_qtdeembalagem = qtde, nfi_vlrunitembalagem = valor, nfi_undmedembalagem = "UN",
                produtoMelbeTro = new ProdutoMelbeTro { pro_id = produto }, listaDeItens = desmembrados ?? new List<ListaDeItens>()
            };
        }

        [Fact]
        public void NotaDeEntradaRecebeAOrdemDeCompraInteira()
        {
            var ordem = new OrdemCompraAppService().Incluir(9309, 9309, 9309, new OrdemCompra
            {
                for_id = 930901, orc_valortotal = 74m, itens = new List<OrdemCompraItem>
                {
                    new OrdemCompraItem { pro_id = 930901, ocp_quantidade = 10, ocp_valorun = 5m },
                    new OrdemCompraItem { pro_id = 930902, ocp_quantidade = 2, ocp_valorun = 6m },
                    new OrdemCompraItem { pro_id = 930903, ocp_quantidade = 4, ocp_valorun = 3.5m },
                }
            });

            var nota = new NotaFiscalEntradaAppService().Incluir(9309, 9309, new NotaFiscalEntrada
            {
                ctc_id = 930901, ntf_ambiente = 2, ntf_identificadordestino = 1, ntf_tipoemissao = 1, ntf_tipooperacao = 1, ntf_status = 100, ntf_modelo = "55", ntf_protocolonfe = "135260000012345",
                dataautorizacao = DateTime.Now, ordemDeCompra = new OrdemDeCompra { orc_id = ordem.orc_id },
                transportadora = new NotaFiscalTransportadora { ntf_modalidadefrete = 9 },
                dadosFornecedor = new DadosFornecedorEntrada
                {
                    nomeEmpresa = "TORREFACAO LTDA", ntf_nomefantasiaemitente = "TORREFACAO", ntf_cnpjcpfemit = "93093093000127", ntf_ufemitente = "SP", ntf_codigoibgemunemitente = 3550308,
                    endereco = new EnderecoFornecedorEntrada { ntf_logradouroemitente = "RUA DO CAFE", ntf_numeroenderecoemitente = "5", ntf_bairroemitente = "CENTRO", ntf_municipioemitente = "SAO PAULO", est_sigla = "SP", ntf_cepemitente = "01393001", ntf_bacenpaisemitente = 1058, ntf_paisemitente = "BRASIL" }
                },
                dadosDestinatario = new DadosNotaEntrada { ntf_chavenfe = "35261293093093000127550010000012341000012345", ntf_numero = 1234, ser_serie = "1", ntf_dataemissao = DateTime.Today, ntf_datainclusao = DateTime.Today, ntf_dhsaient = DateTime.Now },
                itensNf = new List<ItemNotaEntrada>
                {
                    Item("7891000000011", 10, 5m, 930901),
                    // Um jogo de xícaras com pires na nota, que entra como dois produtos.
                    Item("7891000000028", 2, 13m, 930902, new List<ListaDeItens>
                    {
                        new ListaDeItens { pro_id = 930902, nfi_qtde = 2, nfi_custoinformado = 6m },
                        new ListaDeItens { pro_id = 930903, nfi_qtde = 4, nfi_custoinformado = 3.5m },
                    }),
                },
                faturamento = new FaturamentoEntrada { duplicatas = new List<DuplicataEntrada>(), formaPgto = new List<NotaFiscalFaturamento>() },
                totaisNf = new TotaisNotaEntrada { vlrTotalNfe = 76m }
            });

            using (var contexto = new MelbeTroContext())
            {
                Assert.Equal(new[] { 10m, 2m, 4m }, new[] { 930901, 930902, 930903 }.Select(p => contexto.Database.SqlQuery<decimal>("select f_qtdeestoque({0}, 9309, null)", p).Single()).ToArray());
                Assert.Equal(3, contexto.Set<Entidades.NotaFiscalItem>().Count(i => i.ntf_id == nota.ntf_id && i.nfi_cfop.CodigoCfop == "1102"));
                Assert.Equal((int)MelbeTro.Domain.Enuns.StatusOrdemCompra.RecebimentoTotal, contexto.Set<Entidades.OrdemCompra>().Single(o => o.orc_id == ordem.orc_id).orc_status);
                Assert.Equal(76m, contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.ntf_id == nota.ntf_id).mcc_valor);
            }
        }

        [Fact]
        public void OrdemRecebidaComDuplicatasGeraAsParcelasAPagar()
        {
            CadastrosTeste.Produto(9309, 930904, "FILTRO");
            var servico = new OrdemCompraAppService();
            var ordem = servico.Incluir(9309, 9309, 9309, new OrdemCompra
            {
                for_id = 930901, orc_nropedido = "PED-930904", orc_valortotal = 40m, itens = new List<OrdemCompraItem> { new OrdemCompraItem { pro_id = 930904, ocp_quantidade = 8, ocp_valorun = 5m } }
            });
            long item;
            using (var contexto = new MelbeTroContext())
                item = contexto.Set<Entidades.OrdemCompraItem>().Single(i => i.orc_id == ordem.orc_id).ocp_id;

            Assert.True(servico.ReceberOrdemDeCompra(9309, 9309, new ReceberOrdemCompra
            {
                orc_id = ordem.orc_id, for_id = 930901, orc_nropedido = "PED-930904", gerarMovimentacaoFinanceira = true, contaGerencial = new ReceberOrdemCompraContaGerencial(),
                faturamento = new ReceberOrdemCompraFaturamento { duplicatas = new List<FaturamentoDuplicatas>
                {
                    new FaturamentoDuplicatas { vDup = 15m, dVenc = DateTime.Today.AddDays(30), duplicata = "1" }, new FaturamentoDuplicatas { vDup = 25m, dVenc = DateTime.Today.AddDays(60), duplicata = "2" }
                } },
                itens = new List<ReceberOrdemCompraItem> { new ReceberOrdemCompraItem { ocp_id = item, pro_id = 930904, ocp_quantidade = 8, ocp_valorun = 5m, ocp_faltareceber = 8 } }
            }));

            using (var contexto = new MelbeTroContext())
            {
                Assert.Equal((int)MelbeTro.Domain.Enuns.StatusOrdemCompra.RecebimentoTotal, contexto.Set<Entidades.OrdemCompra>().Single(o => o.orc_id == ordem.orc_id).orc_status);
                var conta = contexto.Set<Entidades.ContaPagarReceber>().Single(c => c.loc_id == 9309 && c.cpr_numerodocumento == "PED-930904");
                Assert.Equal(new[] { 15m, 25m }, contexto.Set<Entidades.Parcela>().Where(p => p.cpr_id == conta.cpr_id).OrderBy(p => p.prc_numeroparcela).Select(p => p.prc_valor).ToArray());
            }
        }
    }
}
