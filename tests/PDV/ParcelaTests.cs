/*
 * Tests parcel payment in the PDV. One test confirms an overdue cash payment with interest and
 * discount and checks the cash movement and the parcel status. The other prints card-integration
 * receipts and finds each text on its own copy. The constructor adds the parameters, the cash
 * payment form, the company and the location these flows read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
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
    /// Recebimento de parcela em dinheiro com juros e desconto, comprovante impresso: o movimento do caixa leva o
    /// principal e os juros à parte, rateados sobre o valor devido, e a parcela fica quitada.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class ParcelaTests : PdvLogadoTemporario
    {
        public ParcelaTests()
            : base(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2, ctc_id = 9 })
        {
            var bd = new BancoDados();
            new RepositorioBase<ParametrosEmpresa>(bd).Incluir(new ParametrosEmpresa { emp_id = 1 });
            new RepositorioBase<FormaPagamento>(bd).Incluir(new FormaPagamento { fpg_id = 1, fpg_descricao = "DINHEIRO", fpg_ativo = true, fpg_tipopagamento = 1 });
            new RepositorioBase<Empresa>(bd).Incluir(new Empresa { emp_id = 1, emp_razaosocial = "LOJA TESTE LTDA" });
            new RepositorioBase<LocaisEmpresa>(bd).Incluir(new LocaisEmpresa { loc_id = 2, loc_cnpj = "11222333000181" });
        }

        [Fact]
        public void ParcelaRecebidaComJurosEDescontoQuitaEImprime()
        {
            // The register must be open, and the movement is expected to land on this id.
            var idCaixa = new ControleCaixaAppService().AbrirCaixa(0m);
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA" });
            // The movement is looked up by prc_id 55, while the local Id goes into the payment
            // JSON and is used to read the parcel back. The due date 30 days ago fits the interest
            // charged.
            var parcela = new RepositorioBase<Parcela>(new BancoDados()).Incluir(new Parcela { prc_id = 55, prc_valor = 100m, prc_numeroparcela = 1, prc_datavencimento = DateTime.Today.AddDays(-30) });

            // 102 paid = 100 principal + 3 interest − 1 discount. The client Id and parcelaId are
            // the local keys inserted above.
            var dados = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(
                "{ formaPagamento: { fpg_id: 1, fpg_descricao: 'DINHEIRO', fpg_tipointegracao: null }, condicaoPagamento: null, cliente: { Id: " + cliente.Id + ", pes_nome: 'ANA SOUZA', pef_cpf: '', pej_cnpj: '' }," +
                " imprimirComprovantes: true, valorPago: 102, valorDesconto: 1, valorTotalJuros: 3, valorTotalMulta: 0," +
                " parcelas: [ { parcelaId: " + parcela.Id + ", prc_id: 55, prc_valor: 100, valorOriginal: 100, valorQuitado: 0, valorJuros: 3, valorDesconto: 1, valorPago: 102," +
                " prc_numeroparcela: 1, prc_datavencimento: '" + DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd") + "', cpr_numerodocumento: 'V-1' } ] }");

            Assert.True(new ParcelaAppService().ConfirmarRecebimentoParcela(dados));

            var movimento = Assert.Single(new RepositorioBase<MovimentoCaixa>(new BancoDados()).Consultar(m => m.prc_id == 55).ToList());
            Assert.Equal(idCaixa, movimento.ctx_id);
            // Interest is stored apart from the principal: 3 in mvx_valorjuros and 100 in
            // mvx_valormovimento.
            Assert.Equal(3m, movimento.mvx_valorjuros);
            Assert.Equal(100m, movimento.mvx_valormovimento);
            Assert.Equal((int)StatusParcela.Liquidada, new RepositorioBase<Parcela>(new BancoDados()).BuscarPorId(parcela.Id).prc_status);
        }

        /// <summary>A parcela paga pelo Payer: o texto do estabelecimento sai na via da loja e o do cliente na via do cliente.</summary>
        [Fact]
        public void ComprovantesDoPayerSaemCadaUmNaSuaVia()
        {
            // Both PDFs are searched from this moment. Impresso returns the first file holding
            // each text, so the two lookups can find different files.
            var desde = DateTime.Now.AddSeconds(-1);

            // fpg_tipointegracao 7 comes with integrapgto, which carries the shop and customer
            // receipt texts, and the parcels list is empty.
            new ParcelaAppService().ImprimirComprovantePagamento(new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(
                "{ formaPagamento: { fpg_id: 7, fpg_descricao: 'PAYER', fpg_tipointegracao: 7 }, condicaoPagamento: null, cliente: { pes_nome: 'ANA SOUZA', pef_cpf: '', pej_cnpj: '' }," +
                " valorPago: 100, valorDesconto: 0, valorTotalJuros: 0, valorTotalMulta: 0, parcelas: [], integrapgto: { shopTextReceipt: 'ESTABELECIMENTO C', customerTextReceipt: 'PORTADOR C' } }"));

            Assert.Contains("Via Loja", CaixaTests.Impresso(desde, "ESTABELECIMENTO C"));
            Assert.Contains("Via Cliente", CaixaTests.Impresso(desde, "PORTADOR C"));
        }
    }
}
