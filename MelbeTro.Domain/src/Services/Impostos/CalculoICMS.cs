/*
 * Computes the ICMS base and amount for an item and returns [base, value], each rounded to two
 * places. Nullable amounts default to zero, and every input is checked for negatives before the
 * formula runs.
 */
using MelbeTro.Helpers;
using MelbeTro.Domain;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoICMS
    {
        public static decimal[] Calcular(decimal? valorItem, decimal? valorFrete, decimal? valorDespesas, 
                                            decimal? valorIPI, decimal? valorDesconto, decimal? reducaoICMS, decimal aliquotaICMS)
        {
            Guard.ParaValorValido(aliquotaICMS, "Obrigatório Informar o Percentual da Alíquota de ICMS");
            Guard.ParaValorValido(valorItem, "Obrigatório Informar o Valor do Item");

            // A missing amount counts as zero in the sums below.
            decimal _valorItem = !valorItem.HasValue ? decimal.Zero : decimal.Parse(valorItem.ToString());
            decimal _valorFrete = !valorFrete.HasValue ? decimal.Zero : decimal.Parse(valorFrete.ToString());
            decimal _valorDespesas = !valorDespesas.HasValue ? decimal.Zero : decimal.Parse(valorDespesas.ToString());
            decimal _valorIPI = !valorIPI.HasValue ? decimal.Zero : decimal.Parse(valorIPI.ToString());
            decimal _valorDesconto = !valorDesconto.HasValue ? decimal.Zero : decimal.Parse(valorDesconto.ToString());
            decimal _reducaoICMS = !reducaoICMS.HasValue ? decimal.Zero : decimal.Parse(reducaoICMS.ToString());

            Guard.ParaValorNegativo(_valorFrete, "O valor do Frete");
            Guard.ParaValorNegativo(_valorDespesas, "O valor das Despesas");
            Guard.ParaValorNegativo(_valorIPI, "O valor do IPI");
            Guard.ParaValorNegativo(_valorDesconto, "O valor do Desconto");
            Guard.ParaValorNegativo(_reducaoICMS, "O valor da Redução da Base de Cálculo do ICMS");
            Guard.ParaValorNegativo(_valorItem, "O valor do Item");
            Guard.ParaValorNegativo(aliquotaICMS, "O alíquota do ICMS");


            // Base = (item + freight + expenses + IPI − discount) less reducaoICMS percent.
            // Example: 100 + 10 + 0 + 5 − 15 = 100; a reduction of 20 gives a base of 80.00, and
            // at 18% the value is 14.40.
            decimal baseICMS = ValorHelper.Arredondar((_valorItem + _valorFrete + _valorDespesas + _valorIPI - _valorDesconto) * (100 - _reducaoICMS) / 100, 2);
            // The value is taken from the unrounded base, so it can differ by a cent from the
            // rounded base times the rate.
            decimal valorICMS = ValorHelper.Arredondar(((_valorItem + _valorFrete + _valorDespesas + _valorIPI - _valorDesconto) * (100 - _reducaoICMS) / 100) * aliquotaICMS / 100, 2);
            return new decimal[] { baseICMS, valorICMS };
        }
    }
}
