/*
 * Tests spreadsheet import through ImportarDadosEntidadeAppService.Importar. Planilha builds a
 * minimal xlsx in memory with Ionic.Zip and returns it as a base64 data URL; Linha and the
 * per-test string arrays fill the columns each entity reads. Each test imports one or more sheets
 * and then checks the rows written, by querying MelbeTroContext, or checks the error row and
 * column the result reports. The constructor seeds company 9314 with the origin code, unit and
 * main price list the product import needs. One test switches the thread culture to pt-BR and
 * restores it in a finally block so the other tests keep their culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using Ionic.Zip;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Tests.Application;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>A importação por planilha xlsx, como a tela envia (data URL em base 64): produtos, clientes e as outras entidades.</summary>
    [Collection("BancoDados")]
    public class ImportarDadosTests
    {
        /// <summary>
        /// Runs before every test; the inserts do not overwrite, so repeated runs keep the same
        /// rows.
        /// </summary>
        public ImportarDadosTests()
        {
            EmpresaTeste.Criar(9314);
            EmpresaTeste.Sql(@"
insert into cstorigemmercadoria (orm_id, orm_descricao) values ('0', 'NACIONAL') on conflict do nothing;
insert into unidademedida (ump_id, ump_descricao, ump_casasdecimais) values ('UN', 'UNIDADE', 0) on conflict do nothing;
insert into listapreco (ltp_id, emp_id, ltp_nome, ltp_principal, ltp_ativa, ltp_consideradescontopgto) values (931401, 9314, 'PADRAO', true, true, false) on conflict do nothing;");
        }

        /// <summary>Uma planilha xlsx mínima: três linhas de cabeçalho e as linhas dadas, com textos em linha ("#7.25" é a célula numérica 7.25).</summary>
        private static string Planilha(params string[][] linhas)
        {
            // Prepends three header rows, "CABECALHO" and two blank, so data starts on row 4. A
            // cell reference is its column letters plus its row: index 2 gives "C", while 27 gives
            // 'A' + 27/26 − 1 = 'A' and 'A' + 27 % 26 = 'B', so "AB". Values starting with "#"
            // become numeric <v> cells without the "#"; others become inline strings escaped for
            // XML.
            var celulas = string.Concat(new[] { new[] { "CABECALHO" }, new[] { "" }, new[] { "" } }.Concat(linhas).Select((l, i) => "<row r=\"" + (i + 1) + "\">"
                + string.Concat(l.Select((v, c) => "<c r=\"" + (c < 26 ? "" : ((char)('A' + c / 26 - 1)).ToString()) + (char)('A' + c % 26) + (i + 1) + (v.StartsWith("#") ? "\"><v>" + v.Substring(1) + "</v></c>" : "\" t=\"inlineStr\"><is><t>" + SecurityElement.Escape(v) + "</t></is></c>"))) + "</row>"));
            // The package is built in memory, and both the zip and the stream are disposed after
            // the bytes are read.
            using (var zip = new ZipFile())
            using (var saida = new MemoryStream())
            {
                // Content types for the workbook and the worksheet parts, which a reader needs to
                // identify them.
                zip.AddEntry("[Content_Types].xml", "<?xml version=\"1.0\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                // The package relationship pointing to the workbook.
                zip.AddEntry("_rels/.rels", "<?xml version=\"1.0\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                // One sheet named "Produtos", linked to the worksheet by rId1.
                zip.AddEntry("xl/workbook.xml", "<?xml version=\"1.0\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Produtos\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                // The workbook's relationship resolving rId1 to sheet1.xml.
                zip.AddEntry("xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                // The rows built above become the sheet's data.
                zip.AddEntry("xl/worksheets/sheet1.xml", "<?xml version=\"1.0\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + celulas + "</sheetData></worksheet>");
                zip.Save(saida);
                // The same data-URL form as the test class's summary describes, with the xlsx MIME
                // type and base64 body.
                return "data:application/vnd.openxmlformats-officedocument.spreadsheetml.sheet;base64," + Convert.ToBase64String(saida.ToArray());
            }
        }

        // Colunas da planilha de produtos: 0 código, 1 EAN, 2 etiqueta, 3 referência, 4 descrição, 9 unidade, 10 origem, 11 NCM, 17 preço, 18 custo, 19 quantidade.
        private static string[] Linha(string ean, string descricao, string preco, string custo = "4.50", string quantidade = "")
        {
            // Twenty-three values in all; the three "NAO" columns and "SP" are fixed for every
            // product, and text defaults keep cost and quantity in text cells unless given with
            // "#".
            return new[] { "", ean, "", "", descricao, "", "", "", "", "UNIDADE", "0 - NACIONAL", "09012100", "NAO", "NAO", "NAO", "", "SP", preco, custo, quantidade, "", "", "" };
        }

        [Fact]
        public void PlanilhaDeProdutosCriaCadastroPrecoEEstoqueInicial()
        {
            // The entity name picks the importer; both rows leave the code column blank.
            var resultado = new ImportarDadosEntidadeAppService().Importar(9314, 9314, "Produto", Planilha(Linha("7891000000011", "CAFE TORRADO", "12.90"), Linha("7891000000028", "CHA MATE", "7.50")));

            Assert.False(resultado.possuiErro);
            using (var contexto = new MelbeTroContext())
            {
                var produtos = contexto.Set<Entidades.Produto>().Where(p => p.emp_id == 9314).OrderBy(p => p.pro_codigo).ToList();
                // Ordered by code, the products keep the sheet's row order.
                Assert.Equal(new[] { "CAFE TORRADO", "CHA MATE" }, produtos.Select(p => p.pro_descricao).ToArray());
                // With the code column blank, the test expects codes 1 and 2 for the two rows in a
                // company that had no products.
                Assert.Equal(new long[] { 1, 2 }, produtos.Select(p => p.pro_codigo).ToArray());
                // Prices are read from the main list 931401, sorted by value, so 7,50 comes before
                // 12,90.
                var precos = contexto.Set<Entidades.ListaPrecoItem>().Where(i => i.ltp_id == 931401).OrderBy(i => i.lpi_valorvenda).Select(i => i.lpi_valorvenda).ToArray();
                Assert.Equal(new[] { 7.5m, 12.9m }, precos);
            }
        }

        [Fact]
        public void PlanilhaDeClientesGravaONumeroDoEndereco()
        {
            // The seeded CEP 01393001 lets the client's address resolve to a known city.
            CadastrosTeste.LocalEmSaoPaulo(9314);
            EmpresaTeste.Sql("insert into tipoendereco (tpe_id, tpe_descricao, tpe_ativo) values (2, 'RESIDENCIAL', true) on conflict do nothing;");
            // Colunas: A tipo (1 física), B CPF, D nome, T logradouro, U bairro, W complemento, X CEP, AB número (até AQ).
            var linha = Enumerable.Repeat("", 43).ToArray();
            // Forty-three columns run from A to AQ; index 27 is column AB, the address number.
            linha[0] = "1"; linha[1] = "93149314046"; linha[3] = "MARIA DA SILVA"; linha[19] = "RUA DAS FLORES"; linha[20] = "CENTRO"; linha[22] = "APTO 1"; linha[23] = "01393001"; linha[27] = "123";

            Assert.False(new ImportarDadosEntidadeAppService().Importar(9314, 9314, "Cliente", Planilha(linha)).possuiErro);
            using (var contexto = new MelbeTroContext())
            {
                var endereco = contexto.Set<Entidades.PessoaEndereco>().Single(e => e.Pessoa.emp_id == 9314 && e.Pessoa.pes_nome == "MARIA DA SILVA");
                // The number "123" must land in the number field and not in the reference field,
                // which stays null, while the complement keeps "APTO 1".
                Assert.Equal(new[] { "123", null, "APTO 1" }, new[] { endereco.pee_numero, endereco.pee_localreferencia, endereco.pee_complemento });
            }
        }

        [Fact]
        public void PlanilhaDeFuncionariosComCepQueNaoHaApontaLinhaEColuna()
        {
            // Colunas: A CPF, B nome, T CEP (até AK).
            var linha = Enumerable.Repeat("", 37).ToArray();
            // Thirty-seven columns run from A to AK; index 19 is column T, and 99999999 matches no
            // seeded CEP.
            linha[0] = "93149314208"; linha[1] = "ANA FUNCIONARIA"; linha[19] = "99999999";

            var resultado = new ImportarDadosEntidadeAppService().Importar(9314, 9314, "Funcionario", Planilha(linha));
            Assert.True(resultado.possuiErro);
            // The reported position is the first data row, 4 after the three header rows, and
            // column "T", the CEP.
            Assert.Equal(new object[] { 4, "T" }, new object[] { resultado.linha, resultado.campo });
        }

        /// <summary>Na cultura pt-BR do servidor da API, preço, custo, quantidade e limite de crédito são lidos como digitados, em texto ou em célula numérica.</summary>
        [Fact]
        public void NumerosDaPlanilhaLidosDoMesmoModoEmTodaColuna()
        {
            // A separate company keeps these price, stock and credit rows apart from company
            // 9314's.
            EmpresaTeste.Criar(9315);
            CadastrosTeste.LocalEmSaoPaulo(9315);
            EmpresaTeste.Sql(@"
insert into listapreco (ltp_id, emp_id, ltp_nome, ltp_principal, ltp_ativa, ltp_consideradescontopgto) values (931501, 9315, 'PADRAO', true, true, false) on conflict do nothing;
insert into tipoendereco (tpe_id, tpe_descricao, tpe_ativo) values (2, 'RESIDENCIAL', true) on conflict do nothing;");
            var cliente = Enumerable.Repeat("", 43).ToArray();
            // Index 15 holds the credit limit as text with a point as the decimal separator.
            cliente[0] = "1"; cliente[1] = "93159315053"; cliente[3] = "JOSE LIMITE"; cliente[15] = "1500.00"; cliente[19] = "RUA DAS FLORES"; cliente[20] = "CENTRO"; cliente[23] = "01393001"; cliente[27] = "5";
            var cultura = Thread.CurrentThread.CurrentCulture;
            // In pt-BR the comma is the decimal separator and the point groups thousands, so text
            // such as "7.25" has to be read in the sheet's own form.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                // The two rows swap the cell types: the first has numeric price and cost with text
                // quantity, and the second the reverse, and both should store the same values.
                var produtos = Planilha(Linha("7891000000035", "ACUCAR", "#7.25", "#3.1", "25.5"), Linha("7891000000042", "SAL", "7.25", "3.1", "#25.5"));
                Assert.False(new ImportarDadosEntidadeAppService().Importar(9315, 9315, "Produto", produtos).possuiErro);
                Assert.False(new ImportarDadosEntidadeAppService().Importar(9315, 9315, "Cliente", Planilha(cliente)).possuiErro);
            }
            finally
            {
                // Restored even when an assertion inside fails.
                Thread.CurrentThread.CurrentCulture = cultura;
            }
            using (var contexto = new MelbeTroContext())
            {
                // Both products' prices are 7,25, whichever cell type carried them.
                Assert.Equal(new[] { 7.25m, 7.25m }, contexto.Set<Entidades.ListaPrecoItem>().Where(i => i.ltp_id == 931501).Select(i => i.lpi_valorvenda).ToArray());
                var estoques = contexto.Set<Entidades.ProdutoEstoque>().Where(e => e.loc_id == 9315).Select(e => new { e.pre_qtde, e.pre_custoultimacompra }).ToList();
                // Both stock rows must hold quantity 25,5 and last purchase cost 3,1.
                Assert.Equal(2, estoques.Count(e => e.pre_qtde == 25.5m && e.pre_custoultimacompra == 3.1m));
                // The text "1500.00" must become a limit of 1.500,00, not a value scaled by the
                // point.
                Assert.Equal(1500m, contexto.Set<Entidades.AnaliseCredito>().Single(a => a.Cliente.Pessoa.pes_nome == "JOSE LIMITE").anc_valorlimitecredito);
            }
        }

        [Fact]
        public void PlanilhaDeOutraEntidadeChegaAoSeuImportador()
        {
            // A single row with the group's name and "SIM", which the test expects to come out as
            // an active group.
            Assert.False(new ImportarDadosEntidadeAppService().Importar(9314, 9314, "Grupo", Planilha(new[] { "BEBIDAS", "SIM" })).possuiErro);
            // Contas correntes, de nenhum PDV: A banco, C tipo de conta, I descrição, J a M números e a data do saldo (até X).
            EmpresaTeste.Sql(@"insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into banco (ban_id, ban_digitoverificador, ban_descricao, ban_emiteboleto) values ('001', '9', 'BANCO DO BRASIL', true) on conflict do nothing;");
            // Twenty-four columns from A to X, with numeric cells for the account type and the
            // balance figures, and the date as text.
            Func<string, string[]> conta = descricao => new[] { "001", "", "#1", "", "", "", "", "", descricao, "#0", "#0", "2026-01-01", "#0", "", "", "", "", "", "", "", "", "", "", "" };
            // Two rows give two current accounts with different descriptions.
            Assert.False(new ImportarDadosEntidadeAppService().Importar(9314, 9314, "ContaCorrente", Planilha(conta("BANCO A"), conta("BANCO B"))).possuiErro);
            using (var contexto = new MelbeTroContext())
            {
                Assert.True(contexto.Set<Entidades.Grupo>().Single(g => g.emp_id == 9314 && g.gru_nome == "BEBIDAS").gru_ativo);
                Assert.Equal(new[] { "BANCO A", "BANCO B" }, contexto.Set<Entidades.ContaCorrente>().Where(c => c.emp_id == 9314).OrderBy(c => c.ctc_descricao).Select(c => c.ctc_descricao).ToArray());
            }
            // O saldo da conta importada anda com os seus movimentos, como o de uma incluída por ContaCorrente/Incluir.
            var banco = new ContaCorrenteAppService().ListarContaCorrente(9314, 9314).ToList().Single(c => c.ctc_descricao == "BANCO A").ctc_id;
            // One movement of 100 is inserted directly on the imported account, dated now.
            EmpresaTeste.Sql("insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa) values (931401, {0}, 9314, {1}, 100, 2, false, false, false);", banco, DateTime.Now);
            // The listed balance is expected to be 100, the account's only movement.
            Assert.Equal(100m, new ContaCorrenteAppService().ListarContaCorrente(9314, 9314).ToList().Single(c => c.ctc_id == banco).saldo);
        }
    }
}
