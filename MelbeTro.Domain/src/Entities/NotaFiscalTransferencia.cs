/*
 * Links a fiscal note to a location for a transfer, with a status from the
 * TipoNotaFiscalTransferencia enum and an optional id of the matching entry note. The constructor
 * validates both ids through Guard and stores the status and entry id unchecked.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    public class NotaFiscalTransferencia
    {
        #region Construtores

        protected NotaFiscalTransferencia() { }

        public NotaFiscalTransferencia(long notaFiscalId, long localId, TipoNotaFiscalTransferencia statusNotaTransferencia, long? nft_entrada = null)
        {
            SetNtf_id(notaFiscalId);
            SetLoc_id(localId);
            // The status is stored as the enum's integer value; SetNft_status accepts any int, so
            // values outside the enum can be set by calling it directly.
            SetNft_status((int)statusNotaTransferencia);
            SetNft_entrada(nft_entrada);
        }

        #endregion

        #region Atributos

        [DataMember]
        public long ntf_id { get; private set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public int nft_status { get; private set; }

        /// <summary>
        /// Unlike the three properties above it, this one has no DataMember.
        /// </summary>
        public long? nft_entrada { get; private set; }
        #endregion

        #region Métodos

        public void SetNtf_id(long notaFiscalId)
        {
            Guard.ParaIdValido(notaFiscalId, "O código da nota fiscal deve ser informado!");
            ntf_id = notaFiscalId;
        }

        public void SetLoc_id(long localId)
        {
            Guard.ParaIdValido(localId, "O código do local deve ser informado!");
            loc_id = localId;
        }

        public void SetNft_status(int statusNotaFiscalTransferencia)
        {
            this.nft_status = statusNotaFiscalTransferencia;
        }

        public void SetNft_entrada(long? idNotaFiscalEntrada)
        { 
            this.nft_entrada = idNotaFiscalEntrada;
        }
        #endregion
    }
}
