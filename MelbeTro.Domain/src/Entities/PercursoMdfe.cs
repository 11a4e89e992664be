/*
 * Places one Estado within a ManifestoDocFiscalEletronico: mdf_id and est_id link the two, and
 * neither navigation is serialized.
 */
using MelbeTro.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PercursoMdfe
    {
        [DataMember]
        public long per_id { get; set; }
        [DataMember]
        public long mdf_id { get; private set; }
        [DataMember]
        public int est_id { get; private set; }
        /// <summary>
        /// A plain int; this class does not enforce ordering or uniqueness within an mdf_id.
        /// </summary>
        [DataMember]
        public int per_sequencia { get; private set; }

        //Virtual
        public virtual Estado Estado { get; set; }
        public virtual ManifestoDocFiscalEletronico ManifestoDocFiscalEletronico { get; set; }

        protected PercursoMdfe() { }
    }
}
