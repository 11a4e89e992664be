using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using Xunit;

namespace MelbeTro.Tests.Application
{
    [Collection("BancoDados")]
    public class ClienteTests
    {
        public ClienteTests()
        {
            EmpresaTeste.Criar(9201);
        }

        [Fact]
        public void ClienteIncluidoEhEncontradoPeloCpf()
        {
            var servico = new ClienteAppService();
            var incluido = servico.Incluir(9201, new MelbeTro.Domain.DTO.API.Cliente { pes_nome = "MARIA LIMA", pes_fisicajuridica = 1, pef_cpf = "52998224725", cli_valorlimitecredito = 500m });

            var achado = servico.RetornaCliente(9201, "52998224725");

            Assert.Equal(incluido.cli_id, achado.cli_id);
            Assert.Equal("MARIA LIMA", achado.pes_nome);
            Assert.Equal(500m, servico.Buscar(achado.cli_id).cli_valorlimitecredito);
        }

        [Fact]
        public void EmpresaQueUsaLimiteDeCreditoVendeSoAVistaAQuemNaoTemLimite()
        {
            EmpresaTeste.Criar(9203);
            using (var contexto = new MelbeTroContext())
            {
                new ParametrosEmpresaRepository(contexto).Inserir(new ParametrosEmpresa(9203, null, null, null, null, null, null, usaLimiteCredito: true));
                contexto.SaveChanges();
            }
            var servico = new ClienteAppService();

            var semLimite = servico.Incluir(9203, new MelbeTro.Domain.DTO.API.Cliente { pes_nome = "SEM LIMITE", pes_fisicajuridica = 1, pef_cpf = "11144477735" });
            var comLimite = servico.Incluir(9203, new MelbeTro.Domain.DTO.API.Cliente { pes_nome = "COM LIMITE", pes_fisicajuridica = 1, pef_cpf = "39053344705", cli_valorlimitecredito = 100m });

            Assert.True(servico.Buscar(semLimite.cli_id).cli_vendasomenteavista);
            Assert.False(servico.Buscar(comLimite.cli_id).cli_vendasomenteavista);
        }
    }
}
