/*
 * Checks that including a transporter through TransportadorAppService.Incluir assigns the company
 * passed as the first argument, and that the vehicle plate is stored without its hyphen. The saved
 * rows are read back through a new MelbeTroContext, so the assertions see what reached the
 * database and not objects held by the service.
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
    /// <summary>O transportador incluído como a tela envia: a empresa vem da sessão, não do corpo.</summary>
    [Collection("BancoDados")]
    public class TransportadorTests
    {
        [Fact]
        public void TransportadorPessoaJuridicaEntraNaEmpresaDaSessao()
        {
            EmpresaTeste.Criar(9317);
            // The DTO sets no emp_id anywhere, so the 9317 argument is the only place the company
            // can come from, and the first assertion below can tell whether that is the source
            // used.
            var transportador = new TransportadorAppService().Incluir(9317, new Api.Transportador
            {
                pes_fisicajuridica = 2, pes_nome = "TRANSPORTES RAPIDO LTDA", pej_cnpj = "93179317000118", pej_nomefantasia = "RAPIDO", pej_emailpessoacontato = "contato@rapido.com.br",
                trn_freteporconta = new Api.FretePorConta { key = 1 }, trn_tipotransporte = new Api.TipoTransporteInternacional { key = 7 },
                listaTelefones = new List<Api.PessoaTelefone>(), listaEmails = new List<Api.PessoaEmail>(), listaOutrosContatos = new List<Api.PessoaOutroContato>(),
                listaEnderecos = new List<Api.PessoaEndereco>(),
                listaVeiculo = new List<Api.TransportadorVeiculo> { new Api.TransportadorVeiculo { trv_placa = "BRA-2E19", trv_uf = "SP", trv_ativo = true } }
            });

            using (var contexto = new MelbeTroContext())
            {
                // Finds the Pessoa by the pes_id returned from Incluir. Single fails the test if
                // no row or several rows match.
                Assert.Equal(9317, contexto.Set<Entidades.Pessoa>().Single(p => p.pes_id == transportador.pes_id).emp_id);
                // A plate in the current format keeps its letters and digits in the order given.
                Assert.Equal("BRA2E19", contexto.Set<Entidades.TransportadorVeiculo>().Single(v => v.trn_id == transportador.trn_id).trv_placa);
            }
        }
    }
}
