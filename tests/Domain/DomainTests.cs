/*
 * Tests the tax calculators and the document value objects without a database. ICMS, ICMS ST, IPI
 * and ISSQN return base then value; PIS/COFINS returns value then base. CPF, CNPJ, state
 * registration and CEP check their input in the constructor and throw when it is invalid.
 */
using System;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services.Impostos;
using MelbeTro.Domain.ValueObjects;
using Xunit;

namespace MelbeTro.Tests.Dominio
{
    public class CalculoImpostosTests
    {
        [Fact]
        public void IcmsDescontaDescontoEAplicaReducaoDaBase()
        {
            // (100 + 10 frete - 10 desconto) com 20% de redução = 80; 18% de 80 = 14,40
            Assert.Equal(new[] { 80.00m, 14.40m }, CalculoICMS.Calcular(100m, 10m, null, null, 10m, 20m, 18m));
            // A negative freight makes the calculation throw.
            Assert.ThrowsAny<Exception>(() => CalculoICMS.Calcular(100m, -1m, null, null, null, null, 18m));
        }

        [Fact]
        public void IcmsStUsaMvaAjustadoSoEmOperacaoInterestadualDoRegimeNormal()
        {
            // Interna: base 100 x 1,40 = 140; ST = 18% de 140 - ICMS próprio 18 = 7,20
            Assert.Equal(new[] { 140.00m, 7.20m }, CalculoICMSST.CalcularST(100m, null, null, null, null, null, 18m, null, 40m, null, 18m, "SP", "SP", (int)RegimeTributarioFiscal.RegimeNormal));
            // Interestadual (12% -> 18%): MVA ajustado ~50,24 -> base 150,24; ST = 27,04 - 12 = 15,04
            Assert.Equal(new[] { 150.24m, 15.04m }, CalculoICMSST.CalcularST(100m, null, null, null, null, null, 12m, null, 40m, null, 18m, "SP", "MG", (int)RegimeTributarioFiscal.RegimeNormal));
        }

        [Fact]
        public void IcmsStInterestadualReduzBaseComMvaAjustado()
        {
            // MVA ajustado ~50,24 -> 150,24 menos 10% de redução = 135,22; ST = 24,34 - 12 = 12,34
            Assert.Equal(new[] { 135.22m, 12.34m }, CalculoICMSST.CalcularST(100m, null, null, null, null, null, 12m, 10m, 40m, null, 18m, "SP", "MG", (int)RegimeTributarioFiscal.RegimeNormal));
        }

        [Fact]
        public void PisCofinsSomaIpiTiraIcmsEAplicaReducao()
        {
            // (100 + 10 IPI - 10 ICMS) = 100, redução 10% = 90; 1,65% = 1,485 (sem arredondar); resultado {valor, base}
            Assert.Equal(new[] { 1.485m, 90m }, CalculoPISCOFINS.Calcular(100m, 10m, null, null, null, 10m, 1.65m, 10m));
            // With no rate given, the PIS/COFINS value is 0.
            Assert.Equal(0m, CalculoPISCOFINS.Calcular(100m, null, null, null, null, null, null)[0]);
        }

        [Fact]
        public void IpiEIssqn()
        {
            // IPI returns base then value: 110, and 11 as 10% of it.
            Assert.Equal(new[] { 110.00m, 11.00m }, CalculoIPI.Calcular(100m, 10m, 10m, 0m));
            // ISSQN with rate 5 on 100 less 10 gives base 90 and value 4.5. The numbers only fit
            // with the arguments in that order: rate, amount, deduction.
            Assert.Equal(new[] { 90m, 4.5m }, CalculoISSQN.Calcular(5m, 100m, 10m));
            // A negative deduction throws.
            Assert.ThrowsAny<Exception>(() => CalculoISSQN.Calcular(5m, 100m, -1m));
        }
    }

    public class DocumentosTests
    {
        [Fact]
        public void CpfECnpjConferemDigitos()
        {
            // Punctuation is stripped, leaving the 11 digits in Numero.
            Assert.Equal("52998224725", new CPF("529.982.247-25").Numero);
            Assert.ThrowsAny<Exception>(() => new CPF("529.982.247-24"));
            // A number made of one repeated digit is rejected even though its check digits work
            // out.
            Assert.ThrowsAny<Exception>(() => new CPF("111.111.111-11"));

            Assert.Equal("11222333000181", new CNPJ("11.222.333/0001-81").Numero);
            // Changing only the last check digit makes the CNPJ fail.
            Assert.ThrowsAny<Exception>(() => new CNPJ("11.222.333/0001-82"));
        }

        [Fact]
        public void InscricaoEstadualConfereDigitosPorUfEAceitaIsento()
        {
            new InscricaoEstadual("110.042.490.114", "SP");
            // ISENTO is accepted in place of a number.
            new InscricaoEstadual("ISENTO", "SP");
            // The last digit is changed, so the SP check fails.
            Assert.ThrowsAny<Exception>(() => new InscricaoEstadual("110.042.490.115", "SP"));
        }

        [Fact]
        public void InscricaoEstadualAceitaDigitoDeSomaDivisivelPorOnze()
        {
            // Soma ponderada divisível por 11: dígito 0 em Alagoas, 1 em Pernambuco (14 dígitos)
            new InscricaoEstadual("24.000.008-0", "AL");
            new InscricaoEstadual("18.1.001.0000017-1", "PE");
        }

        [Fact]
        public void CepGuardaOitoDigitos()
        {
            Assert.Equal("01310-100", new CEP("01310-100").GetCepFormatado());
            // A null CEP becomes eight zeros instead of throwing.
            Assert.Equal("00000000", new CEP(null).CodigoCep);
            // Seven digits are rejected; a CEP needs exactly eight.
            Assert.ThrowsAny<Exception>(() => new CEP("1310-100"));
        }
    }
}
