/*
 * Holds per-city settings as a serializable entity. Only members marked DataMember take part in
 * data contract serialization, and the Cidade navigation is not one of them. Most values have
 * private setters and no method here changes them, so outside code can set only the two ids and
 * the date.
 */
using MelbeTro.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CidadeConfigNfse : EntidadeSincro
    {
        [DataMember]
        public int cnf_id { get; set; }
        [DataMember]
        public int cid_id { get; set; }
        [DataMember]
        public int? cnf_provedornfse { get; private set; }
        [DataMember]
        public int? cnf_versaonfse { get; private set; }
        /// <summary>
        /// A byte array, which the data contract serializer writes as base64; null means nothing is
        /// stored.
        /// </summary>
        [DataMember]
        public byte[] cnf_brasaocidade { get; private set; }
        [DataMember]
        public decimal? cnf_percentualissqn { get; private set; }
        [DataMember]
        public int? cnf_qtdeserviconfse { get; private set; }
        [DataMember]
        public string cnf_urlnfseproducao { get; private set; }
        [DataMember]
        public string cnf_urlnfsehomologacao { get; private set; }
        /// <summary>
        /// Unlike the other settings, this nullable date has a public setter.
        /// </summary>
        [DataMember]
        public DateTime? cnf_dataadesaonacionalsn { get; set; }

        //Virtual
        public virtual Cidade Cidade { get; set; }

        /// <summary>
        /// Protected, so other code cannot create instances with new; the data contract serializer
        /// does not call constructors at all.
        /// </summary>
        protected CidadeConfigNfse()
        {
        }
    }
}
