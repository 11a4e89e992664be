using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.Tests.DataLocal;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.DTO;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// Recebimento de parcela em dinheiro com juros: o movimento do caixa leva o principal e os juros à parte, e a
    /// parcela guarda o principal recebido.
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
        }

        [Fact]
        public void ParcelaRecebidaComJurosSeparaJurosDoPrincipal()
        {
            var idCaixa = new ControleCaixaAppService().AbrirCaixa(0m);
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA" });
            var parcela = new RepositorioBase<Parcela>(new BancoDados()).Incluir(new Parcela { prc_id = 55, prc_valor = 100m, prc_numeroparcela = 1, prc_datavencimento = DateTime.Today.AddDays(-30) });

            var dados = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(
                "{ formaPagamento: { fpg_id: 1 }, condicaoPagamento: null, cliente: { Id: " + cliente.Id + " }, imprimirComprovantes: false, valorPago: 110," +
                " parcelas: [ { parcelaId: " + parcela.Id + ", prc_id: 55, prc_valor: 100, valorOriginal: 100, valorQuitado: 0, valorJuros: 10, valorPago: 110," +
                " prc_numeroparcela: 1, prc_datavencimento: '" + DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd") + "', cpr_numerodocumento: 'V-1' } ] }");

            Assert.True(new ParcelaAppService().ConfirmarRecebimentoParcela(dados));

            var movimento = Assert.Single(new RepositorioBase<MovimentoCaixa>(new BancoDados()).Consultar(m => m.prc_id == 55).ToList());
            Assert.Equal(idCaixa, movimento.ctx_id);
            Assert.Equal(11m, movimento.mvx_valorjuros);
            Assert.Equal(110m, movimento.mvx_valormovimento + movimento.mvx_valorjuros);
            var recebida = new RepositorioBase<Parcela>(new BancoDados()).BuscarPorId(parcela.Id);
            Assert.Equal(99m, recebida.prc_valorquitadoparcial);
        }
    }
}
