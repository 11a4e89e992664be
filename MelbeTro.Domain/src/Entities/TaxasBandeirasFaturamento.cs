/*
 * Holds the debit and credit fees and settlement days for a card brand at a location, for sales
 * whose total falls in a given range. The constructor guards only the brand link id; the range
 * bounds, day counts and fees are stored as passed. The maximum is nullable while the minimum is
 * required. Unlike most entities here, it has no DataContract attributes.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    public class TaxasBandeirasFaturamento : EntidadeSincro
    {
        /// <summary>
        /// Every property also has a public setter, so the Set methods are not the only way values
        /// change.
        /// </summary>
        public long tbf_id { get; set; }
        public long bce_id { get; set; }
        public decimal tbf_totalvendasmin { get; set; }
        public decimal? tbf_totalvendasmax { get; set; }
        public int tbf_nrodiasrecebimentodebito { get; set; }
        public decimal tbf_taxapadraodebito { get; set; }
        public int tbf_nrodiasrecebimentocredito { get; set; }
        public decimal tbf_taxapadraocredito { get; set; }

        public virtual BandeiraCartaoEmpresa BandeiraCartaoEmpresa { get; set; }

        protected TaxasBandeirasFaturamento() { }

        public TaxasBandeirasFaturamento(long bandeiraCartaoEmpresaId, decimal valorMinimoVendas, decimal? valorMaximoVendas,
             int diasRecebimentoDebito, decimal taxaPadraoDebito, int diasRecebimentoCredito, decimal taxaPadraoCredito)
        {
            // The brand id is checked first, so an invalid id stops construction before anything
            // else is stored. The other setters do not depend on each other, so their order, which
            // differs from the parameter order, has no effect.
            SetBce_id(bandeiraCartaoEmpresaId);
            SetTbf_totalVendasMin(valorMinimoVendas);
            SetTbf_totalVendasMax(valorMaximoVendas);
            SetTbf_nroDiasRecebimentoDebito(diasRecebimentoDebito);
            SetTbf_nroDiasRecebimentoCredito(diasRecebimentoCredito);
            SetTbf_taxaPadraoDebito(taxaPadraoDebito);
            SetTbf_taxaPadraoCredito(taxaPadraoCredito);
        }

        public void SetTbf_taxaPadraoCredito(decimal taxaPadraoCredito)
        {
            tbf_taxapadraocredito = taxaPadraoCredito;
        }

        public void SetTbf_taxaPadraoDebito(decimal taxaPadraoDebito)
        {
            tbf_taxapadraodebito = taxaPadraoDebito;
        }

        public void SetTbf_nroDiasRecebimentoCredito(int diasRecebimentoCredito)
        {
            tbf_nrodiasrecebimentocredito = diasRecebimentoCredito;
        }

        public void SetTbf_nroDiasRecebimentoDebito(int diasRecebimentoDebito)
        {
            tbf_nrodiasrecebimentodebito = diasRecebimentoDebito;
        }

        public void SetTbf_totalVendasMax(decimal? valorMaximoVendas)
        {
            tbf_totalvendasmax = valorMaximoVendas;
        }

        public void SetTbf_totalVendasMin(decimal valorMinimoVendas)
        {
            tbf_totalvendasmin = valorMinimoVendas;
        }
        public void SetBce_id(long bandeiraCartaoEmpresaId)
        {
            Guard.ParaIdValido(bandeiraCartaoEmpresaId, "O código da bandeira aceita no local/filial deve ser informada!");
            bce_id = bandeiraCartaoEmpresaId;
        }
    }
}
