/*
 * Checks how MontaRegistroE110AppService.MontaRegistroE110 turns a monthly ICMS apuração into an
 * E110 record and, when tax is owed, an E116 obligation. The tests pass ExpandoObjects built by
 * Apuracao and SpedFiscal in place of real entities, so the service sees only the fields those
 * builders set. Each test starts from an empty E110 list and a new RegistroE100DTO, then reads the
 * results from dto.regE110 and dto.regE116.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using MelbeTro.Application.EfdIcmsIpi;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;
using Xunit;

namespace MelbeTro.Tests.Application
{
    public class EfdIcmsIpiTests
    {
        /// <summary>
        /// Only credits, debits and their document adjustments vary; both total-adjustment fields
        /// are fixed at zero, so they drop out of the expected balances.
        /// </summary>
        private static dynamic Apuracao(decimal creditos, decimal ajusteCreditos, decimal debitos, decimal ajusteDebitos)
        {
            dynamic apuracao = new ExpandoObject();
            apuracao.icm_valortotalcreditos = creditos;
            apuracao.icm_valorajustecreditodocfiscal = ajusteCreditos;
            apuracao.icm_valordebitos = debitos;
            apuracao.icm_valorajustedebitodocfiscal = ajusteDebitos;
            apuracao.icm_valortotalajustedebito = 0m;
            apuracao.icm_valortotalajustecredito = 0m;
            return apuracao;
        }

        /// <summary>
        /// The first test expects these codes and this due date to be copied into the E116
        /// obligation.
        /// </summary>
        private static dynamic SpedFiscal()
        {
            dynamic tir = new ExpandoObject();
            tir.tir_codigorecolhimento = "000";
            dynamic tcr = new ExpandoObject();
            tcr.tcr_codigoreceita = "100102";
            dynamic sped = new ExpandoObject();
            sped.tir = tir;
            sped.tcr = tcr;
            sped.dataVencimento1 = new DateTime(2024, 4, 10);
            return sped;
        }

        [Fact]
        public void E110ComSaldoDevedorGeraIcmsARecolherEObrigacaoE116()
        {
            // Debits of 1200 against credits of 1000 plus a 50 credit adjustment leave 1200 - 1050
            // = 150 owed, which is expected both as the apurado balance and as ICMS to pay.
            var dto = MontaRegistroE110AppService.MontaRegistroE110(new List<RegistroE110>(), Apuracao(1000m, 50m, 1200m, 0m), "032024", SpedFiscal(), new RegistroE100DTO());

            var e110 = Assert.Single(dto.regE110);
            Assert.Equal(150m, e110.VL_SLD_APURADO);
            Assert.Equal(150m, e110.VL_ICMS_RECOLHER);
            Assert.Equal(0m, e110.VL_SLD_CREDOR_TRANSPORTAR);
            var e116 = Assert.Single(dto.regE116);
            Assert.Equal(150m, e116.VlOr);
            Assert.Equal("000", e116.CodOr);
            Assert.Equal("100102", e116.CodRec);
            Assert.Equal(new DateTime(2024, 4, 10), e116.DtVcto);
            Assert.Equal("032024", e116.MesRef);
        }

        [Fact]
        public void E110ComSaldoCredorTransportaCreditoSemObrigacao()
        {
            // Credits of 1000 exceed debits of 900, so the 100 difference is expected to carry
            // forward as credit, with no obligation.
            var dto = MontaRegistroE110AppService.MontaRegistroE110(new List<RegistroE110>(), Apuracao(1000m, 0m, 900m, 0m), "032024", SpedFiscal(), new RegistroE100DTO());

            var e110 = Assert.Single(dto.regE110);
            Assert.Equal(100m, e110.VL_SLD_CREDOR_TRANSPORTAR);
            Assert.Equal(0m, e110.VL_ICMS_RECOLHER);
            Assert.Empty(dto.regE116);
        }
    }
}
