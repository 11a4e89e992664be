/*
 * Holds one volume entry of a transport record: count, kind, brand, numbering, net and gross
 * weight, linked to a parent through nft_id. Only the properties marked DataMember are serialized,
 * so the two navigation properties stay out of the contract. The public constructor passes each
 * argument through its matching setter, so any check later added to a setter also covers
 * construction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfTransporteVolume
    {
        [DataMember]
        public long nvl_id { get; set; }

        [DataMember]
        public long nft_id { get; private set; }

        [DataMember]
        public int nvl_qtdevolumes { get; private set; }

        [DataMember]
        public string nvl_especievolume { get; private set; }

        [DataMember]
        public string nvl_marcavolume { get; private set; }

        [DataMember]
        public string nvl_numeracaovolume { get; private set; }

        [DataMember]
        public decimal nvl_pesoliquido { get; private set; }

        [DataMember]
        public decimal nvl_pesobruto { get; private set; }

        /// <summary>
        /// Not a data member, so a serialized copy carries only the nft_id key, not the parent
        /// object.
        /// </summary>
        public virtual NfTransporte NfTransporte { get; set; }
        /// <summary>
        /// Never initialized here, so it stays null until assigned; guard before adding to it.
        /// </summary>
        public virtual ICollection<LacreVolume> LacresVolumes { get; set; }

        protected NfTransporteVolume()
        {

        }

        public NfTransporteVolume(
            long notaFiscalTransporteId,
            int quantidadeVolume,
            string especieVolume,
            string marcaVolume,
            string numeracaoVolume,
            decimal pesoLiquido,
            decimal pesoBruto
            )
        {
            // The setters only assign: null strings, a negative count or a net weight above the
            // gross weight all pass through unchanged.
            SetNft_Id(notaFiscalTransporteId);
            SetNvl_QtdeVolumes(quantidadeVolume);
            SetNvl_EspecieVolume(especieVolume);
            SetNvl_MarcaVolume(marcaVolume);
            SetNvl_NumeracaoVolume(numeracaoVolume);
            SetNvl_PesoLiquido(pesoLiquido);
            SetNvl_PesoBruto(pesoBruto);
        }

        public void SetNft_Id(long notaFiscalTransporteId)
        {
            nft_id = notaFiscalTransporteId;

        }

        public void SetNvl_QtdeVolumes(int quantidadeVolume)
        {
            nvl_qtdevolumes = quantidadeVolume;
        }

        public void SetNvl_EspecieVolume(string especieVolume)
        {
            nvl_especievolume = especieVolume;
        }

        public void SetNvl_MarcaVolume(string marcaVolume)
        {
            nvl_marcavolume = marcaVolume;
        }

        public void SetNvl_NumeracaoVolume(string numeracaoVolume)
        {
            nvl_numeracaovolume = numeracaoVolume;
        }

        public void SetNvl_PesoLiquido(decimal pesoLiquido)
        {
            nvl_pesoliquido = pesoLiquido;
        }

        public void SetNvl_PesoBruto(decimal pesoBruto)
        {
            nvl_pesobruto = pesoBruto;
        }
    }
}
