/*
 * Computes IPI as the rate over a base that adds freight and other expenses, both rounded to two
 * places, and returns [base, value]; for example, 100 + 10 + 0 at 10% gives [110, 11].
 */
using System;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoIPI
    {
        public static Decimal[] Calcular(Decimal baseIPI, Decimal aliquotaIPI, decimal valorFrete, decimal valorOutrasDespesas)
        {
            Guard.ParaValorValido(baseIPI, "Base de cálculo do IPI é inválida !");
            Guard.ParaValorValido(aliquotaIPI, "Aliquota do IPI é invalida !");
            Guard.ParaValorNegativo(valorFrete, "Valor do Frete");
            Guard.ParaValorNegativo(valorOutrasDespesas, "Valor de outras despesas");

            decimal _baseIPI = ValorHelper.Arredondar(baseIPI + valorFrete + valorOutrasDespesas, 2);
            decimal valorIPI = ValorHelper.Arredondar(_baseIPI * aliquotaIPI / 100, 2);
            return new decimal[] { _baseIPI, valorIPI };
        }
    }
}
