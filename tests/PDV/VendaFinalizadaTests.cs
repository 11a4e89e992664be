/*
 * Tests that finishing a sale at the point of sale writes the note, its payments, the cash
 * movements, the credit installments and the card receipts to the local database, and that
 * cancelling, returning, listing, NF-e item building and receipt printing work on what was
 * written. The constructor seeds a fiscal series, a store location, a company, an NF-e
 * configuration, product 10 with its ICMS rules and the cash payment form, and sets
 * Program.CodigoLocal and CodigoEmpresa; Dispose resets those statics. VendaDeUmaCamiseta builds a
 * DocumentoFiscalNfce with one item of product 10 at 50. Most tests apply payments as JSON, call
 * FinalizaVenda with the same JSON and read the rows back, and ERP calls go to ApiErpLocal with a
 * fixed answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Tests.DataLocal;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// Uma venda finalizada no PDV (DAV-LS, sem documento fiscal): a nota, as suas formas de pagamento, o dinheiro no caixa, as
    /// parcelas do crediário e o recebimento do cartão ficam no banco local; o cancelamento aceito pelo ERP desfaz caixa e parcelas.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class VendaFinalizadaTests : PdvLogadoTemporario
    {
        public VendaFinalizadaTests()
            : base(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2, ser_id = 6 })
        {
            var bd = new BancoDados();
            // Series 6 and location 2 match the ser_id and loc_id of the Pdv passed to the base
            // class.
            new RepositorioBase<SerieFiscal>(bd).Incluir(new SerieFiscal { ser_id = 6, loc_id = 2, mdf_id = "65", ser_numero = 1 });
            new RepositorioBase<LocaisEmpresa>(bd).Incluir(new LocaisEmpresa { loc_id = 2, loc_uf = "SP", loc_cnpj = "11222333000181" });
            new RepositorioBase<Empresa>(bd).Incluir(new Empresa { emp_id = 1, emp_regimetributario = 1, emp_razaosocial = "LOJA" });
            // The certificate validity is set one year from now.
            new RepositorioBase<LocalConfigNFe>(bd).Incluir(new LocalConfigNFe { lcn_id = 1, loc_id = 2, lcn_ambienteemissao = 2, lcn_validadecertificado = DateTime.Now.AddYears(1) });
            new RepositorioBase<Produto>(bd).Incluir(new Produto { pro_id = 10, pro_codigo = 10, pro_descricao = "CAMISETA", pro_ncm = "61091000", ump_id = "UN", pro_ativo = true, orm_id = "0" });
            // Product 10 in SP maps to icm_id 3, and this next row maps icm_id 3 for SP to SP to
            // CSOSN 102.
            new RepositorioBase<IcmsUfProduto>(bd).Incluir(new IcmsUfProduto { iup_id = 1, iup_uf = "SP", pro_id = 10, icm_id = 3 });
            new RepositorioBase<IcmsOrigemDestino>(bd).Incluir(new IcmsOrigemDestino { iod_id = 1, icm_id = 3, cso_id = "102", iod_uforigem = "SP", iod_ufdestino = "SP" });
            // Cash is fpg_id 1 with tipopagamento 1 and no loc_id; it is the payment form every
            // sale below uses.
            new RepositorioBase<FormaPagamento>(bd).Incluir(new FormaPagamento { fpg_id = 1, fpg_descricao = "DINHEIRO", fpg_ativo = true, fpg_tipopagamento = 1 });
            // The devolution data built in DadosDevolucao reads these statics.
            Program.CodigoLocal = 2;
            Program.CodigoEmpresa = 1;
        }

        public override void Dispose()
        {
            // These statics are global, so they are cleared before the shared database is
            // disposed.
            Program.CodigoLocal = 0;
            Program.CodigoEmpresa = 0;
            base.Dispose();
        }

        /// <summary>
        /// The unit value is fixed at 50, so the item total is 50 × quantity; for example, 1.5
        /// gives 75 and 2 gives 100.
        /// </summary>
        private static DocumentoFiscalNfce VendaDeUmaCamiseta(decimal quantidade = 1m)
        {
            var venda = new DocumentoFiscalNfce();
            // pro_id is passed as a long and the amounts as decimals, matching what the page sends
            // for an item.
            venda.AdicionaItem(new Dictionary<string, object>
            {
                { "nItem", 1 }, { "pro_id", 10L }, { "ean", "" }, { "quantidade", quantidade }, { "valorUnitario", 50m }, { "vlrDesconto", 0m }, { "vlrFrete", 0m }, { "vlrOutro", 0m }
            });
            return venda;
        }

        [Fact]
        public void VendaNoCrediarioEEmDinheiroGravadaECancelada()
        {
            // The cash drawer opens with 100, the base for the balance checks.
            new ControleCaixaAppService().AbrirCaixa(100m);
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pes_id = 88, cli_id = 77 });
            new RepositorioBase<FormaPagamento>(new BancoDados()).Incluir(new FormaPagamento { fpg_id = 5, fpg_descricao = "CREDIARIO", fpg_ativo = true, fpg_tipopagamento = 5 });
            var venda = VendaDeUmaCamiseta();
            // 20 goes on credit, in one installment due 30 days from today.
            var crediario = "{\"valorPago\":20,\"formaPagamento\":{\"fpg_id\":5,\"fpg_descricao\":\"CREDIARIO\",\"fpg_tipopagamento\":5,\"fpg_tipointegracao\":null}," +
                "\"parcelas\":[{\"prc_numeroparcela\":1,\"prc_valor\":20,\"prc_datavencimento\":\"" + DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") + "\"}]}";
            // 40 in cash. With 20 on credit, 60 is paid against a total of 50, so the change is
            // 10.
            var dinheiro = "{\"valorPago\":40,\"formaPagamento\":{\"fpg_id\":1,\"fpg_descricao\":\"DINHEIRO\",\"fpg_tipopagamento\":1,\"fpg_tipointegracao\":null}}";
            // Each payment is applied to the sale, and the same JSON array is then passed to
            // FinalizaVenda.
            venda.AplicarFormaPagamento(crediario);
            venda.AplicarFormaPagamento(dinheiro);

            // idCliente ties the sale, and so its credit receivable, to the local client.
            var retorno = JObject.Parse(venda.FinalizaVenda(false, "[" + crediario + "," + dinheiro + "]", idCliente: cliente.Id));

            Assert.True((bool)retorno["vendaRealizada"], (string)retorno["detalhes"]);
            var nota = new RepositorioBase<NotaFiscal>(new BancoDados()).BuscarPorId((int)retorno["idNotaFiscal"]);
            Assert.Equal(50m, nota.ntf_valortotal);
            var formasPgto = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados()).ListarTodos().OrderBy(f => f.fpg_id).ToList();
            // Sorted by fpg_id, the rows are cash (1) with 40 and credit (5) with 20.
            Assert.Equal(new[] { 40m, 20m }, formasPgto.Select(f => f.nfp_valor));
            // The change of 10 (60 − 50) is stored on the cash row.
            Assert.Equal(10m, formasPgto[0].nfp_valortroco);
            // 100 opening + 40 cash − 10 change = 130; the credit part never enters the drawer.
            Assert.Equal(130m, new MovimentoCaixaAppService().SaldoCaixa());
            var conta = new RepositorioBase<ContaPagarReceber>(new BancoDados()).ListarTodos().Single();
            // The credit receivable points at the local Id of this note.
            Assert.Equal(nota.Id, conta.NotaFiscalId);
            // O cartão de outra venda ainda não enviada ao ERP (sem ntf_id, como esta) fica.
            var cartaoDeOutraVenda = new RepositorioBase<RecebimentoCartao>(new BancoDados()).Incluir(new RecebimentoCartao { NotaFiscalId = nota.Id + 1, rcc_valor = 30m });

            // The ERP answers the cancellation event with cStat 135. The cancel call gets the note
            // key, a protocol and a reason, and must return a text starting with "OK|".
            using (new ApiErpLocal(HttpStatusCode.OK, "{\"retEvento\":[{\"infEvento\":{\"cStat\":135,\"xMotivo\":\"Evento registrado\",\"dhRegEvento\":\"2026-12-14T10:00:00\"}}]}"))
                Assert.StartsWith("OK|", new DocumentoFiscalNfce().CancelarVenda(nota.ntf_chavenfe, "135260000000001", "venda lancada em duplicidade"));

            Assert.Equal((int)eStatusNotaFiscal.Cancelada, new RepositorioBase<NotaFiscal>(new BancoDados()).BuscarPorId(nota.Id).ntf_status);
            // The cash entry and its change are undone, so the balance goes back to the opening
            // 100.
            Assert.Equal(100m, new MovimentoCaixaAppService().SaldoCaixa());
            // The installment stays in the table and is marked as reversed.
            Assert.True(new RepositorioBase<Parcela>(new BancoDados()).ListarTodos().Single().prc_estornado);
            // The card receipt of note Id + 1 must not be removed along with this sale.
            Assert.NotNull(new RepositorioBase<RecebimentoCartao>(new BancoDados()).BuscarPorId(cartaoDeOutraVenda.Id));
        }

        /// <summary>A NFC-e que a API recebe e devolve sem protocolo: a venda fica em contingência, com o XML guardado para o reenvio.</summary>
        [Fact]
        public void NfceSemProtocoloDaApiFicaEmContingencia()
        {
            var config = new RepositorioBase<LocalConfigNFe>(new BancoDados()).BuscarPorId(1);
            // The NF-e configuration gets a generated A1 certificate whose subject carries the
            // location's CNPJ, with its password, so the NFC-e can be signed.
            config.lcn_certificadoa1 = MelbeTro.Tests.Sefaz.SefazFixture.CriarPfx("CN=LOJA:11222333000181");
            config.lcn_senhacertificado = "1234";
            new RepositorioBase<LocalConfigNFe>(new BancoDados()).Editar(config);
            new ControleCaixaAppService().AbrirCaixa(0m);
            var venda = VendaDeUmaCamiseta();
            var dinheiro = "{\"valorPago\":50,\"formaPagamento\":{\"fpg_id\":1,\"fpg_descricao\":\"DINHEIRO\",\"fpg_tipopagamento\":1,\"fpg_tipointegracao\":null}}";
            venda.AplicarFormaPagamento(dinheiro);

            // The API answers only cStat 107 with no protocol. The first argument of FinalizaVenda
            // is true here, unlike in the other tests, and the sale is reported as done in offline
            // contingency.
            using (new ApiErpLocal(HttpStatusCode.OK, "[{\"cStat\":107}]"))
                Assert.Equal("Venda realizada em contingência offline", (string)JObject.Parse(venda.FinalizaVenda(true, "[" + dinheiro + "]"))["detalhes"]);

            // Exactly one XML row is stored, and it is flagged for offline contingency so it can
            // be sent again.
            Assert.True(new RepositorioBase<XmlNfe>(new BancoDados()).ListarTodos().Single().xml_contingenciaoffline);
        }

        /// <summary>A venda oferece as formas de pagamento desta loja e as de todas, não as de outra loja, e o total conta só essas.</summary>
        [Fact]
        public void VendaListaSoAsFormasDePagamentoDaLoja()
        {
            // This PIX form is tied to location 3, while the PDV runs at location 2.
            new RepositorioBase<FormaPagamento>(new BancoDados()).Incluir(new FormaPagamento { fpg_id = 7, fpg_descricao = "PIX LOJA 3", fpg_ativo = true, fpg_tipopagamento = 1, loc_id = 3 });

            // Asks for page 1 with up to 10 forms.
            var formas = JObject.Parse(new FormaPagamentoAppService().ListaFormaPagamentoPaginacao(1, 10, null));

            // Only the cash form from the constructor, which has no loc_id, is listed.
            Assert.Equal(new[] { "DINHEIRO" }, formas["dados"].Select(f => (string)f["fpg_descricao"]));
            // The total counts only the listed forms, so it is 1, not 2.
            Assert.Equal(1, (int)formas["total"]);
        }

        /// <summary>Os itens que a NF-e de devolução leva (GetItens) de uma venda de 1,5 camiseta: a quantidade e os valores com a fração.</summary>
        [Fact]
        public void ItensDaNfeLevamAQuantidadeFracionada()
        {
            new ControleCaixaAppService().AbrirCaixa(0m);
            // 1.5 units × 50 = 75.
            var venda = VendaDeUmaCamiseta(1.5m);
            var dinheiro = "{\"valorPago\":75,\"formaPagamento\":{\"fpg_id\":1,\"fpg_descricao\":\"DINHEIRO\",\"fpg_tipopagamento\":1,\"fpg_tipointegracao\":null}}";
            venda.AplicarFormaPagamento(dinheiro);
            // The stored note Id is taken from the JSON result so the items can be rebuilt from
            // the database.
            var idVenda = (int)JObject.Parse(venda.FinalizaVenda(false, "[" + dinheiro + "]"))["idNotaFiscal"];

            // A new instance, separate from the sale, rebuilds the NF-e items from the stored note
            // alone.
            var documento = new ItensDaNfe();
            var prod = documento.Itens(idVenda).Single().prod;

            // Both the commercial and the taxable quantity keep the 1.5, and the item value, the
            // products total and the note total are all 75.
            Assert.Equal(new[] { 1.5m, 1.5m, 75m, 75m, 75m }, new[] { prod.qCom, prod.qTrib, prod.vProd, documento.Total.vProd, documento.Total.vNF });
        }

        /// <summary>
        /// Exposes GetItens, _icmsTot and _prod of DocumentoFiscalNfce through public members so
        /// the tests can assert on them.
        /// </summary>
        private class ItensDaNfe : DocumentoFiscalNfce
        {
            public List<MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.det> Itens(int idNotaFiscal) => GetItens(idNotaFiscal);
            public MelbeTro.Domain.Entities.NFe.Informacoes.Total.ICMSTot Total => _icmsTot;
            /// <summary>
            /// After AdicionaItem, this is the NF-e product built for the last item added.
            /// </summary>
            public MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.prod Item => _prod;
        }

        /// <summary>A camiseta com CEST pelo seu NCM, de escala não relevante e com o CNPJ do fabricante: o item leva o indicador de escala e o CNPJ.</summary>
        [Fact]
        public void ItemDeEscalaNaoRelevanteLevaOCnpjDoFabricante()
        {
            var produto = new RepositorioBase<Produto>(new BancoDados()).BuscarPorId(10);
            // Product 10 is marked as made on a non-relevant scale, with a manufacturer CNPJ.
            produto.pro_escalanaorelevante = true;
            produto.pro_cnpjfabricante = "11222333000181";
            new RepositorioBase<Produto>(new BancoDados()).Editar(produto);
            // Maps product 10's NCM to a CEST code, so adding the item can find its CEST by NCM.
            new RepositorioBase<CestNcm>(new BancoDados()).Incluir(new CestNcm { cen_id = 1, cen_ncm = "61091000", cet_id = "2806300" });
            var venda = new ItensDaNfe();

            Assert.True(venda.AdicionaItem(new Dictionary<string, object>
            {
                { "nItem", 1 }, { "pro_id", 10L }, { "ean", "" }, { "quantidade", 1m }, { "valorUnitario", 50m }, { "vlrDesconto", 0m }, { "vlrFrete", 0m }, { "vlrOutro", 0m }
            }).Sucesso);
            // The item carries the CEST found by NCM, indEscala S and the manufacturer CNPJ.
            Assert.Equal(new object[] { "2806300", MelbeTro.Domain.Enuns.indEscala.S, "11222333000181" }, new object[] { venda.Item.CEST, venda.Item.indEscala, venda.Item.CNPJFab });
        }

        [Fact]
        public void VendaComDescontoEntraNosMaisVendidosPeloValorLiquido()
        {
            new ControleCaixaAppService().AbrirCaixa(0m);
            // The unit UN has no decimal places.
            new RepositorioBase<UnidadeMedida>(new BancoDados()).Incluir(new UnidadeMedida { ump_id = "UN", ump_casasdecimais = 0 });
            var venda = VendaDeUmaCamiseta();
            // The discount is passed as text; 50 − 5 = 45, which is the amount paid.
            venda.AplicaDescontoVenda("5");
            var dinheiro = "{\"valorPago\":45,\"formaPagamento\":{\"fpg_id\":1,\"fpg_descricao\":\"DINHEIRO\",\"fpg_tipopagamento\":1,\"fpg_tipointegracao\":null}}";
            venda.AplicarFormaPagamento(dinheiro);
            Assert.True((bool)JObject.Parse(venda.FinalizaVenda(false, "[" + dinheiro + "]"))["vendaRealizada"]);

            // Today is used as both the start and the end of the ranking period.
            var hoje = DateTime.Today.ToString("yyyy-MM-dd");
            // The ranking counts the net 45, not the gross 50.
            Assert.Equal(45m, (decimal)JArray.Parse(new ProdutoAppService().RetornaProdutosMaisMenosVendidos(null, hoje, hoje)).Single()["valor"]);
        }

        /// <summary>A devolução como a página a manda a incluirDevolucao: a venda da chave dada, a série, o destinatário (ANA SOUZA) e os itens escolhidos.</summary>
        internal static Dictionary<string, object> DadosDevolucao(string chaveVenda, int? idSerie, long pesId, decimal valorTotal, params Dictionary<string, object>[] itens)
        {
            // ser_id may be null (both callers pass null). ntf_dataemissao uses the sortable "s"
            // format, and loc_id and emp_id come from the Program statics set in the constructor.
            // "itens" is an array of item dictionaries.
            return new Dictionary<string, object>
            {
                { "serieFiscal", new Dictionary<string, object> { { "ser_id", idSerie } } }, { "ven_id", null }, { "ntf_status", 1 }, { "ntf_dataemissao", DateTime.Now.ToString("s") }, { "valorTotal", valorTotal },
                { "dadosReferenciada", new Dictionary<string, object> { { "ntf_chavenfe", chaveVenda } } },
                { "dadosContribuinte", new Dictionary<string, object> { { "emp_regimetributario", 1 }, { "loc_uf", "SP" }, { "loc_id", Program.CodigoLocal }, { "loc_tipocontribuinte", 1 }, { "emp_id", Program.CodigoEmpresa }, { "loc_percaliquotaissqn", null }, { "loc_cep", "" } } },
                { "dadosDestinatario", new Dictionary<string, object>
                {
                    { "cliente", new Dictionary<string, object> { { "pes_id", pesId }, { "ntf_cnpjcpfdest", "52998224725" }, { "ntf_nomedest", "ANA SOUZA" }, { "ntf_emaildest", "" } } },
                    { "endereco", new Dictionary<string, object> { { "pais", new Dictionary<string, object>() }, { "ntf_logradourodest", "RUA A" }, { "ntf_numeroenderecodest", "1" }, { "ntf_bairrodest", "CENTRO" },
                        { "ntf_codigoibgemundest", 3550308 }, { "ntf_municipiodest", "SAO PAULO" }, { "ntf_ufdest", "SP" }, { "ntf_cepdest", "01001000" } } },
                    { "telefone", new Dictionary<string, object> { { "psc_numero", "" } } }, { "antecipacao", false }
                } },
                { "itens", itens }
            };
        }

        /// <summary>Um item da venda como listarNotaFiscalDevolucao o dá à página, inteiro a devolver.</summary>
        private static Dictionary<string, object> ItemDevolvido(NotaFiscalItem item)
        {
            // Copies the Id, item number, product, unit value and discount from the stored item,
            // and fixes the tax fields used for product 10 (icm_id 3, NCM 61091000, CSOSN 102).
            // Original and remaining quantity are both 1, so the whole item is returned unless the
            // caller overwrites qtdeOriginal.
            return new Dictionary<string, object>
            {
                { "Id", item.Id }, { "nfi_numeroitem", item.nfi_numeroitem }, { "pro_id", item.pro_id }, { "prg_id", 0 }, { "icm_id", 3 }, { "pis_id", 0 }, { "pre_id", 0 }, { "cet_codigo", "" }, { "nfi_ean", "" },
                { "nfi_ncm", "61091000" }, { "nfi_extipi", "" }, { "nfi_cfop", "5102" }, { "nfi_unidademedida", "UN" }, { "qtdeOriginal", 1m }, { "qtdeRestante", 1m }, { "nfi_valorunitario", item.nfi_valorunitario },
                { "nfi_valordesconto", item.nfi_valordesconto }, { "nfi_valoroutros", 0m }, { "nfi_valorfrete", 0m }, { "nfi_valorseguro", 0m }, { "nfi_compoevalornota", true }, { "nfi_numeropedidocompra", "" },
                { "nfi_itempedidocompra", 0 }, { "nfi_fci", "" }, { "nfi_informacaoadicional", "" }, { "nig_origemmercadoria", 0 }, { "nis_csosn", "102" }
            };
        }

        /// <summary>Devolvido só o segundo item da venda (CADERNO 15,90 − 0,08), o seu valor sai do caixa.</summary>
        [Fact]
        public void DevolucaoDaVendaAceitaPeloErpFicaNoPdvComOClienteEOReembolso()
        {
            new ControleCaixaAppService().AbrirCaixa(100m);
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pes_id = 88, cli_id = 77, pef_cpf = "52998224725" });
            // A second product, 11, with the same ICMS rule (icm_id 3 in SP), so the sale has two
            // items.
            new RepositorioBase<Produto>(new BancoDados()).Incluir(new Produto { pro_id = 11, pro_codigo = 11, pro_descricao = "CADERNO", pro_ncm = "48202000", ump_id = "UN", pro_ativo = true, orm_id = "0" });
            new RepositorioBase<IcmsUfProduto>(new BancoDados()).Incluir(new IcmsUfProduto { iup_id = 2, iup_uf = "SP", pro_id = 11, icm_id = 3 });
            var venda = VendaDeUmaCamiseta();
            // Item 2 costs 15.90 with a 0.08 discount.
            venda.AdicionaItem(new Dictionary<string, object>
            {
                { "nItem", 2 }, { "pro_id", 11L }, { "ean", "" }, { "quantidade", 1m }, { "valorUnitario", 15.90m }, { "vlrDesconto", 0.08m }, { "vlrFrete", 0m }, { "vlrOutro", 0m }
            });
            // 50 + 15.90 − 0.08 = 65.82, paid exactly in cash.
            var dinheiro = "{\"valorPago\":65.82,\"formaPagamento\":{\"fpg_id\":1,\"fpg_descricao\":\"DINHEIRO\",\"fpg_tipopagamento\":1,\"fpg_tipointegracao\":null}}";
            venda.AplicarFormaPagamento(dinheiro);
            var idVenda = (int)JObject.Parse(venda.FinalizaVenda(false, "[" + dinheiro + "]"))["idNotaFiscal"];
            // The item is found by both the note and the item number 2, so only the notebook is
            // returned.
            var caderno = new RepositorioBase<NotaFiscalItem>(new BancoDados()).Buscar(i => i.NotaFiscalId == idVenda && i.nfi_numeroitem == 2);
            // The return value is 15.82 (15.90 − 0.08), and pes_id 88 is the client of the sale.
            var dados = DadosDevolucao(new RepositorioBase<NotaFiscal>(new BancoDados()).BuscarPorId(idVenda).ntf_chavenfe, null, 88, 15.82m, ItemDevolvido(caderno));

            // The ERP accepts the return as ntf_id 700. The stored return note must carry the
            // local Id of the client found by pes_id 88.
            using (new ApiErpLocal(HttpStatusCode.OK, "{\"ntf_id\":700,\"ntf_numero\":1,\"ntf_status\":1,\"ntf_chavenfe\":\"99000000000000000000000000000000000000000001\",\"ntf_infcomplementar\":\"\"}"))
                Assert.Equal(cliente.Id, (int?)new NotaFiscalDevolucaoAppService().IncluirDevolucao(dados)?.ClienteId);

            // A cash exit for ntf_id 700 equals the returned value, 15.82.
            Assert.Equal(15.82m, new RepositorioBase<MovimentoCaixa>(new BancoDados()).Buscar(m => m.mvx_tipomovimento == (int)TipoMovimentoCaixa.Saida && m.ntf_id == 700).mvx_valormovimento);
        }

        /// <summary>Devolvida uma de duas camisetas vendidas no crediário (uma parcela de 100), os 50, menos que a parcela, saem do caixa, e a venda oferece só a outra.</summary>
        [Fact]
        public void DevolucaoDeParteDaVendaNoCrediarioReembolsaEDeixaORestante()
        {
            new ControleCaixaAppService().AbrirCaixa(100m);
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pes_id = 88, cli_id = 77, pef_cpf = "52998224725" });
            new RepositorioBase<FormaPagamento>(new BancoDados()).Incluir(new FormaPagamento { fpg_id = 5, fpg_descricao = "CREDIARIO", fpg_ativo = true, fpg_tipopagamento = 5 });
            // Two units at 50 make 100, all on credit in one installment of 100.
            var venda = VendaDeUmaCamiseta(2m);
            var crediario = "{\"valorPago\":100,\"formaPagamento\":{\"fpg_id\":5,\"fpg_descricao\":\"CREDIARIO\",\"fpg_tipopagamento\":5,\"fpg_tipointegracao\":null}," +
                "\"parcelas\":[{\"prc_numeroparcela\":1,\"prc_valor\":100,\"prc_datavencimento\":\"" + DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") + "\"}]}";
            venda.AplicarFormaPagamento(crediario);
            var idVenda = (int)JObject.Parse(venda.FinalizaVenda(false, "[" + crediario + "]", idCliente: cliente.Id))["idNotaFiscal"];
            // The sale has a single item. Its original quantity becomes 2 while the remaining
            // quantity stays 1, so one of the two units is returned.
            var item = ItemDevolvido(new RepositorioBase<NotaFiscalItem>(new BancoDados()).Buscar(i => i.NotaFiscalId == idVenda));
            item["qtdeOriginal"] = 2m;
            // Gives the receivable (the only row in the table) an ERP code, 900, before the
            // return.
            new BancoDados().ExecutaComando("update ContaPagarReceber set cpr_id = 900");

            using (new ApiErpLocal(HttpStatusCode.OK, "{\"ntf_id\":700,\"ntf_numero\":1,\"ntf_status\":1,\"ntf_chavenfe\":\"99000000000000000000000000000000000000000001\",\"ntf_infcomplementar\":\"\"}"))
                Assert.NotNull(new NotaFiscalDevolucaoAppService().IncluirDevolucao(DadosDevolucao(new RepositorioBase<NotaFiscal>(new BancoDados()).BuscarPorId(idVenda).ntf_chavenfe, null, 88, 50m, item)));

            // The 50 leaves the cash drawer even though the installment is 100. The ?. turns a
            // missing exit into a failed comparison instead of an exception.
            Assert.Equal(50m, new RepositorioBase<MovimentoCaixa>(new BancoDados()).Buscar(m => m.mvx_tipomovimento == (int)TipoMovimentoCaixa.Saida && m.ntf_id == 700)?.mvx_valormovimento);
            // The sale gets ERP code 600 so that the return listing, which takes that code, can
            // find it.
            new BancoDados().ExecutaComando("update NotaFiscal set ntf_id = 600 where Id = " + idVenda);
            // Of the two units sold, one is still left to return.
            Assert.Equal(1m, (decimal)JObject.Parse(new NotaFiscalDevolucaoAppService().ListarNotaFiscalDevolucao(600))["ItensNf"].Single()["qtdeRestante"]);
        }

        /// <summary>Os comprovantes do Payer, da venda e do pagamento: o texto do estabelecimento sai na via da loja e o do cliente na via do cliente.</summary>
        [Fact]
        public void ComprovantesDoPayerSaemCadaUmNaSuaVia()
        {
            // A payment form with integration type 3 that the receipts refer to.
            new RepositorioBase<FormaPagamento>(new BancoDados()).Incluir(new FormaPagamento { fpg_id = 3, fpg_descricao = "PAYER", fpg_ativo = true, fpg_tipopagamento = 3, fpg_tipointegracao = 3 });
            // Two integration records, A and B, each with a store text and a customer text in its
            // JSON.
            var pagamentos = new[] { "A", "B" }.Select(via => new RepositorioBase<IntegraPagto>(new BancoDados()).Incluir(new IntegraPagto
                { imp_json = "{\"shopTextReceipt\":\"ESTABELECIMENTO " + via + "\",\"customerTextReceipt\":\"PORTADOR " + via + "\"}" })).ToList();
            // Notes 1 and 2 each get one payment, linked to records A and B.
            for (var i = 0; i < 2; i++)
                new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados()).Incluir(new NotaFiscalFormaPgto { NotaFiscalId = i + 1, fpg_id = 3, IntegraPagtoId = pagamentos[i].Id, nfp_valor = 50m });
            // One second back, so only prints made by this test are looked at.
            var desde = DateTime.Now.AddSeconds(-1);

            // Prints by note (note 1, record A) and then by integration record (record B), so both
            // entry points are covered.
            new CarneAppService().ImprissaoComprovanteIntegracaoPagamentos(1);
            new CarneAppService().ImprissaoComprovanteIntegracaoPagamentosByIntegracaoPagto(pagamentos[1].Id.Value);

            foreach (var via in new[] { "A", "B" })
            {
                // CaixaTests.Impresso finds what was printed since desde that contains the marker.
                // The store text must appear on the store copy, and the customer text on the
                // customer copy.
                Assert.Contains("Via Loja", CaixaTests.Impresso(desde, "ESTABELECIMENTO " + via));
                Assert.Contains("Via Cliente", CaixaTests.Impresso(desde, "PORTADOR " + via));
            }
        }

        [Fact]
        public void VendaNoCartaoPeloTefGuardaORecebimentoDoCartao()
        {
            new ControleCaixaAppService().AbrirCaixa(0m);
            // A credit form that uses TEF with integration type 1.
            new RepositorioBase<FormaPagamento>(new BancoDados()).Incluir(new FormaPagamento { fpg_id = 3, fpg_descricao = "CREDITO", fpg_ativo = true, fpg_tipopagamento = 3, fpg_tipointegracao = 1, fpg_usatef = true });
            // An approved card transaction of 50 stored before the sale, as the TEF step would
            // leave it.
            var aprovado = new RepositorioBase<IntegraPagto>(new BancoDados()).Incluir(new IntegraPagto
            {
                imp_valor = 50m, imp_autorizacao = "A1B2", imp_bandeiracartao = "VISA", imp_adquirinte = "CIELO", imp_cnpjadquirente = "01027058000191",
                imp_tipopgto = 3, imp_submetodopgto = 1, imp_datainclusao = DateTime.Now
            });
            // A card brand whose name matches the transaction's imp_bandeiracartao.
            new RepositorioBase<BandeiraCartao>(new BancoDados()).Incluir(new BandeiraCartao { bnd_id = 1, bnd_nome = "VISA" });
            var venda = VendaDeUmaCamiseta();
            venda.AplicarFormaPagamento("{\"valorPago\":50,\"formaPagamento\":{\"fpg_id\":3,\"fpg_tipopagamento\":3,\"fpg_tipointegracao\":1,\"fpg_usatef\":true}}");

            // "integrapgto" carries the Id of the approved transaction, linking the sale's payment
            // to it.
            var retorno = JObject.Parse(venda.FinalizaVenda(false,
                "[{\"valorPago\":50,\"formaPagamento\":{\"fpg_id\":3,\"fpg_descricao\":\"CREDITO\",\"fpg_tipopagamento\":3,\"fpg_tipointegracao\":1},\"integrapgto\":{\"id\":" + aprovado.Id + "}}]"));

            Assert.True((bool)retorno["vendaRealizada"], (string)retorno["detalhes"]);
            // Exactly one card receipt is written, for this note and for the 50 paid.
            var cartao = new RepositorioBase<RecebimentoCartao>(new BancoDados()).ListarTodos().Single();
            Assert.Equal((int)retorno["idNotaFiscal"], cartao.NotaFiscalId);
            Assert.Equal(50m, cartao.rcc_valor);
            // The card payment never enters the drawer, so the balance stays at the opening 0.
            Assert.Equal(0m, new MovimentoCaixaAppService().SaldoCaixa());
        }
    }
}
