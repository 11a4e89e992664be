/*
 * Tests the PDV cash register on a temporary local database with a logged-in operator. It covers
 * the register balance, the printed and ERP-posted flow of opening, supply, withdrawal and
 * closing, and a transfer posted only to the ERP. ApiErpLocal answers every ERP call with one
 * fixed body and records what arrived. Impresso waits for a PDF receipt and returns its text;
 * ParcelaTests also uses it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.Tests.DataLocal;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// O saldo do caixa: abertura, sangria e suprimento contam; movimento estornado e saída de cancelamento não.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class CaixaTests : PdvLogadoTemporario
    {
        public CaixaTests()
            : base(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2 })
        {
        }

        [Fact]
        public void SaldoDepoisDeAberturaSangriaESuprimento()
        {
            var controleCaixa = new ControleCaixaAppService();
            var idCaixa = controleCaixa.AbrirCaixa(100m);
            Assert.Equal(idCaixa, controleCaixa.ListaControleCaixaAberto());

            var movimentos = new RepositorioBase<MovimentoCaixa>(new BancoDados());
            // Each call stores a movement by operator 7 on the open register; the last argument
            // marks it as reversed.
            Func<TipoMovimentoCaixa, OperacaoMovimentoCaixa, decimal, bool, MovimentoCaixa> movimento = (tipo, operacao, valor, estornado) =>
                movimentos.Incluir(new MovimentoCaixa(7, idCaixa, tipo, operacao, valor, null, null, DateTime.Now, null, null, 1, null, estornado));
            movimento(TipoMovimentoCaixa.SANGRIA, OperacaoMovimentoCaixa.SaidaDespesa, 30m, false);
            movimento(TipoMovimentoCaixa.SUPRIMENTO, OperacaoMovimentoCaixa.EntradaAvulsa, 20m, false);
            movimento(TipoMovimentoCaixa.Entrada, OperacaoMovimentoCaixa.Venda, 50m, true);
            movimento(TipoMovimentoCaixa.Saida, OperacaoMovimentoCaixa.Cancelamento, 40m, false);

            // 100 opening − 30 withdrawal + 20 supply = 90; the reversed 50 sale and the 40
            // cancellation exit are left out.
            Assert.Equal(90m, new MovimentoCaixaAppService().SaldoCaixa());

            Assert.True(controleCaixa.FecharCaixa());
            // After closing, ListaControleCaixaAberto reports 0 instead of the register id it gave
            // while the register was open.
            Assert.Equal(0, controleCaixa.ListaControleCaixaAberto());
        }

        /// <summary>
        /// Caixa aberto, suprido e sangrado (comprovantes na impressora padrão, cups-pdf) e fechado: o resumo mostra
        /// suprimento e sangria, a sangria sem conta vai à conta de sangria, e abertura e fechamento sobem ao ERP.
        /// </summary>
        [Fact]
        public void CaixaComSuprimentoESangriaImprimeResumeESobeAoErp()
        {
            var bd = new BancoDados();
            new RepositorioBase<Empresa>(bd).Incluir(new Empresa { emp_id = 1, emp_razaosocial = "LOJA TESTE LTDA" });
            new RepositorioBase<LocaisEmpresa>(bd).Incluir(new LocaisEmpresa { loc_id = 2, loc_cnpj = "11222333000181" });
            new RepositorioBase<ParametrosEmpresa>(bd).Incluir(new ParametrosEmpresa { emp_id = 1, par_contagerencialsuprimentopdv = 21, par_contagerencialsangriapdv = 22 });
            var cultura = Thread.CurrentThread.CurrentCulture;
            // pt-BR makes the receipt show comma decimals such as 50,00, while the amounts are
            // still passed with a dot. The previous culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                // Every ERP call gets the same body, so the opening's reply sets ctx_id 31. That
                // id is then read back from the local row and sent with the closing.
                using (var erp = new ApiErpLocal(HttpStatusCode.OK, "{\"ctx_id\":31}"))
                {
                    var controleCaixa = new ControleCaixaAppService();
                    var idCaixa = controleCaixa.AbrirCaixa(100m);
                    var suprimentoSangria = new SuprimentoSangriaAppService();
                    // One second earlier, so a PDF written within the same second still passes
                    // Impresso's last-write-time check.
                    var impressoDesde = DateTime.Now.AddSeconds(-1);
                    Assert.True(suprimentoSangria.Suprimento("50.00", "0", null));
                    var comprovante = Impresso(impressoDesde, "SUPRIMENTO R$:");
                    Assert.NotNull(comprovante);
                    // 150,00 is 100 opening + 50 supply; the operator name comes from the login
                    // set by the base class.
                    foreach (var linha in new[] { "50,00", "Saldo Caixa R$:", "150,00", "Data/Hora:", "Caixa Nº:", "Operador do Caixa:", "MARIA" })
                        Assert.Contains(linha, comprovante);
                    Assert.True(suprimentoSangria.Sangria("30.00", "0", null));

                    var valores = JObject.Parse(new MovimentoCaixaAppService().RetornaValoresCaixa());
                    Assert.Equal(50m, (decimal)valores["suprimento"]);
                    Assert.Equal(30m, (decimal)valores["sangria"]);
                    Assert.True(controleCaixa.FecharCaixa());

                    Assert.Equal(31, new RepositorioBase<ControleCaixa>(new BancoDados()).BuscarPorId(idCaixa).ctx_id);
                    // Recebidos holds method, path and body separated by spaces, and a limit of 3
                    // parts keeps any spaces inside the body. Last picks the latest call to a
                    // route, so for IncluirLancamentoCaixa it is the withdrawal (account 22), not
                    // the supply.
                    Func<string, JObject> corpo = rota => JObject.Parse(erp.Recebidos.Last(r => r.Contains(rota)).Split(new[] { ' ' }, 3)[2]);
                    Assert.Equal(22, (long)corpo("IncluirLancamentoCaixa")["ctg_id"]);
                    Assert.Equal(100m, (decimal)corpo("ControleCaixa/RealizarAbertura")["ctx_valorabertura"]);
                    var fechamento = corpo("ControleCaixa/RealizarFechamento");
                    Assert.Equal(31, (long)fechamento["ctx_id"]);
                    // Closing value 100 + 50 − 30 = 120.
                    Assert.Equal(120m, (decimal)fechamento["ctx_valorfechamento"]);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultura;
            }
        }

        /// <summary>A transferência do caixa para uma conta sem movimento no caixa do PDV ainda sobe ao ERP.</summary>
        [Fact]
        public void TransferenciaSemMovimentoNoCaixaSobeAoErp()
        {
            using (var erp = new ApiErpLocal(HttpStatusCode.OK, "{}"))
            {
                // No register is opened here. The JSON moves 40 to account 5, and it must be
                // posted exactly once to the ERP. The local movement table is checked after the
                // listener closes and must stay empty.
                new MovimentoCaixaAppService().Transferir("{\"valor\":40,\"ctcIdDestino\":5}", false);

                Assert.Equal(40m, (decimal)JObject.Parse(erp.Recebidos.Single(r => r.Contains("IncluirLancamentoCaixa")).Split(new[] { ' ' }, 3)[2])["mcc_valor"]);
            }
            Assert.Equal(0, new RepositorioBase<MovimentoCaixa>(new BancoDados()).TotalRegistros());
        }

        /// <summary>
        /// O texto (pdftotext) do comprovante que a impressora padrão (cups-pdf) gravou em ~/PDF desde o momento dado e
        /// que traz o texto dado; null se nenhum aparece em 30 s.
        /// </summary>
        internal static string Impresso(DateTime desde, string contendo)
        {
            var pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Polls every 500 ms for up to 30 s, and a missing folder just means another wait.
            // Each pass rechecks every PDF written since desde and returns the first whose text
            // contains the given string.
            for (var limite = DateTime.Now.AddSeconds(30); DateTime.Now < limite; Thread.Sleep(500))
                foreach (var pdf in Directory.Exists(pasta) ? Directory.GetFiles(pasta, "*.pdf").Where(a => File.GetLastWriteTime(a) >= desde) : new string[0])
                {
                    // The trailing "-" makes pdftotext write to standard output, which is read as
                    // UTF-8 so accented labels such as "Caixa Nº:" compare correctly.
                    var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -")
                        { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 });
                    // All output is read before WaitForExit so the child process cannot block on a
                    // full output pipe.
                    var texto = pdftotext.StandardOutput.ReadToEnd();
                    pdftotext.WaitForExit();
                    if (texto.Contains(contendo))
                        return texto;
                }
            return null;
        }
    }
}
