/*
 * Tests the purchase flow against the shared database: the constructor seeds company 9309 with a
 * São Paulo address, products, a supplier person with its CNPJ, a CFOP correlation and a cash
 * current account. Each test then posts entry invoices through NotaDeEntrada or the XML import, or
 * purchase orders through OrdemCompraAppService, and checks the results by querying
 * MelbeTroContext directly: stock, invoice items, order status, current account movements and
 * payables. The "BancoDados" collection keeps these tests from running in parallel with the other
 * classes that touch the same database. Rows persist between tests, so each test uses its own
 * invoice number and, where stock is checked, its own product.
 */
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
    /// <summary>A ordem de compra recebida pela nota de entrada, com um item da nota desmembrado em dois produtos; notas de entrada digitada e do XML com a conta a pagar; e a ordem recebida com duplicatas a pagar.</summary>
    [Collection("BancoDados")]
    public class CompraTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this seeding runs before each one; every
        /// insert uses "on conflict do nothing" so repeated runs leave the existing rows in place
        /// instead of failing.
        /// </summary>
        public CompraTests()
        {
            // The company and its location must exist first, because LocalEmSaoPaulo updates the
            // address row whose id is the same 9309.
            EmpresaTeste.Criar(9309);
            CadastrosTeste.LocalEmSaoPaulo(9309);
            // CadastrosTeste.Produto also clears the composition-kit flag, so the entity can load
            // these products.
            CadastrosTeste.Produto(9309, 930901, "CAFE 500G");
            CadastrosTeste.Produto(9309, 930902, "XICARA");
            CadastrosTeste.Produto(9309, 930903, "PIRES");
            // The fornecedor row ties the supplier to person 930901, whose CNPJ matches the one
            // the invoices send. The correlation row maps exit CFOP 5102, which the items carry,
            // to entry CFOP 1102, which the first test expects on the stored items. Current
            // account 930901 is the one NotaDeEntrada pays from. {0} is yesterday, so the
            // account's last closing date falls before today's postings.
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

        /// <summary>
        /// Builds one invoice line whose package quantity and unit value repeat qtde and valor.
        /// With desmembrados left null the list is empty and the line enters as the single product
        /// in produtoMelbeTro; when given, each entry splits the line into its own product,
        /// quantity and informed cost.
        /// </summary>
        private static ItemNotaEntrada Item(string ean, decimal qtde, decimal valor, long produto, List<ListaDeItens> desmembrados = null)
        {
            return new ItemNotaEntrada
            {
                nfi_ean = ean, nfi_ncm = "09012100", nfi_cfop = "5102", nfi_unidademedida = "UN", nfi_qtde = qtde, nfi_valorunitario = valor, cet_codigo = "9999999",
                nfi_qtdeembalagem = qtde, nfi_vlrunitembalagem = valor, nfi_undmedembalagem = "UN",
                produtoMelbeTro = new ProdutoMelbeTro { pro_id = produto }, listaDeItens = desmembrados ?? new List<ListaDeItens>()
            };
        }

        /// <summary>A nota de entrada digitada (NotaFiscalEntrada/Incluir) do fornecedor 930901, paga pelo caixa 930901.</summary>
        private static Entidades.NotaFiscal NotaDeEntrada(long numero, OrdemDeCompra ordem, List<DuplicataEntrada> duplicatas, decimal total, params ItemNotaEntrada[] itens)
        {
            // Company and location are both 9309. The status, protocol and authorization date make
            // the note look authorized. ordem may be null for a note without a purchase order.
            // Only the duplicates list is filled in billing, with an empty payment-method list,
            // and the total is given only as vlrTotalNfe.
            return new NotaFiscalEntradaAppService().Incluir(9309, 9309, new NotaFiscalEntrada
            {
                ctc_id = 930901, ntf_ambiente = 2, ntf_identificadordestino = 1, ntf_tipoemissao = 1, ntf_tipooperacao = 1, ntf_status = 100, ntf_modelo = "55", ntf_protocolonfe = "135260000012345",
                dataautorizacao = DateTime.Now, ordemDeCompra = ordem,
                transportadora = new NotaFiscalTransportadora { ntf_modalidadefrete = 9 },
                dadosFornecedor = new DadosFornecedorEntrada
                {
                    nomeEmpresa = "TORREFACAO LTDA", ntf_nomefantasiaemitente = "TORREFACAO", ntf_cnpjcpfemit = "93093093000127", ntf_ufemitente = "SP", ntf_codigoibgemunemitente = 3550308,
                    endereco = new EnderecoFornecedorEntrada { ntf_logradouroemitente = "RUA DO CAFE", ntf_numeroenderecoemitente = "5", ntf_bairroemitente = "CENTRO", ntf_municipioemitente = "SAO PAULO", est_sigla = "SP", ntf_cepemitente = "01393001", ntf_bacenpaisemitente = 1058, ntf_paisemitente = "BRASIL" }
                },
                dadosDestinatario = new DadosNotaEntrada { ntf_chavenfe = Chave(numero), ntf_numero = numero, ser_serie = "1", ntf_dataemissao = DateTime.Today, ntf_datainclusao = DateTime.Today, ntf_dhsaient = DateTime.Now },
                itensNf = itens.ToList(),
                faturamento = new FaturamentoEntrada { duplicatas = duplicatas, formaPgto = new List<NotaFiscalFaturamento>() },
                totaisNf = new TotaisNotaEntrada { vlrTotalNfe = total }
            });
        }

        /// <summary>
        /// A fixed prefix, the number zero-padded to nine digits and a fixed suffix give a
        /// 44-character key; for example 1234 becomes "000001234" in the middle. Each test uses a
        /// different number (1234 to 1238), so no two notes share a key.
        /// </summary>
        private static string Chave(long numero) => "3526129309309300012755001" + numero.ToString("D9") + "1000012345";

        /// <summary>
        /// The first line is 10 × 5,00 = 50,00 and the second 2 × 13,00 = 26,00, so the note total
        /// is 76,00. The split of the second line, 2 × 6,00 + 4 × 3,50 = 26,00, matches that line's
        /// value.
        /// </summary>
        [Fact]
        public void NotaDeEntradaRecebeAOrdemDeCompraInteira()
        {
            // The order lists exactly the quantities the note will bring: 10 coffee, 2 cups and 4
            // saucers.
            var ordem = new OrdemCompraAppService().Incluir(9309, 9309, 9309, new OrdemCompra
            {
                for_id = 930901, orc_valortotal = 74m, itens = new List<OrdemCompraItem>
                {
                    new OrdemCompraItem { pro_id = 930901, ocp_quantidade = 10, ocp_valorun = 5m },
                    new OrdemCompraItem { pro_id = 930902, ocp_quantidade = 2, ocp_valorun = 6m },
                    new OrdemCompraItem { pro_id = 930903, ocp_quantidade = 4, ocp_valorun = 3.5m },
                }
            });

            // No duplicates are sent, so the test expects the 76,00 to be paid straight from the
            // current account.
            var nota = NotaDeEntrada(1234, new OrdemDeCompra { orc_id = ordem.orc_id }, new List<DuplicataEntrada>(), 76m,
                Item("7891000000011", 10, 5m, 930901),
                // Um jogo de xícaras com pires na nota, que entra como dois produtos.
                Item("7891000000028", 2, 13m, 930902, new List<ListaDeItens>
                {
                    new ListaDeItens { pro_id = 930902, nfi_qtde = 2, nfi_custoinformado = 6m },
                    new ListaDeItens { pro_id = 930903, nfi_qtde = 4, nfi_custoinformado = 3.5m },
                }));

            // A fresh context reads what the service committed, not anything cached by the
            // service.
            using (var contexto = new MelbeTroContext())
            {
                // f_qtdeestoque is queried per product at location 9309. Stock of 2 and 4 shows
                // that the split line entered as its two component products, not as 2 units of the
                // line's own product 930902.
                Assert.Equal(new[] { 10m, 2m, 4m }, new[] { 930901, 930902, 930903 }.Select(p => contexto.Database.SqlQuery<decimal>("select f_qtdeestoque({0}, 9309, null)", p).Single()).ToArray());
                // Three stored items come from one plain line plus the two split entries, and each
                // carries CFOP 1102, the entry code correlated with the 5102 the lines were sent
                // with.
                Assert.Equal(3, contexto.Set<Entidades.NotaFiscalItem>().Count(i => i.ntf_id == nota.ntf_id && i.nfi_cfop.CodigoCfop == "1102"));
                // Every ordered quantity was received, so the order's status is expected to be
                // total receipt.
                Assert.Equal((int)MelbeTro.Domain.Enuns.StatusOrdemCompra.RecebimentoTotal, contexto.Set<Entidades.OrdemCompra>().Single(o => o.orc_id == ordem.orc_id).orc_status);
                // Single fails on zero or several rows, so exactly one current account movement
                // must be tied to the note, for its full total.
                Assert.Equal(76m, contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.ntf_id == nota.ntf_id).mcc_valor);
            }
        }

        /// <summary>
        /// The seeded person already holds the note's CNPJ but is not flagged as a supplier.
        /// </summary>
        [Fact]
        public void NotaDeEntradaDeUmaPessoaAindaNaoFornecedoraUsaAMesmaPessoa()
        {
            // The constructor's insert for this person does not overwrite, so the flag stays as
            // set here.
            EmpresaTeste.Sql("update pessoa set pes_fornecedor = false where pes_id = 930901;");
            // A product of its own keeps this note's stock apart from the other tests'.
            CadastrosTeste.Produto(9309, 930906, "FILTRO");

            // No purchase order and no duplicates; the total of 8,00 is one unit at 8,00.
            var nota = NotaDeEntrada(1237, null, new List<DuplicataEntrada>(), 8m, Item("7891000000042", 1, 8m, 930906));

            // The note must point to the existing person 930901, and only one legal person with
            // that CNPJ may exist in company 9309, so none was created for it; the count is
            // widened to long? to share the array.
            using (var contexto = new MelbeTroContext())
                Assert.Equal(new long?[] { 930901, 1 }, new long?[] { nota.pes_id, contexto.Set<Entidades.PessoaJuridica>().Count(p => p.pej_cnpj.Numero == "93093093000127" && p.Pessoa.emp_id == 9309) });
        }

        /// <summary>
        /// The two duplicates add up to 20,00 + 26,00 = 46,00, which equals the line's 4 × 11,50
        /// and the note total.
        /// </summary>
        [Fact]
        public void NotaDeEntradaComDuplicatasGeraAContaAPagar()
        {
            // Its own product, as in the other tests that post notes.
            CadastrosTeste.Produto(9309, 930905, "COADOR");

            // A primeira duplicata vence hoje e a segunda, a 30 dias, entra paga: as duas ficam liquidadas.
            var nota = NotaDeEntrada(1235, null, new List<DuplicataEntrada>
            {
                new DuplicataEntrada { vDup = 20m, dVenc = DateTime.Today }, new DuplicataEntrada { vDup = 26m, dVenc = DateTime.Today.AddDays(30), quitar = true }
            }, 46m, Item("7891000000035", 4, 11.5m, 930905));

            // Single demands exactly one payable for the note; its installments are then read in
            // installment-number order.
            using (var contexto = new MelbeTroContext())
            {
                var conta = contexto.Set<Entidades.ContaPagarReceber>().Single(c => c.ntf_id == nota.ntf_id);
                Assert.Equal(new[] { (int)MelbeTro.Domain.Enuns.StatusParcela.Liquidada, (int)MelbeTro.Domain.Enuns.StatusParcela.Liquidada }, contexto.Set<Entidades.Parcela>().Where(p => p.cpr_id == conta.cpr_id).OrderBy(p => p.prc_numeroparcela).Select(p => p.prc_status).ToArray());
            }
        }

        /// <summary>Of a Simples Nacional supplier, an item of CSOSN 900, and of a Regime Normal one, an item of ICMS 90; neither with the own-ICMS or the ST group.</summary>
        [Theory]
        [InlineData(1236, 1, "<ICMSSN900><orig>0</orig><CSOSN>900</CSOSN></ICMSSN900>")]
        [InlineData(1238, 3, "<ICMS90><orig>0</orig><CST>90</CST></ICMS90>")]
        public void NotaDeEntradaDoXmlGeraAContaAPagarComOPagamento(long numero, int crt, string icms)
        {
            // Both data rows use this product and the same seeds, whose inserts do not overwrite,
            // so the second row meets the rows the first one left.
            CadastrosTeste.Produto(9309, 930907, "CAFE EM GRAOS");
            // Seeds what the XML import needs: payment method 930901, model 55, a management
            // account with its category, an operation type, and fiscal operation 930901 with every
            // tax-calculation flag false, which the DTO passes as ope_id.
            EmpresaTeste.Sql(@"insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (930901, 9309, 'BOLETO', true, false, 5, false, false, 1, false, false, 2) on conflict do nothing;
insert into modelodocfiscal (mdf_id, mdf_descricao, mdf_ativa) values ('55', 'NF-e', true) on conflict do nothing;
insert into categoriacontagerencial (ctc_id, emp_id, ctc_descricao, ctc_receitadespesa, ctc_ativa) values (930901, 9309, 'DESPESAS', 1, true) on conflict do nothing;
insert into contagerencial (ctg_id, emp_id, ctc_id, ctg_descricao, ctg_ativo) values (930901, 9309, 930901, 'COMPRAS', true) on conflict do nothing;
insert into tipooperacao (tip_id, tip_descricao, tip_ativo, tip_finalidadenfe, tip_entradasaida) values (930901, 'COMPRA', true, 1, 0) on conflict do nothing;
insert into operacaofiscal (ope_id, loc_id, tip_id, ctg_id, ope_descricao, ope_ativo, ope_calculaicms, ope_calculaissqn, ope_calculapiscofins, ope_calculaipi, ope_calculaicmsst,
  ope_indicadorpresenca, ope_alteracontagerencial, ope_calculacomissao, ope_tipoprecoutilizar, ope_calcularetencao, ope_notaimportacao, ope_notaprodutorrural, ope_codigo)
  values (930901, 9309, 930901, 930901, 'COMPRA', true, false, false, false, false, false, 1, false, false, 1, false, false, false, 1) on conflict do nothing;");
            // A minimal NF-e XML: the Id is "NFe" plus the same key the DTO sends, CRT and the
            // ICMS group come from the data row, and the single item is 2 × 25 = 50. PIS and
            // COFINS use the non-taxed group with CST 07.
            string xml = "<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><NFe><infNFe versao=\"4.00\" Id=\"NFe" + Chave(numero) + "\"><ide><idDest>1</idDest><cMunFG>3550308</cMunFG><tpEmis>1</tpEmis><tpAmb>2</tpAmb>"
                + "</ide><emit><enderEmit><cPais>1058</cPais></enderEmit><CRT>" + crt + "</CRT></emit>"
                + "<det nItem=\"1\"><prod><cProd>7</cProd><xProd>CAFE EM GRAOS</xProd><NCM>09012100</NCM><CFOP>5102</CFOP><uCom>UN</uCom><qCom>2</qCom><vUnCom>25</vUnCom><vProd>50</vProd></prod>"
                + "<imposto><ICMS>" + icms + "</ICMS><PIS><PISNT><CST>07</CST></PISNT></PIS><COFINS><COFINSNT><CST>07</CST></COFINSNT></COFINS></imposto></det></infNFe></NFe><protNFe versao=\"4.00\"><infProt><nProt>135260000012346</nProt></infProt></protNFe></nfeProc>";

            // The sender's CNPJ matches the seeded supplier. XML item 1 is mapped to product
            // 930907 with quantity 2 at cost 25 and CFOP 1102, and billing is one payment of 50
            // with a single installment due in 30 days.
            var nota = new NotaFiscalEntradaAppService().IncluirNotaEntrada(9309, 9309, new NotaFiscalEntradaXML
            {
                xml = xml, ntf_chavenfe = Chave(numero), ntf_numero = numero, mdf_id = "55", ope_id = 930901, ntf_dataemissao = DateTime.Today, ntf_datainclusao = DateTime.Today, ntf_modalidadefrete = 9,
                dadosRemetente = new NotaFiscalEntradaXML.RemetenteDTO { cnpjcpf = "93093093000127", pes_nome = "TORREFACAO LTDA", cep_cep = "01393001", est_sigla = "SP" },
                dadosItens = new List<NotaFiscalEntradaXML.ItensNotaEntradaDTO> { new NotaFiscalEntradaXML.ItensNotaEntradaDTO { nItem = 1, xNcm = "09012100", nfi_cfop = "1102", xValorTotalProduto = 50m,
                    dadosItensSistema = new List<NotaFiscalEntradaXML.ItensSistemaDTO> { new NotaFiscalEntradaXML.ItensSistemaDTO { pro_id = 930907, nfi_qtde = 2, nfi_custoinformado = 25m } } } },
                dadosFaturamento = new List<NotaFiscalEntradaXML.FaturamentoNotaEntradaDTO> { new NotaFiscalEntradaXML.FaturamentoNotaEntradaDTO { fpg_id = 930901, nfp_valor = 50m,
                    parcelas = new List<NotaFiscalEntradaXML.Parcelas> { new NotaFiscalEntradaXML.Parcelas { prc_numeroparcela = 1, prc_valor = 50m, prc_datavencimento = DateTime.Today.AddDays(30) } } } }
            });

            using (var contexto = new MelbeTroContext())
            {
                // Each side uses Single, so there is exactly one payment-method row for the note
                // and exactly one payable, and the payable must point to that payment-method row.
                Assert.Equal(contexto.Set<Entidades.NotaFiscalFormaPgto>().Single(f => f.ntf_id == nota.ntf_id).nfp_id, contexto.Set<Entidades.ContaPagarReceber>().Single(c => c.ntf_id == nota.ntf_id).nfp_id);
                // The one XML item, mapped to one product, yields exactly one stored item.
                Assert.Single(contexto.Set<Entidades.NotaFiscalItem>().Where(i => i.ntf_id == nota.ntf_id));
            }
        }

        /// <summary>
        /// Here the payable comes from receiving the order itself, with no invoice.
        /// </summary>
        [Fact]
        public void OrdemRecebidaComDuplicatasGeraAsParcelasAPagar()
        {
            // Its own product, so this order's receipt does not affect the others' stock.
            CadastrosTeste.Produto(9309, 930904, "FILTRO");
            var servico = new OrdemCompraAppService();
            // 8 × 5,00 = 40,00 for the order total. The order number is what later finds the
            // payable, since no invoice is involved.
            var ordem = servico.Incluir(9309, 9309, 9309, new OrdemCompra
            {
                for_id = 930901, orc_nropedido = "PED-930904", orc_valortotal = 40m, itens = new List<OrdemCompraItem> { new OrdemCompraItem { pro_id = 930904, ocp_quantidade = 8, ocp_valorun = 5m } }
            });
            // The receipt must name the order item by its id, which Incluir does not return, so it
            // is read from the database.
            long item;
            using (var contexto = new MelbeTroContext())
                item = contexto.Set<Entidades.OrdemCompraItem>().Single(i => i.orc_id == ordem.orc_id).ocp_id;

            // ReceberOrdemDeCompra returns a bool. All 8 units are received, with 8 still
            // outstanding beforehand, financial movement is requested, and the duplicates 15,00 +
            // 25,00 add up to the 40,00 order total.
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
                // Receiving everything still outstanding is expected to close the order as a total
                // receipt.
                Assert.Equal((int)MelbeTro.Domain.Enuns.StatusOrdemCompra.RecebimentoTotal, contexto.Set<Entidades.OrdemCompra>().Single(o => o.orc_id == ordem.orc_id).orc_status);
                // The payable is found by location and document number, which must equal the order
                // number given at receipt.
                var conta = contexto.Set<Entidades.ContaPagarReceber>().Single(c => c.loc_id == 9309 && c.cpr_numerodocumento == "PED-930904");
                // One installment per duplicate, in order: 15,00 then 25,00.
                Assert.Equal(new[] { 15m, 25m }, contexto.Set<Entidades.Parcela>().Where(p => p.cpr_id == conta.cpr_id).OrderBy(p => p.prc_numeroparcela).Select(p => p.prc_valor).ToArray());
            }
        }

        [Fact]
        public void ListaDeOrdensSemDatasTrazAOrdemIncluida()
        {
            // One service instance serves both the insert and the list.
            var servico = new OrdemCompraAppService();
            // 2 × 5,00 = 10,00 for the order total.
            var ordem = servico.Incluir(9309, 9309, 9309, new OrdemCompra
            {
                for_id = 930901, orc_nropedido = "PED-930905", orc_valortotal = 10m, itens = new List<OrdemCompraItem> { new OrdemCompraItem { pro_id = 930901, ocp_quantidade = 2, ocp_valorun = 5m } }
            });

            // Contains is used rather than an exact count, because other tests also add orders to
            // company 9309.
            Assert.Contains(ordem.orc_id, servico.Listar(9309, 9309).Select(o => o.orc_id).ToList());
        }
    }
}
