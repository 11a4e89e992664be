using System;
using System.Linq;
using System.Net;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Tests.DataLocal;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// Cancelamento de uma venda (DAV-LS) no PDV: com o aceite do ERP, a nota fica cancelada, o dinheiro sai do saldo
    /// do caixa e as parcelas da venda são estornadas.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class CancelamentoVendaTests : PdvLogadoTemporario
    {
        public CancelamentoVendaTests()
            : base(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2 })
        {
        }

        [Fact]
        public void VendaCanceladaEstornaCaixaEParcelas()
        {
            // Opening with 100 makes that the base balance, so the later balances show only what
            // the sale adds and removes.
            var idCaixa = new ControleCaixaAppService().AbrirCaixa(100m);
            var bd = new BancoDados();
            var nota = new RepositorioBase<NotaFiscal>(bd).Incluir(new NotaFiscal { ntf_id = 500, ntf_numero = 8, ntf_status = 1, ntf_tipooperacao = 1, ntf_finalidade = 1, ntf_valortotal = 80m, ntf_dataemissao = DateTime.Now });
            // A cash entry of 30 tied to the note. It is the only part of the sale that counts
            // toward the balance.
            new RepositorioBase<MovimentoCaixa>(bd).Incluir(new MovimentoCaixa(7, idCaixa, TipoMovimentoCaixa.Entrada, OperacaoMovimentoCaixa.Venda, 30m, 500, null, DateTime.Now, null, nota.Id, 1, null));
            var conta = new RepositorioBase<ContaPagarReceber>(bd).Incluir(new ContaPagarReceber { NotaFiscalId = nota.Id, cpr_valorpagarreceber = 50m });
            var parcela = new RepositorioBase<Parcela>(bd).Incluir(new Parcela { ContaPagarReceberId = conta.Id, prc_valor = 50m, prc_numeroparcela = 1, prc_datavencimento = DateTime.Today.AddDays(30) });
            // 130 = 100 opening + 30 cash entry. The 50 receivable is not counted in the balance.
            Assert.Equal(130m, new MovimentoCaixaAppService().SaldoCaixa());

            using (var erp = new ApiErpLocal(HttpStatusCode.OK, "true"))
            {
                Assert.StartsWith("OK|", new NotaFiscalAppService().CancelarNfLS(nota.Id.Value));
                // The ERP gets the note's ntf_id (500), not the local Id.
                Assert.Equal("POST /api/nfe/CancelarNfLS {\"NotaFiscalId\":500}", erp.Recebidos.Single());
            }

            Assert.Equal((int)eStatusNotaFiscal.Cancelada, new RepositorioBase<NotaFiscal>(new BancoDados()).BuscarPorId(nota.Id).ntf_status);
            // The balance is back to 100 because the sale's 30 has left it, while the opening
            // amount stays.
            Assert.Equal(100m, new MovimentoCaixaAppService().SaldoCaixa());
            Assert.True(new RepositorioBase<ContaPagarReceber>(new BancoDados()).BuscarPorId(conta.Id).cpr_estornado);
            Assert.True(new RepositorioBase<Parcela>(new BancoDados()).BuscarPorId(parcela.Id).prc_estornado);
        }

        [Fact]
        public void CancelamentoRecusadoPeloErpNaoMexeNaVenda()
        {
            new ControleCaixaAppService().AbrirCaixa(0m);
            var nota = new RepositorioBase<NotaFiscal>(new BancoDados()).Incluir(new NotaFiscal { ntf_id = 501, ntf_status = 1, ntf_finalidade = 1, ntf_valortotal = 80m, ntf_dataemissao = DateTime.Now });

            // A refusal from the ERP, with its message as the body, must leave the sale exactly as
            // it was.
            using (new ApiErpLocal(HttpStatusCode.BadRequest, "prazo de cancelamento esgotado"))
                Assert.DoesNotContain("OK|", new NotaFiscalAppService().CancelarNfLS(nota.Id.Value));

            // The note was stored with ntf_status = 1, and the test expects that value to still
            // read as Autorizada.
            Assert.Equal((int)eStatusNotaFiscal.Autorizada, new RepositorioBase<NotaFiscal>(new BancoDados()).BuscarPorId(nota.Id).ntf_status);
        }
    }
}
