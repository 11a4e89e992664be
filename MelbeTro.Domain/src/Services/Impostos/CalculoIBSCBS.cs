using MelbeTro.Domain.DTO;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Services.Impostos
{
    public class CalculoIBSCBS
    {
        /// <summary>
        /// IBS (estadual e municipal) e CBS de um item. A base é o valor dos produtos mais frete,
        /// seguro e outras despesas, menos desconto, ICMS, ICMS da UF de destino, PIS e COFINS.
        /// Cada alíquota efetiva é a alíquota menos o percentual de redução da classificação
        /// tributária; os valores são arredondados a 2 casas.
        /// </summary>
        public static RetornoIBSCBS Calcular(decimal valorProdutos, decimal aliquotaIbsUf, decimal aliquotaCbs, decimal aliquotaIbsMunicipal,
            decimal? percentualReducaoIbs, decimal? percentualReducaoCbs, decimal? valorFrete, decimal? valorSeguro, decimal? valorOutros,
            decimal? valorDesconto, decimal? valorIcms, decimal? valorIcmsUfDestino, decimal? valorPis, decimal? valorCofins)
        {
            Guard.ParaValorNegativo(valorProdutos, "O valor dos produtos");
            Guard.ParaValorNegativo(aliquotaIbsUf, "A alíquota do IBS estadual");
            Guard.ParaValorNegativo(aliquotaCbs, "A alíquota da CBS");
            Guard.ParaValorNegativo(aliquotaIbsMunicipal, "A alíquota do IBS municipal");

            decimal baseCalculo = valorProdutos + (valorFrete ?? 0) + (valorSeguro ?? 0) + (valorOutros ?? 0)
                                  - (valorDesconto ?? 0) - (valorIcms ?? 0) - (valorIcmsUfDestino ?? 0) - (valorPis ?? 0) - (valorCofins ?? 0);
            baseCalculo = ValorHelper.Arredondar(baseCalculo, 2);

            decimal aliquotaEfetivaIbsUf = aliquotaIbsUf * (100 - (percentualReducaoIbs ?? 0)) / 100;
            decimal aliquotaEfetivaIbsMunicipal = aliquotaIbsMunicipal * (100 - (percentualReducaoIbs ?? 0)) / 100;
            decimal aliquotaEfetivaCbs = aliquotaCbs * (100 - (percentualReducaoCbs ?? 0)) / 100;

            return new RetornoIBSCBS
            {
                ret_baseIbsCbs = baseCalculo,
                ret_aliqIbsUf = aliquotaIbsUf,
                ret_aliqEfetivaIbsUf = aliquotaEfetivaIbsUf,
                ret_valorIbsUf = ValorHelper.Arredondar(baseCalculo * aliquotaEfetivaIbsUf / 100, 2),
                ret_aliqIbsMun = aliquotaIbsMunicipal,
                ret_valorIbsMun = ValorHelper.Arredondar(baseCalculo * aliquotaEfetivaIbsMunicipal / 100, 2),
                ret_percReducaoIbs = percentualReducaoIbs,
                ret_aliqCbs = aliquotaCbs,
                ret_aliqEfetivaCbs = aliquotaEfetivaCbs,
                ret_valorCbs = ValorHelper.Arredondar(baseCalculo * aliquotaEfetivaCbs / 100, 2),
                ret_percReducaoCbs = percentualReducaoCbs
            };
        }
    }
}
