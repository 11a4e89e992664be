using MelbeTro.Helpers;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoDifal
    {
        /// <summary>
        /// Diferencial de alíquota (EC 87/2015) de uma venda interestadual a consumidor final não
        /// contribuinte, base única. Returns {base UF destino, % FCP, alíquota interna destino,
        /// alíquota interestadual, % partilha destino, valor FCP, ICMS UF destino, ICMS UF origem}.
        /// Example: base 1000, internal 18%, interstate 12%, share 100% destination gives
        /// ICMS UF destino 60 and origem 0.
        /// </summary>
        public static decimal[] CalcularDifal(decimal valorBase, decimal percentualReducaoBc, decimal aliquotaInternaOrigem, decimal aliquotaInterestadual,
            decimal aliquotaInternaDestino, decimal percentualFcp, decimal percentualOrigem, decimal percentualDestino)
        {
            Guard.ParaValorNegativo(valorBase, "A base de cálculo do DIFAL");
            Guard.ParaValorNegativo(percentualReducaoBc, "O percentual de redução da base de cálculo");

            decimal baseUfDestino = ValorHelper.Arredondar(valorBase * (100 - percentualReducaoBc) / 100, 2);
            decimal diferenca = aliquotaInternaDestino > aliquotaInterestadual ? aliquotaInternaDestino - aliquotaInterestadual : 0;
            decimal difal = baseUfDestino * diferenca / 100;
            decimal valorFcp = ValorHelper.Arredondar(baseUfDestino * percentualFcp / 100, 2);
            decimal valorIcmsUfDestino = ValorHelper.Arredondar(difal * percentualDestino / 100, 2);
            decimal valorIcmsUfOrigem = ValorHelper.Arredondar(difal * percentualOrigem / 100, 2);

            return new decimal[] { baseUfDestino, percentualFcp, aliquotaInternaDestino, aliquotaInterestadual, percentualDestino,
                                   valorFcp, valorIcmsUfDestino, valorIcmsUfOrigem };
        }
    }
}
