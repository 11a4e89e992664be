/*
 * Records a serial number for a product at a location, tied to a document by type, number, item
 * and invoice series. The public constructor routes each argument through its setter, so the same
 * checks apply at creation and on later changes. The protected parameterless constructor leaves
 * every field at its default.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class MovimentaOSerial : EntidadeSincro
    {
        /// <summary>
        /// Unlike the other scalar fields, the id has a public setter, so outside code can assign
        /// it with no check.
        /// </summary>
        [DataMember]
        public long mvs_id { get; set; }

        [DataMember]
        public long pro_id { get; private set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public string mvs_numeroserial { get; private set; }

        [DataMember]
        public DateTime mvs_datainclusao { get; private set; }

        [DataMember]
        public int mvs_tipodocumento { get; private set; }

        [DataMember]
        public int mvs_numerodocumento { get; private set; }

        [DataMember]
        public int mvs_numeroitemdocumento { get; private set; }

        [DataMember]
        public int mvs_serienotafiscal { get; private set; }

        #region Referências

        public virtual Produto Produto { get; set; }

        public virtual Local Local { get; set; }

        #endregion

        protected MovimentaOSerial() { }

        public MovimentaOSerial(long produtoId, 
                                long localId,
                                string numeroSerial,                                
                                DateTime dataInclusao, 
                                int tipoDocumento, 
                                int numeroDocumento, 
                                int numeroItemDocumento, 
                                int serieNotaFiscal)
        {
            SetPro_Id(produtoId);
            SetLoc_Id(localId);
            SetMvs_NumeroSerial(numeroSerial);
            SetMvs_DataInclusao(dataInclusao);
            SetMvs_TipoDocumento(tipoDocumento);
            SetMvs_NumeroDocumento(numeroDocumento);
            SetMvs_NumeroItemDocumento(numeroItemDocumento);
            SetMvs_SerieNotaFiscal(serieNotaFiscal);
        }

        /// <summary>
        /// Guard.ParaIdValido runs with the message first, and the field is assigned only after
        /// that call returns. A product id that fails the check leaves pro_id unchanged.
        /// </summary>
        public void SetPro_Id(long produtoId)
        {
            Guard.ParaIdValido(produtoId, "O código do produto não foi informado!");
            pro_id = produtoId;
        }
        public void SetLoc_Id(long localId)
        {
            Guard.ParaIdValido(localId, "O código do local não foi informado!");
            loc_id = localId;
        }
        public void SetMvs_NumeroSerial(string numeroSerial)
        {
            // The serial text is checked by Guard.ParaNullOuEmBranco before it is stored.
            Guard.ParaNullOuEmBranco(numeroSerial, "O número do serial  não foi informado!");
            mvs_numeroserial = numeroSerial;
        }
        public void SetMvs_DataInclusao(DateTime dataInclusao)
        {
            // There is no check here, so any DateTime is stored as given, including
            // default(DateTime).
            mvs_datainclusao = dataInclusao;
        }
        public void SetMvs_TipoDocumento(int tipoDocumento)
        {
            // The document type, number and item number go through the same id check as the
            // product and location ids.
            Guard.ParaIdValido(tipoDocumento, "O tipo de documento não foi informado!");
            mvs_tipodocumento = tipoDocumento;
        }
        public void SetMvs_NumeroDocumento(int numeroDocumento)
        {
            Guard.ParaIdValido(numeroDocumento, "O número do documento não foi informado!");
            mvs_numerodocumento = numeroDocumento;
        }
        public void SetMvs_NumeroItemDocumento(int numeroItemDocumento)
        {
            Guard.ParaIdValido(numeroItemDocumento, "O número do item do documento não foi informado!");
            mvs_numeroitemdocumento = numeroItemDocumento;
        }
        public void SetMvs_SerieNotaFiscal(int serieNotaFiscal)
        {
            // Unlike the other document fields, the invoice series has no check, so zero or a
            // negative value is stored unchanged.
            mvs_serienotafiscal = serieNotaFiscal;
        }
    }
}
