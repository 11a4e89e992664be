/*
 * Checks that FuncionarioAppService.Editar, given zero ids for both employee and person plus empty
 * contact lists, creates the person and the employee in company 9320, by reading the stored RG
 * back from PessoaFisica through MelbeTroContext.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Tests.Application;
using Xunit;
using Api = MelbeTro.Domain.DTO.API;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>O funcionário salvo como a tela envia (Funcionario/Editar).</summary>
    [Collection("BancoDados")]
    public class FuncionarioTests
    {
        [Fact]
        public void EditarComPessoaQueNaoEstaNaEmpresaCriaAPessoaEOFuncionario()
        {
            EmpresaTeste.Criar(9320);
            // Zero ids for both employee and person, with every list empty rather than null.
            var funcionario = new FuncionarioAppService().Editar(9320, new Api.Funcionario
            {
                fun_id = 0, pes_id = 0, fun_ativo = true, pes_nome = "JOAO DA SILVA", pef_cpf = "52998224725", pef_sexo = "M", pef_rg = "123456",
                listaEnderecos = new List<Api.PessoaEndereco>(), emails = new List<Api.PessoaEmail>(), listaOutrosContatos = new List<Api.PessoaOutroContato>(),
                listaTelefones = new List<Api.PessoaTelefone>(), listaNacionalidade = new List<Api.PessoaNacionalidade>(), listaOcupacao = new List<Api.PessoaOcupacao>()
            });

            using (var contexto = new MelbeTroContext())
                Assert.Equal("123456", contexto.Set<Entidades.PessoaFisica>().Single(pf => pf.pes_id == funcionario.pes_id).pef_rg);
        }
    }
}
