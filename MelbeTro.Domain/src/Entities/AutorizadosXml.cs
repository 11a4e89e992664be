/*
 * Record of a CNPJ/CPF and corporate name for a company and an optional location. It has only a
 * protected constructor and private setters, so apart from axn_id's public setter nothing in this
 * class assigns its values.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class AutorizadosXml : EntidadeSincro
    {
        [DataMember]
        public long axn_id { get; set; }
        [DataMember]
        public int emp_id  { get; private set; }
        [DataMember]
        public long? loc_id { get; private set; }
        [DataMember]
        public string axn_cnpjcpf { get; private set; }
        public string axn_razaosocial { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual Local Local { get; set; }

        protected AutorizadosXml() { }
    }

}
