/*
 * Links a Cte to a Veiculo and, optionally, a Motorista by id. None of its navigations carries
 * DataMember, so serializing it sends only the four ids.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CteContratacaoFrete
    {
        [DataMember]
        public long cfr_id { get; set; }
        [DataMember]
        public long cte_id { get; set; }
        [DataMember]
        public long vei_id { get; set; }
        /// <summary>
        /// Nullable, so a row can have a Veiculo and no Motorista; vei_id always holds a number, 0
        /// if never set.
        /// </summary>
        [DataMember]
        public long? mot_id { get; set; }

        // Virtual

        public virtual Cte Cte { get; set; }
        public virtual Veiculo Veiculo { get; set; }
        public virtual Motorista Motorista { get; set; }

        public CteContratacaoFrete()
        {
        }
    }
}
