/*
 * Computes CSLL as the service value times the rate over 100, without rounding, and returns [base,
 * tax]; for example, 1000 at 1% gives [1000, 10].
 */
using System;
using MelbeTro.Helpers;
namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoCSLL
    {
        public static Decimal[] Calcular(Decimal aliquota, Decimal valorServico)
        {
            Guard.ParaValorValido(aliquota, "Alíquota inválida!");
            Guard.ParaValorValido(valorServico, "Base de Cálculo inválida!");
            decimal valorCSLL = valorServico * (aliquota/ 100);
            
            return new decimal[] { valorServico, valorCSLL };
        }
    }
}
