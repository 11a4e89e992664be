/*
 * Describes the transport of one invoice: the carrier id, an optional vehicle id, and free-text
 * address, municipality and state. Only the invoice id is guarded, with Guard.ParaIdValido; the
 * carrier and vehicle ids are stored as given. The three texts go through
 * Guard.ValidarTamanhoString only when non-empty, so null and empty strings are kept unchecked.
 * Volume and trailer collections hang off it, and the constructor leaves them unset.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfTransporte
    {
        /// <summary>
        /// Skips the setters, so the invoice id stays zero and no check runs.
        /// </summary>
        protected NfTransporte() { }

        public NfTransporte(long notaFiscalId, long transportadorId, long? transportadorVeiculoId, string endereco, string municipio, string uf)
        {
            this.SetNtf_Id(notaFiscalId);
            this.SetTrn_Id(transportadorId);
            this.SetTrv_Id(transportadorVeiculoId);
            this.SetNft_Endereco(endereco);
            this.SetNft_Municipio(municipio);
            this.SetNft_Uf(uf);
        }

        #region Propriedades
        /// <summary>
        /// Public setter, and the constructor never assigns it.
        /// </summary>
        [DataMember]
        public long nft_id { get; set; }

        [DataMember]
        public long ntf_id { get; private set; }

        [DataMember]
        public long trn_id { get; private set; }

        [DataMember]
        public long? trv_id { get; private set; }

        [DataMember]
        public string nft_endereco { get; private set; }

        [DataMember]
        public string nft_municipio { get; private set; }

        [DataMember]
        public string nft_uf { get; private set; }

        #endregion

        #region Relacionamentos

        /// <summary>
        /// None of the navigation members has [DataMember]. Both collections stay null until
        /// something assigns them.
        /// </summary>
        public virtual NotaFiscal NotaFiscal { get; set; }
        public virtual Transportador Transportador { get; set; }
        public virtual TransportadorVeiculo TransportadorVeiculo { get; set; }
        public virtual ICollection<NfTransporteVolume> NfTransportesVolumes { get; set; }
        public virtual ICollection<ReboqueVeiculo> ReboquesVeiculos { get; set; }

        #endregion

        #region Métodos

        public void SetNtf_Id(long notaFiscalId)
        {
            Guard.ParaIdValido(notaFiscalId, "Id da nota fiscal inválido");

            this.ntf_id = notaFiscalId;
        }

        public void SetTrn_Id(long transportadorId)
        {
            // Stored with no check, so a zero carrier id is accepted.
            this.trn_id = transportadorId;
        }

        public void SetTrv_Id(long? transportadorVeiculoId)
        {
            // Null means no vehicle, and a present id is not checked either.
            this.trv_id = transportadorVeiculoId;
        }

        public void SetNft_Endereco(string endereco)
        {
            // The limit passed is 60 characters. The check runs only when the text has at least
            // one character, so "" and null are stored as they come.
            if (!string.IsNullOrEmpty(endereco))
            {
                Guard.ValidarTamanhoString("endereco", endereco, 60);
            }

            this.nft_endereco = endereco;
        }

        public void SetNft_Municipio(string municipio)
        {
            if (!string.IsNullOrEmpty(municipio))
            {
                // Same rule as the address: a 60-character limit, applied only to non-empty text.
                Guard.ValidarTamanhoString("municipio", municipio, 60);
            }

            this.nft_municipio = municipio;
        }

        public void SetNft_Uf(string uf)
        {
            if (!string.IsNullOrEmpty(uf))
            {
                // The limit passed is 2. A whitespace-only string counts as non-empty here, so it
                // still goes through the length check.
                Guard.ValidarTamanhoString("UF", uf, 2);
            }

            this.nft_uf = uf;
        }

        #endregion
    }
}
