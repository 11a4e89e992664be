/*
 * Tests the totals for closing the cash register, which come from the notes whose emission time
 * falls inside the register's period. The first test closes the register and asks for its totals
 * by id. The second leaves it open and asks without an id, which counts notes from the opening up
 * to now.
 */
using System;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Tests.DataLocal;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// Fechamento do caixa: fechado, os totalizadores contam as notas emitidas entre a abertura e o fechamento.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class FechamentoCaixaTests : PdvLogadoTemporario
    {
        public FechamentoCaixaTests()
            : base(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2 })
        {
        }

        [Fact]
        public void FechamentoTotalizaAsNotasDoPeriodoDoCaixa()
        {
            var controleCaixa = new ControleCaixaAppService();
            var idCaixa = controleCaixa.AbrirCaixa(50m);
            var notas = new RepositorioBase<NotaFiscal>(new BancoDados());
            // This note is dated the day before the opening, so none of the totals may count it.
            notas.Incluir(new NotaFiscal { ntf_numero = 90, ntf_status = 1, ntf_tipooperacao = 1, ntf_valortotal = 300m, ntf_dataemissao = DateTime.Now.AddDays(-1) });
            var venda = notas.Incluir(new NotaFiscal { ntf_numero = 101, ntf_status = 1, ntf_tipooperacao = 1, ntf_valortotal = 95m, ntf_dataemissao = DateTime.Now });
            // One unit at 100 with a 5 discount, which gives the note's 95 net.
            new RepositorioBase<NotaFiscalItem>(new BancoDados()).Incluir(new NotaFiscalItem { NotaFiscalId = venda.Id.Value, pro_id = 10, nfi_qtde = 1, nfi_valorunitario = 100m, nfi_valordesconto = 5m });
            // Waits just over a second, so the third note's emission time is at least one whole
            // second after the sale's.
            System.Threading.Thread.Sleep(1100);
            // Status 2 is counted as a cancellation, giving valorCancelamentos = 40.
            notas.Incluir(new NotaFiscal { ntf_numero = 102, ntf_status = 2, ntf_tipooperacao = 1, ntf_valortotal = 40m, ntf_dataemissao = DateTime.Now });

            Assert.True(controleCaixa.FecharCaixa());
            // Once the register is closed, no register is listed as open.
            Assert.Equal(0, controleCaixa.ListaControleCaixaAberto());

            var totais = new MovimentoCaixaAppService().RetornaTotalizadoresFechamentoCaixa((int)idCaixa);
            // Both 101 and 102 count as sales, and note 90 (the day before) is excluded. That is
            // also why the first number is 101 and not 90.
            Assert.Equal(2, totais.qtdeVendas);
            Assert.Equal(101, totais.numeroPrimeiraNfce);
            Assert.Equal(102, totais.numeroUltimaNfce);
            Assert.Equal(95m, totais.valorVendaLiquida);
            Assert.Equal(40m, totais.valorCancelamentos);
            Assert.Equal(5m, totais.valorDescontos);
            // Gross = 95 net + 40 cancelled + 5 discount = 140.
            Assert.Equal(140m, totais.valorVendaBruta);
        }

        /// <summary>Com o caixa ainda aberto, os totalizadores contam as notas da abertura até agora.</summary>
        [Fact]
        public void TotalizadoresDoCaixaAbertoContamAsNotasAteAgora()
        {
            new ControleCaixaAppService().AbrirCaixa(50m);
            new RepositorioBase<NotaFiscal>(new BancoDados()).Incluir(new NotaFiscal { ntf_numero = 101, ntf_status = 1, ntf_tipooperacao = 1, ntf_valortotal = 95m, ntf_dataemissao = DateTime.Now });

            // Without a register id, the totals use the register that is open now.
            Assert.Equal(95m, new MovimentoCaixaAppService().RetornaTotalizadoresFechamentoCaixa().valorVendaLiquida);
        }
    }
}
