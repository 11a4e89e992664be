/*
 * Describes a fiscal document series for one location and document model, including the last
 * number issued and who issues it. The constructor checks the model id, location id and series
 * text through Guard, then stores the rest, turning a null last number into 0. The constructor
 * does not set ser_ultimoloteemitido. ser_codigo has no DataMember, so data-contract serialization
 * leaves it out.
 */
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class SerieFiscal : EntidadeSincro
    {
        [DataMember]
        public long ser_id { get; set; }
        /// <summary>
        /// The model key is a string rather than a numeric id, so it is checked for null or blank
        /// text instead of with ParaIdValido.
        /// </summary>
        [DataMember]
        public string mdf_id { get; private set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public string ser_serie { get; private set; }
        [DataMember]
        public long? ser_ultimonumemitido { get; private set; }
        [DataMember]
        public int ser_emitentedocumento { get; private set; }
        [DataMember]
        public int ser_numero { get; private set; }
        [DataMember]
        public Boolean ser_ativo { get; private set; }
        [DataMember]
        public long? ser_ultimoloteemitido { get; private set; }
        public long? ser_codigo { get; private set; }

        public virtual ModeloDocFiscal ModeloDocFiscal { get; set; }
        public virtual Local Local { get; set; }
        public virtual ICollection<NotaFiscal> NotasFiscais { get; set; }
        public virtual ICollection<ManifestoDocFiscalEletronico> ManifestoDocFiscalEletronico { get; set; }
        public virtual ICollection<Pdv> Pdvs { get; set; }
        public virtual ICollection<Pdv> PdvNfe { get; set; }
        public virtual ICollection<ParametrosLocal> ParametrosLocal { get; set; }

        protected SerieFiscal() { }

        public SerieFiscal(string idModeloDocumentoFiscal, long idLocal, string serie, long? ultimoNumeroEmitido,
                           EmitenteDocumento emitenteDocumento, int numeroSerie, Boolean serieAtivo, long? codigo = 0)
        {
            SetMdf_Id(idModeloDocumentoFiscal);
            SetLoc_Id(idLocal);
            SetSer_Serie(serie);
            SetSer_UltimoNumEmitido(ultimoNumeroEmitido);
            // The enum is stored as its int value, so the property holds a number, not the
            // EmitenteDocumento type.
            SetSer_EmitenteDocumento((int)emitenteDocumento);
            SetSer_NumeroSerie(numeroSerie);
            SetSer_Ativo(serieAtivo);
            // codigo defaults to 0, so leaving it out stores 0 rather than null; only an explicit
            // null leaves ser_codigo null.
            SetSer_ProCodigo(codigo);
        }

        public void SetMdf_Id(string idModeloDocumentoFiscal)
        {
            Guard.ParaNullOuEmBranco(idModeloDocumentoFiscal, "O modelo do documento não foi informado!");
            mdf_id = idModeloDocumentoFiscal;
        }
        public void SetLoc_Id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O local referente a série não foi informado!");
            loc_id = idLocal;
        }
        public void SetSer_Serie(string serie)
        {
            Guard.ParaNullOuEmBranco(serie, "A série do documento não foi informada!");
            ser_serie = serie;
        }
        public void SetSer_UltimoNumEmitido(long? ultimoNumeroEmitido)
        {
            // Null becomes 0 and any given value is kept: a new series with no history reads 0,
            // and passing 57 stores 57.
            ser_ultimonumemitido = ultimoNumeroEmitido is null ? 0 : ultimoNumeroEmitido;
        }
        public void SetSer_EmitenteDocumento(int emitenteDocumento)
        {
            ser_emitentedocumento = emitenteDocumento;
        }
        public void SetSer_NumeroSerie(int numeroSerie)
        {
            ser_numero = numeroSerie;
        }
        public void SetSer_Ativo(Boolean serieAtivo)
        {
            ser_ativo = serieAtivo;
        }
        public void SetSer_ProCodigo(long? codigo)
        {
            ser_codigo = codigo;
        }
    }
}
