/*
 * Heads a group of ControleVefItem rows and links one Local, NotaFiscal and Pessoa through loc_id,
 * ntf_id and pes_id, plus an integer ctr_status; with no declared constructor and every scalar but
 * ctr_id private-set, those values are only filled by code that can reach private setters.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class ControleVef
    {
        [System.Runtime.Serialization.DataMember]
        public long ctr_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long loc_id { get; private set; }
        [System.Runtime.Serialization.DataMember]
        public long ntf_id  { get; private set; }
        [System.Runtime.Serialization.DataMember]
        public long pes_id { get; private set; }
        [System.Runtime.Serialization.DataMember]
        public int ctr_status { get; private set; }

        
        public virtual Local Local { get; set; }

        public virtual NotaFiscal NotaFiscal { get; set; }

        public virtual Pessoa Pessoa { get; set; }

        public ICollection<ControleVefItem> ControleVfeItem { get; set; }

    }
}
