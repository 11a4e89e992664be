using MelbeTro.Helpers;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoDiferimento
    {
        /// <summary>
        /// Returns {ICMS still due after the deferral, ICMS deferred}. Example: ICMS 100 with 33.33%
        /// deferral gives {66.67, 33.33}.
        /// </summary>
        public static decimal[] Calcular(decimal valorIcms, decimal percentualDiferimento)
        {
            Guard.ParaValorNegativo(valorIcms, "O valor do ICMS");
            Guard.ParaValorNegativo(percentualDiferimento, "O percentual de diferimento do ICMS");

            decimal valorDiferido = ValorHelper.Arredondar(valorIcms * percentualDiferimento / 100, 2);
            return new decimal[] { valorIcms - valorDiferido, valorDiferido };
        }
    }
}
