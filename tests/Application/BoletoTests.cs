/*
 * Checks two BoletoAppService calculations: the modulo-11 check digit of a 43-digit barcode given
 * without its digit, and the due-date factor, which counts days since 07/10/1997 and restarts at
 * 1000.
 */
using System;
using MelbeTro.Application;
using Xunit;

namespace MelbeTro.Tests.Application
{
    public class BoletoTests
    {
        [Fact]
        public void DigitoDoCodigoDeBarrasEhOModulo11ComPesos2a9()
        {
            var boleto = new BoletoAppService();
            // Código de barras 001 9 [3] 3737 0000000100 0500940144816060680935031, sem o dígito.
            Assert.Equal("3", boleto.digitoVerificador("0019373700000001000500940144816060680935031"));
            // Resto 1 (11 - 1 = 10): o código de barras nunca tem dígito 0, leva 1.
            Assert.Equal("1", boleto.digitoVerificador("0019974900000100000000000012345678000000005"));
        }

        [Fact]
        public void FatorDeVencimentoContaOsDiasDesde07101997()
        {
            var boleto = new BoletoAppService();
            Assert.Equal(1000, boleto.calculaFatorVencimento(new DateTime(2000, 7, 3)));
            // From 10/05/2024 to 21/02/2025, where the factor is 9999, there are 287 days, so 9999
            // - 287 = 9712.
            Assert.Equal(9712, boleto.calculaFatorVencimento(new DateTime(2024, 5, 10)));
            // Passado 9999 (21/02/2025), o fator recomeça em 1000.
            Assert.Equal(1690, boleto.calculaFatorVencimento(new DateTime(2027, 1, 13)));
        }
    }
}
