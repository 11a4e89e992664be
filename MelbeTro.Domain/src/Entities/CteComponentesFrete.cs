/*
 * Links a Cte to a ComponentesFrete entry through cte_id and cmf_id, with a decimal amount. The
 * ComponentesFrete is serialized with it; the Cte back-reference is not.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CteComponentesFrete
    {
        [DataMember]
        public long ccf_id { get; set; }
        [DataMember]
        public long cmf_id { get; set; }
        [DataMember]
        public long cte_id { get; set; }
        /// <summary>
        /// Non-nullable decimal, so an unset amount reads 0.
        /// </summary>
        [DataMember]
        public decimal ccf_valor { get; set; }

        //Virtual
        [IgnoreDataMember]
        public virtual Cte cte { get; set; }

        [DataMember]
        public virtual ComponentesFrete componentesfrete { get; set; }

        // Construtores
        public CteComponentesFrete()
        {
        }
    }
}
