/*
 * Computes a PIS/COFINS value for an item from a base built out of its amounts. It returns [value,
 * base], the reverse of the order the other calculators in this folder use, and applies no
 * rounding.
 */
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoPISCOFINS
    {

        public static Decimal[] Calcular(decimal? valorItem, decimal? valorIPI, decimal? valorFrete,
                                         decimal? valorDespesas, decimal? valorDesconto, decimal? percentualReducao,
                                         decimal? aliquotaPIS, decimal? valorIcms = null)
        {

            // Only valorItem is validated; the other amounts are not checked for negatives, and a
            // missing rate yields zero tax.
            Guard.ParaValorValido(valorItem, "Obrigatório Informar o Valor do Item");

            decimal _valorItem = !valorItem.HasValue ? decimal.Zero : decimal.Parse(valorItem.ToString());
            decimal _valorIPI = !valorIPI.HasValue ? decimal.Zero : decimal.Parse(valorIPI.ToString());
            decimal _valorFrete = !valorFrete.HasValue ? decimal.Zero : decimal.Parse(valorFrete.ToString());
            decimal _valorDesconto = !valorDesconto.HasValue ? decimal.Zero : decimal.Parse(valorDesconto.ToString());
            decimal _valorDespesas = !valorDespesas.HasValue ? decimal.Zero : decimal.Parse(valorDespesas.ToString());
            decimal _percentualReducao = !percentualReducao.HasValue ? decimal.Zero : decimal.Parse(percentualReducao.ToString());
            decimal _aliquotaPIS = !aliquotaPIS.HasValue ? decimal.Zero : decimal.Parse(aliquotaPIS.ToString());
            decimal _valorIcms = !valorIcms.HasValue ? decimal.Zero : decimal.Parse(valorIcms.ToString());
           
            
            // Base = item + IPI + freight + expenses − discount − ICMS, then reduced by
            // percentualReducao percent. Example: 100 + 0 + 10 + 0 − 10 − 18 = 82; with no
            // reduction and a rate of 1.65, the value is 1.353.
            decimal bcPisCofins = (_valorItem + _valorIPI + _valorFrete + _valorDespesas) - _valorDesconto - _valorIcms;
                        
            bcPisCofins = bcPisCofins - ((bcPisCofins * _percentualReducao) / 100);

            decimal valorPIS = ((bcPisCofins * _aliquotaPIS) / 100);
            
            return new decimal[] { valorPIS, bcPisCofins };

        }


    
    }
}
