/*
 * Tests of ClienteAppService and PessoaEmailAppService against the shared database, each starting
 * from company 9801 set up by the constructor. One test includes a client and finds it again by
 * CPF. Others check that an open receivable installment lowers the available credit, that a
 * company using credit limits marks clients without a limit as cash-only, and that a bad e-mail in
 * a replacement list leaves the earlier e-mails in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using Xunit;
using Api = MelbeTro.Domain.DTO.API;

namespace MelbeTro.Tests.Application
{
    /// <summary>
    /// The "BancoDados" collection stops xUnit from running these tests in parallel with the other
    /// classes of that collection, since they all share one database.
    /// </summary>
    [Collection("BancoDados")]
    public class ClienteTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test in the class.
        /// </summary>
        public ClienteTests()
        {
            EmpresaTeste.Criar(9801);
        }

        [Fact]
        public void ClienteIncluidoEhEncontradoPeloCpf()
        {
            var servico = new ClienteAppService();
            var incluido = servico.Incluir(9801, new MelbeTro.Domain.DTO.API.Cliente { pes_nome = "MARIA LIMA", pes_fisicajuridica = 1, pef_cpf = "52998224725", cli_valorlimitecredito = 500m });

            var achado = servico.RetornaCliente(9801, "52998224725");

            Assert.Equal(incluido.cli_id, achado.cli_id);
            Assert.Equal("MARIA LIMA", achado.pes_nome);
            // The limit given at inclusion must come back when the client is read by its id, not
            // only by CPF.
            Assert.Equal(500m, servico.Buscar(achado.cli_id).cli_valorlimitecredito);
        }

        [Fact]
        public void LimiteDisponivelDescontaAsParcelasAReceberEmAberto()
        {
            var servico = new ClienteAppService();
            var cliente = servico.Incluir(9801, new MelbeTro.Domain.DTO.API.Cliente { pes_nome = "JOAO REIS", pes_fisicajuridica = 1, pef_cpf = "86288366757", cli_valorlimitecredito = 500m });
            // A receivable (cpr_pagarreceber 1) with one open installment (prc_status 0) of 200
            // due today, tied to the client's pes_id through the {0} placeholder and to today's
            // date through {1}.
            EmpresaTeste.Sql(@"
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values (980101, 9801, {0}, 1, 1, {1}, false);
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values (980101, 980101, 1, 200, {1}, 0, false);", cliente.pes_id, DateTime.Today);

            // Limit 500 minus the open installment of 200 leaves 300.
            Assert.Equal(300m, servico.LimiteCreditoDisponivel(9801, cliente.pes_id).ValorTotal);
        }

        [Fact]
        public void EmpresaQueUsaLimiteDeCreditoVendeSoAVistaAQuemNaoTemLimite()
        {
            EmpresaTeste.Criar(9803);
            using (var contexto = new MelbeTroContext())
            {
                // Company 9803 gets its own parameters with usaLimiteCredito on, so that only
                // clients of this company are affected.
                new ParametrosEmpresaRepository(contexto).Inserir(new ParametrosEmpresa(9803, null, null, null, null, null, null, usaLimiteCredito: true));
                contexto.SaveChanges();
            }
            var servico = new ClienteAppService();

            // No cli_valorlimitecredito is given here, unlike the second client's 100.
            var semLimite = servico.Incluir(9803, new MelbeTro.Domain.DTO.API.Cliente { pes_nome = "SEM LIMITE", pes_fisicajuridica = 1, pef_cpf = "11144477735" });
            var comLimite = servico.Incluir(9803, new MelbeTro.Domain.DTO.API.Cliente { pes_nome = "COM LIMITE", pes_fisicajuridica = 1, pef_cpf = "39053344705", cli_valorlimitecredito = 100m });

            Assert.True(servico.Buscar(semLimite.cli_id).cli_vendasomenteavista);
            Assert.False(servico.Buscar(comLimite.cli_id).cli_vendasomenteavista);
        }

        [Fact]
        public void EmailInvalidoNaTrocaDosEmailsMantemOsEmailsAnteriores()
        {
            var cliente = new ClienteAppService().Incluir(9801, new Api.Cliente { pes_nome = "ANA SOUZA", pes_fisicajuridica = 1, pef_cpf = "12345678909",
                listaEmails = new List<Api.PessoaEmail> { new Api.PessoaEmail { pem_email = "ana@teste.com.br", pem_ativo = true } } });
            var emails = new PessoaEmailAppService();

            // The second address has no "@", so the whole list is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => emails.IncluirEmail(cliente.pes_id, new List<Api.PessoaEmail> {
                new Api.PessoaEmail { pem_email = "ana.souza@teste.com.br", pem_ativo = true }, new Api.PessoaEmail { pem_email = "ana.teste.com.br", pem_ativo = true } }));

            // The rejected list replaced nothing: only the address given at inclusion is still
            // listed.
            Assert.Equal(new[] { "ana@teste.com.br" }, emails.ListaEmail(cliente.pes_id).Select(e => e.pem_email));
        }
    }
}
