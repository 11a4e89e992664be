/*
 * Records a cal_aliquotaibs value for the city given by cid_id, valid between two dates, with
 * Cidade as the linked entity; only cal_id can be assigned from outside the class.
 */
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class CidadeAliquota : EntidadeSincro
    {
        [System.Runtime.Serialization.DataMember]
        public long cal_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int cid_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime cal_datainicialvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime cal_datafinalvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal cal_aliquotaibs { get; private set; }

        public virtual Cidade Cidade { get; set; }

        /// <summary>
        /// Protected, so instances cannot be created with new outside the class hierarchy.
        /// </summary>
        protected CidadeAliquota()
        {
            
        }
    }
}
