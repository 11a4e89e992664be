using System;
using System.IO;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.Tests.DataLocal;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.DTO;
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
            Func<TipoMovimentoCaixa, OperacaoMovimentoCaixa, decimal, bool, MovimentoCaixa> movimento = (tipo, operacao, valor, estornado) =>
                movimentos.Incluir(new MovimentoCaixa(7, idCaixa, tipo, operacao, valor, null, null, DateTime.Now, null, null, 1, null, estornado));
            movimento(TipoMovimentoCaixa.SANGRIA, OperacaoMovimentoCaixa.SaidaDespesa, 30m, false);
            movimento(TipoMovimentoCaixa.SUPRIMENTO, OperacaoMovimentoCaixa.EntradaAvulsa, 20m, false);
            movimento(TipoMovimentoCaixa.Entrada, OperacaoMovimentoCaixa.Venda, 50m, true);
            movimento(TipoMovimentoCaixa.Saida, OperacaoMovimentoCaixa.Cancelamento, 40m, false);

            Assert.Equal(90m, new MovimentoCaixaAppService().SaldoCaixa());

            Assert.True(controleCaixa.FecharCaixa());
            Assert.Equal(0, controleCaixa.ListaControleCaixaAberto());
        }
    }
}
