/*
 * Records an eal_aliquotaibs value for the state given by est_id, valid between two dates, with
 * Estado as the linked entity; only eal_id can be assigned from outside the class.
 */
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class EstadoAliquota : EntidadeSincro
    {

        [System.Runtime.Serialization.DataMember]
        public long eal_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int est_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime eal_datainicialvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime eal_datafinalvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal eal_aliquotaibs { get; private set; }

        public virtual Estado Estado { get; set; }

        /// <summary>
        /// Protected, so instances cannot be created with new outside the class hierarchy.
        /// </summary>
        protected EstadoAliquota()
        {
            
        }
    }
}
