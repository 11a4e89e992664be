/*
 * Holds the fee for credit-card sales split into a range of instalments for one card brand link.
 * The constructor checks the brand id, the minimum and maximum instalment bounds and the fee
 * through Guard, in that order.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    public class TaxasCartaoCreditoParcelado : EntidadeSincro
    {
        public long tcp_id { get; set; }
        public long bce_id { get; set; }
        public int tcp_parcelaminima { get; set; }
        public int tcp_parcelamaxima { get; set; }
        public decimal tcp_taxa { get; set; }
        public virtual BandeiraCartaoEmpresa BandeiraCartaoEmpresa { get; set; }

        protected TaxasCartaoCreditoParcelado() { }

        public TaxasCartaoCreditoParcelado(long bandeiraCartaoEmpresaId, int parcelaMinima, int parcelaMaxima, decimal taxa)
        {
            SetBce_id(bandeiraCartaoEmpresaId);
            SetTcp_parcelaMinima(parcelaMinima);
            SetTcp_parcelaMaxima(parcelaMaxima);
            SetTcp_taxa(taxa);
        }

        /// <summary>
        /// Private, like SetTcp_parcelaMaxima, so after construction the fee and the maximum change
        /// only through the public property setters.
        /// </summary>
        private void SetTcp_taxa(decimal taxa)
        {
            // Uses a different guard from the instalment bounds, one whose message asks for a
            // value above 0.
            Guard.ParaValorValido(taxa, "A taxa deve conter um valor maior que 0");
            tcp_taxa = taxa;
        }

        private void SetTcp_parcelaMaxima(int parcelaMaxima)
        {
            // Both instalment bounds go through the same positive-value guard, and each is checked
            // on its own.
            Guard.ParaValorPositivo(parcelaMaxima, "A parcela máxima deve ser no minimo 1");
            tcp_parcelamaxima = parcelaMaxima;
        }

        public void SetTcp_parcelaMinima(int parcelaMinima)
        {
            Guard.ParaValorPositivo(parcelaMinima, "A parcela minima deve ser no minimo 1");
            tcp_parcelaminima = parcelaMinima;
        }

        public void SetBce_id(long bandeiraCartaoEmpresaId)
        {
            Guard.ParaIdValido(bandeiraCartaoEmpresaId, "O código da bandeira aceita no local/filial deve ser informada!");
            bce_id = bandeiraCartaoEmpresaId;
        }
    }
}
