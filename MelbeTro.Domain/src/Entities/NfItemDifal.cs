/*
 * Holds per-item ICMS sharing figures for destination and origin states: destination base,
 * internal and interstate rates, a provisional sharing percentage, FCP percentage and value, and
 * the ICMS amount for each state. The constructor calls one setter per field. The two FCP fields
 * are nullable and stored unchecked. Every other decimal is cast to int, and that integer is what
 * Guard.ParaValorNegativo receives, while the full decimal is what gets stored. Unlike the
 * neighbouring item entities, it declares no NotaFiscalItem navigation property.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemDifal
    {
        [DataMember]
        public long nfi_id { get; set; }
        [DataMember]
        public decimal nid_bcufdestino { get; private set; }
        [DataMember]
        public decimal? nid_percfcp { get; private set; }
        [DataMember]
        public decimal nid_aliqinternaufdestino { get; private set; }
        [DataMember]
        public decimal nid_aliqinterestadual { get; private set; }
        [DataMember]
        public decimal nid_percprovisoriopartilha { get; private set; }
        [DataMember]
        public decimal? nid_valorfcp { get; private set; }
        [DataMember]
        public decimal nid_valoricmufdestino { get; private set; }
        [DataMember]
        public decimal nid_valoricmuforigem { get; private set; }

        /// <summary>
        /// Runs no checks, so all fields stay at zero or null.
        /// </summary>
        protected NfItemDifal()
        { }

        public NfItemDifal(long idNotaFiscalItem, decimal baseCalculoUfDestino, decimal? percentualfcp, decimal aliqInternaUfDestino, decimal aliqInterestadual, decimal percProvisorioPartilha, decimal? valorFcp, decimal valorIcmsUfDestino, decimal valorIcmsUfOrigem)
        {
            SetNfi_Id(idNotaFiscalItem);
            SetNid_BcUfDestino(baseCalculoUfDestino);
            SetNid_PercentualFpc(percentualfcp);
            SetNid_AliqInternaUfDestino(aliqInternaUfDestino);
            SetNid_AliqInterestadual(aliqInterestadual);
            SetNid_PercProvisorioPartilha(percProvisorioPartilha);
            SetNid_ValorFpc(valorFcp);
            SetNid_ValorIcmsUfDestino(valorIcmsUfDestino);
            SetNid_ValorIcmsUfOrigem(valorIcmsUfOrigem);
        }

        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código do item da nota fiscal não foi informado!");
            this.nfi_id = idNotaFiscalItem;
        }

        public void SetNid_BcUfDestino(decimal baseCalculoUfDestino)
        {
            // The cast drops the fraction toward zero before the check. A base of 1234.56 is
            // checked as 1234 and stored as 1234.56.
            Guard.ParaValorNegativo((int)baseCalculoUfDestino, "O valor da base de calculo da UF destino não foi informado!");
            this.nid_bcufdestino = baseCalculoUfDestino;
        }

        /// <summary>
        /// The FCP percentage, and the FCP value further down, accept null and are stored without
        /// any Guard call.
        /// </summary>
        public void SetNid_PercentualFpc(decimal? percentualfcp)
        {
            this.nid_percfcp = percentualfcp;
        }

        public void SetNid_AliqInternaUfDestino(decimal aliqInternaUfDestino)
        {
            Guard.ParaValorNegativo((int)aliqInternaUfDestino, "O valor da aliquota interna da UF destino é negativo!");
            this.nid_aliqinternaufdestino = aliqInternaUfDestino;
        }

        public void SetNid_AliqInterestadual(decimal aliqInterestadual)
        {
            Guard.ParaValorNegativo((int)aliqInterestadual, "O valor da aliquota interestadual é negativo!");
            this.nid_aliqinterestadual = aliqInterestadual;
        }

        public void SetNid_PercProvisorioPartilha(decimal percProvisorioPartilha)
        {
            Guard.ParaValorNegativo((int)percProvisorioPartilha, "O percentual provisorio da partilha é negativo!");
            this.nid_percprovisoriopartilha = percProvisorioPartilha;
        }

        public void SetNid_ValorFpc(decimal? valorFcp)
        {
            this.nid_valorfcp = valorFcp;
        }

        /// <summary>
        /// The destination and origin ICMS values are checked independently. Nothing compares them
        /// with each other or with the base and rates.
        /// </summary>
        public void SetNid_ValorIcmsUfDestino(decimal valorIcmsUfDestino)
        {
            Guard.ParaValorNegativo((int)valorIcmsUfDestino, "O valor do ICMS UF destino é negativo!");
            this.nid_valoricmufdestino = valorIcmsUfDestino;
        }

        public void SetNid_ValorIcmsUfOrigem(decimal valorIcmsUfOrigem)
        {
            Guard.ParaValorNegativo((int)valorIcmsUfOrigem, "O valor do ICMS UF origem é negativo!");
            this.nid_valoricmuforigem = valorIcmsUfOrigem;
        }
    }
}
