/*
 * Pins the behaviour of the shared helpers that callers rely on at the edges. It covers Guard
 * checks with their bounds and messages, text and value conversions, rounding at the midpoint, and
 * null input. It also checks string-driven sorting and filtering over an in-memory IQueryable, and
 * that compressed text round-trips. Every test builds its own input, so none shares state.
 */
using System;
using System.Linq;
using MelbeTro.Helpers;
using MelbeTro.Helpers.FilterHelper;
using MelbeTro.Helpers.FilterHelper.Enums;
using Xunit;

namespace MelbeTro.Tests.Auxiliares
{
    public class GuardTests
    {
        [Fact]
        public void RecusaComAMensagemDoChamador()
        {
            // The caller's message is used unchanged as the exception message; an id of 1 passes,
            // so 0 is the boundary being tested.
            Assert.Equal("Id inválido!", Assert.Throws<ArgumentException>(() => Guard.ParaIdValido(0, "Id inválido!")).Message);
            Guard.ParaIdValido(1, "Id inválido!");

            Assert.Throws<ArgumentException>(() => Guard.ParaNullOuEmBranco("  ", "x"));
            // The standard-message version builds the text around the field name it is given, so
            // "CEP" must appear in it.
            Assert.Contains("CEP", Assert.Throws<ArgumentException>(() => Guard.ParaNullOuEmBrancoMensagemPadrao(null, "CEP")).Message);
        }

        [Fact]
        public void ValoresZeroENegativos()
        {
            // ParaValorValido refuses zero and null; ParaValorNegativo lets zero pass.
            Assert.Throws<ArgumentException>(() => Guard.ParaValorValido(0m, "v"));
            Assert.Throws<ArgumentException>(() => Guard.ParaValorValido((decimal?)null, "v"));
            Guard.ParaValorValido(0.01m, "v");
            Guard.ParaValorNegativo(0m, "v");
            Assert.Throws<ArgumentException>(() => Guard.ParaValorNegativo(-0.01m, "v"));
            Assert.Throws<ArgumentException>(() => Guard.ParaValorPositivo(0, "v"));
        }

        [Fact]
        public void TamanhosEFaixas()
        {
            // Min and max equal 8 demand exactly eight characters; seven fails below.
            Guard.ValidarTamanhoString("12345678", 8, 8, "t");
            Assert.Throws<ArgumentException>(() => Guard.ValidarTamanhoString("1234567", 8, 8, "t"));
            // With only a maximum of 2, a three-character string is too long.
            Assert.Throws<ArgumentException>(() => Guard.ValidarTamanhoString("abc", 2, "t"));
            Assert.Throws<ArgumentException>(() => Guard.ValidarTamanhoString("CFOP", null, 4, 4));

            Guard.ValidarValoresEntre(1, 1, 12, "m");
            Guard.ValidarValoresEntre(12, 1, 12, "m");
            Assert.Throws<ArgumentException>(() => Guard.ValidarValoresEntre(13, 1, 12, "m"));
            // The two pairs are separate inclusive ranges, 0 to 4 and 9 to 9: 9 passes through the
            // second, and 5 falls between them.
            Guard.ValidarValoresEntre(9, 0, 4, 9, 9, "p");
            Assert.Throws<ArgumentException>(() => Guard.ValidarValoresEntre(5, 0, 4, 9, 9, "p"));
        }

        [Fact]
        public void DigitoDaChaveNfe()
        {
            // The two keys differ only in the last digit, and only the first passes the
            // check-digit verification.
            Guard.VerificarDvChaveNfe("43201112345678000195650010000000011000000019");
            Assert.Throws<ArgumentException>(() => Guard.VerificarDvChaveNfe("43201112345678000195650010000000011000000018"));
        }
    }

    public class TextoValorTests
    {
        [Fact]
        public void RegrasDeTexto()
        {
            Assert.Equal("12345678909", "123.456.789-09".RetornaNumeros());
            // A text with no digits gives null, so the searches' Convert.ToInt64 of it is 0.
            Assert.Null(TextoHelper.RetornaNumeros("camisa"));
            Assert.Equal(0, Convert.ToInt64(TextoHelper.RetornaNumeros("camisa")));
            // Digits and punctuation are dropped and letters are kept: "A-1B 2C" gives "ABC".
            Assert.Equal("ABC", TextoHelper.RetornaLetras("A-1B 2C"));
            Assert.Equal("Sao Joao Acu", "São João Açu".RemoverAcentos());
            // The ends are trimmed and the inner run of three spaces collapses to one.
            Assert.Equal("a b", TextoHelper.RemoveEspacoInicioFinal("  a   b "));
            Assert.Equal("d''Avila", "d'Avila".SafeSqlLiteral());
            // The text is padded on the right with spaces to the requested length, 5 characters to
            // 10.
            Assert.Equal("Forma     ", TextoHelper.CompletarTexto("Forma", 10));
        }

        [Fact]
        public void ArredondamentoEFormato()
        {
            // Midpoints round away from zero: 2.345 gives 2.35 and -2.345 gives -2.35, while
            // 2.3449 gives 2.34 because the value is rounded once, not digit by digit.
            Assert.Equal(2.35m, ValorHelper.Arredondar(2.345m, 2));
            Assert.Equal(-2.35m, ValorHelper.Arredondar(-2.345m, 2));
            Assert.Equal(2.34m, ValorHelper.Arredondar(2.3449m, 2));
            Assert.Null(ValorHelper.Arredondar((decimal?)null, 2));
            Assert.Equal("R$ 1.234,50", ValorHelper.RetornarFormatado(1234.5m));
            Assert.Equal(7, ValorHelper.RetornarFormatado(0m, 2).Length);
            // A null value returns the given default, 3.
            Assert.Equal(3m, CheckValue.CheckDecimal(null, 3m));
        }
    }

    public class ConsultaTests
    {
        private class Linha
        {
            public long lin_id { get; set; }
            public string lin_nome { get; set; }
            public int lin_grupo { get; set; }
        }

        /// <summary>
        /// The source order is ids 2, 3, 1 on purpose, so that a result in id order shows a sort
        /// was applied.
        /// </summary>
        private static readonly IQueryable<Linha> Linhas = new[]
        {
            new Linha { lin_id = 2, lin_nome = "Bravo", lin_grupo = 1 },
            new Linha { lin_id = 3, lin_nome = "Alfa", lin_grupo = 2 },
            new Linha { lin_id = 1, lin_nome = "Charlie", lin_grupo = 1 },
        }.AsQueryable();

        [Fact]
        public void OrdenarPor()
        {
            // Ascending by name gives Alfa(3), Bravo(2), Charlie(1); with "-" the order reverses
            // to 1, 2, 3.
            Assert.Equal(new long[] { 3, 2, 1 }, Linhas.OrdenarPor("+lin_nome").Select(l => l.lin_id));
            Assert.Equal(new long[] { 1, 2, 3 }, Linhas.OrdenarPor("-lin_nome").Select(l => l.lin_id));
            // Group 1 comes first, sorted by name as Bravo(2) then Charlie(1), followed by group 2
            // with Alfa(3).
            Assert.Equal(new long[] { 2, 1, 3 }, Linhas.OrdenarPor("+lin_grupo,+lin_nome").Select(l => l.lin_id));
            // With no sort string the result comes out in lin_id order, 1, 2, 3, not in source
            // order.
            Assert.Equal(new long[] { 1, 2, 3 }, Linhas.OrdenarPor(null).Select(l => l.lin_id));
        }

        [Fact]
        public void FiltroJuntaAsCondicoes()
        {
            var ou = new Filter<Linha>();
            // The Or connector on this statement joins it to the next one: name contains "ra"
            // (only Bravo) or id equals 1 (Charlie), and the result keeps source order, 2 then 1.
            ou.By("lin_nome", Operation.Contains, "ra", FilterStatementConnector.Or);
            ou.By("lin_id", Operation.Equals, 1);
            Assert.Equal(new long[] { 2, 1 }, Linhas.Where(ou.BuildExpression()).Select(l => l.lin_id));

            var e = new Filter<Linha>();
            // With no connector given, the statements are ANDed: group 1 holds Bravo and Charlie,
            // and only Charlie starts with "C".
            e.By("lin_grupo", Operation.Equal, 1);
            e.By("lin_nome", Operation.StartsWith, "C");
            Assert.Equal(new long[] { 1 }, Linhas.Where(e.BuildExpression()).Select(l => l.lin_id));
        }
    }

    public class CompactacaoTests
    {
        [Fact]
        public void ZipEUnzip()
        {
            // The accented characters check that the text encoding survives compression.
            const string xml = "<nfeProc><NFe>Açúcar</NFe></nfeProc>";
            string base64 = NFeHelper.Zip(xml);
            byte[] bytes = NFeHelper.Zip(xml);
            Assert.Equal(xml, NFeHelper.Unzip(base64));
            Assert.Equal(xml, NFeHelper.Unzip(bytes));
            // ComprimeString.Unzip reads NFeHelper's base64 output, so the two helpers share one
            // format.
            Assert.Equal(xml, ComprimeString.Unzip(base64));
        }
    }
}
