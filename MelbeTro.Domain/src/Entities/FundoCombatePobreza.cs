/*
 * Stores one rate per two-letter UF string. The UF is checked and the rate is taken as given.
 * There is no separate id column.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class FundoCombatePobreza : EntidadeSincro
    {
        [DataMember]
        public string fcp_uf { get; private set; }
        [DataMember]
        public decimal fcp_aliquota { get; private set; }

        protected FundoCombatePobreza() { }

        public FundoCombatePobreza(string uf, decimal aliquota)
        {
            SetFcp_uf(uf);
            SetFcp_aliquota(aliquota);            
        }

        public void SetFcp_uf(string uf)
        {
            // The blank check comes first, so a null string never reaches the length check, which
            // receives 2 as both bounds.
            Guard.ParaNullOuEmBranco(uf, "A UF deve ser informada!");
            Guard.ValidarTamanhoString(uf, 2, 2, "A UF é inválida!");

            fcp_uf = uf;
        }

        public void SetFcp_aliquota(decimal aliquota)
        {
            // No range check, so zero or negative rates are stored.
            fcp_aliquota = aliquota;
        }

    }
}
