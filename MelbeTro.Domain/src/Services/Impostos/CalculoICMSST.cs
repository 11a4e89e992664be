/*
 * Computes the ICMS ST base and amount for an item and returns [ST base, ST value], each rounded
 * to two places. It turns nullable inputs into zero, rejects negatives and calls
 * CalculoICMS.Calcular for the own-operation ICMS. That ICMS is then subtracted from the ST tax on
 * the marked-up base. The markup is the given MVA, or an adjusted MVA for an interstate sale under
 * regimeTributario 3 when the ST rate is above the own rate.
 */
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoICMSST
    {
        public static decimal[] CalcularST(decimal? valorItem, decimal? valorFrete, decimal? valorDespesas,
                                            decimal? valorIPI, decimal? valorDesconto, decimal? reducaoICMS, decimal aliquotaICMS,
                                            decimal? reducaoICMSST, decimal mva, decimal? mvaAjustado, decimal aliquotaICMSST,
                                            string ufOrigem, string UfDestino, int regimeTributario)
        {
            Guard.ParaValorValido(aliquotaICMSST, "Obrigatório Informar o Percentual da Alíquota de ICMS ST");
            Guard.ParaValorValido(valorItem, "Obrigatório Informar o Valor do Item");

            decimal _valorFrete = !valorFrete.HasValue ? decimal.Zero : decimal.Parse(valorFrete.ToString());
            decimal _valorDespesas = !valorDespesas.HasValue ? decimal.Zero : decimal.Parse(valorDespesas.ToString());
            decimal _valorIPI = !valorIPI.HasValue ? decimal.Zero : decimal.Parse(valorIPI.ToString());
            decimal _valorDesconto = !valorDesconto.HasValue ? decimal.Zero : decimal.Parse(valorDesconto.ToString());
            decimal _reducaoICMS = !reducaoICMS.HasValue ? decimal.Zero : decimal.Parse(reducaoICMS.ToString());
            decimal _valorItem = !valorItem.HasValue ? decimal.Zero : decimal.Parse(valorItem.ToString());
            decimal _reducaoICMSST = !reducaoICMSST.HasValue ? decimal.Zero : decimal.Parse(reducaoICMSST.ToString());
            decimal _mvaAjustado = !mvaAjustado.HasValue ? decimal.Zero : decimal.Parse(mvaAjustado.ToString());


            Guard.ParaValorNegativo(_valorFrete, "O valor do Frete");
            Guard.ParaValorNegativo(_valorDespesas, "O valor das Despesas");
            Guard.ParaValorNegativo(_valorIPI, "O valor do IPI");
            Guard.ParaValorNegativo(_valorDesconto, "O valor do Desconto");
            Guard.ParaValorNegativo(_reducaoICMS, "O percentual da Redução da Base de Cálculo do ICMS");
            Guard.ParaValorNegativo(_valorItem, "O valor do Item");
            Guard.ParaValorNegativo(aliquotaICMS, "A alíquota do ICMS");
            Guard.ParaValorNegativo(aliquotaICMSST, "A alíquota do ICMS ST");
            Guard.ParaValorNegativo(_reducaoICMSST, "O percentual de redução do ICMS ST");
            Guard.ParaValorNegativo(mva, "O percentual do MVA");
            Guard.ParaValorNegativo(_mvaAjustado, "O percentual do MVA");

            // Only calculoICMS[1], the ICMS value, is used below; it subtracts the discount, which
            // the ST base does not.
            decimal[] calculoICMS = Domain.Services.Impostos.CalculoICMS.Calcular(_valorItem, _valorFrete, _valorDespesas,
                                                                                    _valorIPI,_valorDesconto, _reducaoICMS, aliquotaICMS);

            Decimal bcst, valorST;
            bcst = 0;
            valorST = 0;

            // Fórmula do MVA Ajustado - Retirada do r1530 do Confaz
               
            if (aliquotaICMSST > aliquotaICMS && ufOrigem != UfDestino && regimeTributario == 3 )
            {
                // A nonzero mvaAjustado that is passed in is used as given; zero means compute it.
                // Example: mva 40, own rate 12 and ST rate 18 give (1.4 × 0.88 / 0.82 − 1) × 100 ≈
                // 50.24.
                if(_mvaAjustado == 0)
                    _mvaAjustado = ((1 + (mva / 100 )) * ((100 - aliquotaICMS) / 100) / ((100 - aliquotaICMSST) / 100) - 1) * 100;

                // The reduction is taken off the amount raised by the adjusted MVA, the same
                // amount. With reduction zero the base is just the sum times (1 + adjusted MVA /
                // 100). Discount is never subtracted from the ST base.
                bcst = ValorHelper.Arredondar(((_valorItem + _valorFrete + _valorDespesas + _valorIPI) * (1 + _mvaAjustado / 100)) - 
                        (((_valorItem + _valorFrete + _valorDespesas + _valorIPI) * (1 + (_mvaAjustado / 100))) * _reducaoICMSST / 100), 2);

                // Example: a sum of 100 with an adjusted MVA of 50.24 and no reduction gives a
                // base of 150.24; 18% of that is 27.04, and minus own ICMS of 12.00 it leaves
                // 15.04.
                valorST = ValorHelper.Arredondar(((bcst * (aliquotaICMSST / 100)) - calculoICMS[1]), 2);

            }
            else
            {
                // Otherwise the plain mva is used, and any mvaAjustado passed in is ignored.
                // Example: a sum of 100, mva 40 and reducaoICMSST 10 give 140 − 14 = 126.00.
                bcst = ValorHelper.Arredondar(((_valorItem + _valorFrete + _valorDespesas + _valorIPI) * (1 + mva / 100))
                                                    -
                                                ((_valorItem + _valorFrete + _valorDespesas + _valorIPI) * (1 + mva / 100)) * _reducaoICMSST / 100, 2);

                // When the own ICMS exceeds the ST tax, the negative result is returned as it is,
                // not clamped to zero.
                valorST = ValorHelper.Arredondar(((bcst * (aliquotaICMSST / 100)) - calculoICMS[1]), 2);

            }

            return new decimal[]{bcst, valorST};

        }

    }
}
