using System;
using MelbeTro.Application;
using MelbeTro.Domain.DTO;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Abertura e fechamento do caixa de um PDV (ControleCaixaAppService).</summary>
    [Collection("BancoDados")]
    public class ControleCaixaTests
    {
        public ControleCaixaTests()
        {
            EmpresaTeste.Criar(9604);
            EmpresaTeste.Sql(@"
insert into pdv (pdv_id, loc_id, usu_id, pdv_configuracao, pdv_registro, pdv_dataregistro, pdv_ativado, pdv_nomecomputador, pdv_ipredelocal, pdv_cpu, pdv_ram, pdv_disco, pdv_resolucaotela, pdv_sistemaoperacional, pdv_nroprevenda, pdv_nrocondicional, pdv_nropedido, pdv_nroorcamento)
  values (9604, 9604, 9604, 0, 'REG9604', {0}, true, 'CAIXA1', '127.0.0.1', 'x', 4096, 500, '1024x768', 'LINUX', 0, 0, 0, 0) on conflict do nothing;", DateTime.Now);
        }

        [Fact]
        public void CaixaAbertoFicaPendenteAteOFechamentoComAQuebraArredondada()
        {
            var servico = new ControleCaixaAppService();
            var abertura = servico.RealizarAbertura(9604, new ControleCaixaDTO { pdv_id = 9604, usu_id = 9604, ctx_datahoraabertura = DateTime.UtcNow, ctx_valorabertura = 100m });
            Assert.Equal(abertura.ctx_id, servico.ListaControleCaixaAberto(9604, 9604).ctx_id);

            var fechamento = servico.RealizarFechamento(9604, new ControleCaixaDTO { ctx_id = abertura.ctx_id, pdv_id = 9604, usu_id = 9604, ctx_valorfechamento = 250m, ctx_quebracaixa = -1.004m });

            Assert.Equal(-1.00m, fechamento.ctx_quebracaixa);
            Assert.Null(servico.ListaControleCaixaAberto(9604, 9604));
            // Um PDV de outro local não fecha o caixa.
            Assert.ThrowsAny<Exception>(() => servico.RealizarFechamento(9601, new ControleCaixaDTO { ctx_id = abertura.ctx_id, pdv_id = 9604 }));
        }
    }
}
