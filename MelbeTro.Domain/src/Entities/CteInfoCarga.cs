/*
 * Stores one quantity line for a Cte: a unit code, a measure string, a decimal quantity and two
 * optional values. The Cte back-reference is kept out of serialization.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CteInfoCarga
    {
        [DataMember]
        public long cic_id { get; set; }
        [DataMember]
        public long cte_id { get; set; }
        [DataMember]
        public int cic_cunit { get; set; }
        /// <summary>
        /// The string cic_tipomedida and the nullable int cic_tpmedida are separate fields, and
        /// nothing here derives one from the other.
        /// </summary>
        [DataMember]
        public string cic_tipomedida { get; set; }
        /// <summary>
        /// Non-nullable, so an unset quantity reads 0.
        /// </summary>
        [DataMember]
        public decimal cic_qntcarga { get; set; }
        [DataMember]
        public int? cic_tpmedida { get; set; }
        [DataMember]
        public decimal? cic_valorcargaaverbada { get; set; }

        //Virtual
        [IgnoreDataMember]
        public virtual Cte cte { get; set; }

        // Construtores
        public CteInfoCarga()
        {
        }
    }
}
