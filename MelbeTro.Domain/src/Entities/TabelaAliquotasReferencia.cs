/*
 * Holds three reference rates (tar_aliquotacbs, tar_aliquotaibsestadual, tar_aliquotaibsmunicipal)
 * for a validity window, with only tar_id settable from outside and a protected constructor.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class TabelaAliquotasReferencia : EntidadeSincro
    {

        [System.Runtime.Serialization.DataMember]
        public int tar_id { get; set; }

        /// <summary>
        /// Unlike the rates, both dates are nullable, so a row may lack a start or end and date
        /// filters must allow for null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime? tar_datainicialvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? tar_datafinalvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal tar_aliquotacbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal tar_aliquotaibsestadual { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal tar_aliquotaibsmunicipal { get; private set; }

        protected TabelaAliquotasReferencia()
        {
            
        }
    }
}
