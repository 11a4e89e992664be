/*
 * Checks a customer advance end to end against the shared database: a 100 credit is recorded, 30
 * of it is liquidated, and the listing must then report 30 used and 70 left. The constructor seeds
 * the person and a nota before each test, and on conflict do nothing lets the insert run again
 * without failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Domain.Enuns;
using MelbeTro.Tests.Application;
using Xunit;
using API = MelbeTro.Domain.DTO.API;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Antecipação de cliente: o crédito lançado e o saldo que resta depois de usada numa nota.</summary>
    [Collection("BancoDados")]
    public class AntecipacaoTests
    {
        public AntecipacaoTests()
        {
            EmpresaTeste.Criar(9606);
            EmpresaTeste.Pessoa(9606, 960601, "CARLOS ANTECIPADO");
            // The DateTime.Now argument fills both {0} placeholders, the emission and inclusion
            // dates.
            EmpresaTeste.Sql(@"
insert into notafiscal (ntf_id, loc_id, pes_id, ntf_nroinutilizadosefaz, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao,
  ntf_numero, ntf_identificadordestino, ntf_tipoemissao, ntf_codigoibgemundest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_tiponota, ntf_docfiscal,
  ntf_indicadorpresenca, ntf_consumidorfinal, ntf_modelo, ntf_cepdest)
  values (9606, 9606, 960601, false, 1, 2, 1, {0}, {0}, 1, 9606, 1, 1, 0, 1058, 9, 0, true, 1, 1, '65', '01001000') on conflict do nothing;", DateTime.Now);
        }

        [Fact]
        public void SaldoDaAntecipacaoEhOValorMenosOUsadoNaNota()
        {
            var servico = new AntecipacaoClienteFornecedorAppService();
            var antecipacao = servico.IncluirAntecipacao(9606, new API.AntecipacaoClienteFornecedor
            {
                loc_id = 9606, pes_id = 960601, acf_entradasaida = EntradaSaida.Entrada, acf_datalancamento = DateTime.Now, acf_valor = 100m
            });
            // The voucher code is expected to be "00009606", the generated acf_id, "9606" and
            // person 960601 joined in that order, so acf_id 7 would give 0000960679606960601.
            Assert.Equal("00009606" + antecipacao.acf_id + "9606" + "960601", antecipacao.acf_codigovalepresente);

            servico.LiquidarAntecipacao(new List<API.Antecipacoes> { new API.Antecipacoes { acf_id = antecipacao.acf_id, valorUtilizado = 30m } }, 9606);

            // Single requires exactly one advance for location 9606 and person 960601, and its
            // balance is 100 − 30 = 70.
            var saldo = servico.ListarAntecipacao(9606, 9606, 960601).Single();
            Assert.Equal(30m, saldo.ValorUtilizado);
            Assert.Equal(70m, saldo.SaldoAntecipacao);
        }
    }
}
