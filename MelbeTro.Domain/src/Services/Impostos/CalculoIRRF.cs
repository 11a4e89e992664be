/*
 * Computes IRRF as the base times the rate over 100, rounded to two places, and returns the
 * unchanged base beside it; for example, 1000 at 1.5% gives [1000, 15].
 */
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoIRRF
    {
        public static Decimal[] Calcular(Decimal baseIRRF, decimal aliquotaIRRF)
        {
            Guard.ParaValorValido(baseIRRF, "Base de cálculo do IRRF é inválida !");
            Guard.ParaValorValido(aliquotaIRRF, "Aliquota do IRRF é invalida !");

            decimal valorIRRF = ValorHelper.Arredondar((baseIRRF * aliquotaIRRF / 100), 2);

            return new decimal[] { baseIRRF, valorIRRF };
        }
    }
}
