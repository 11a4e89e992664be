/*
 * Entity pairing a ServicoLc116 with a Local; only members marked DataMember are serialized, and
 * the protected constructor allows creation only from this class or derived types.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ServicoLc116Local
    {
        [DataMember]
        public long lcl_id { get; set; }
        /// <summary>
        /// Lacks DataMember, so DataContract serialization leaves this value out.
        /// </summary>
        public int csv_id { get; set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public string lcl_codigoservico { get; private set; }

        public virtual ServicoLc116 ServicoLc116 { get; set; }
        public virtual Local Local { get; set; }

        protected ServicoLc116Local() { }
    }
}
