/*
 * Computes ISSQN on the service value less the discount and returns [base, value] without
 * rounding.
 */
using System;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoISSQN
    {
        public static Decimal[] Calcular(Decimal aliquota, Decimal? valorServico, Decimal? desconto)
        {
            Guard.ParaValorValido(aliquota, "Alíquota inválida!");
            decimal _valorServico = !valorServico.HasValue ? decimal.Zero : decimal.Parse(valorServico.ToString());
            decimal _desconto = !desconto.HasValue ? decimal.Zero : decimal.Parse(desconto.ToString());
            Guard.ParaValorValido(_valorServico, "Base de Cálculo inválida!");
            Guard.ParaValorNegativo(_desconto, "Desconto inválido!");

            // The discount is not compared with the service value, so a larger discount gives a
            // negative base and tax. Example: 1000 − 100 at 5% gives [900, 45].
            decimal baseISSQN = _valorServico - _desconto;

            decimal valorISSQN = baseISSQN * (aliquota / 100);

            return new decimal[] { baseISSQN, valorISSQN };
        }
    }
}
