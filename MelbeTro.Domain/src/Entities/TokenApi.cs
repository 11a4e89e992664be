/*
 * Records an API token, keyed by a Guid and issued for a company and a user, optionally tied to a
 * location, with an active flag and a creation time. Only tok_id has a public setter.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TokenApi
    {
        [DataMember]
        public Guid tok_id { get; set; }

        [DataMember]
        public Int32 emp_id { get; private set; }

        [DataMember]
        public Int64? loc_id { get; private set; }

        [DataMember]
        public Int64 usu_id { get; private set; }

        [DataMember]
        public bool tok_ativo { get; private set; }

        [DataMember]
        public DateTime tok_datainclusao { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual Local Local { get; set; }
        public virtual Usuario Usuario { get; set; }

        protected TokenApi() { }
    }
}
