/*
 * Describes a technical norm by UF, model, validation rule text and the start dates for
 * homologation and production. Only the id and the description have public setters, and no method
 * here sets the other fields, so they are filled only by deserialization or reflection.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract(IsReference=true)]
    public class NormaTecnicaSefaz : EntidadeSincro
    {
        [DataMember]
        public int nts_id { get; set; }
        [DataMember]
        public string nts_descricao { get; set; }
        [DataMember]
        public string nts_uf { get; private set; }
        [DataMember]
        public string nts_modelo { get; private set; }
        [DataMember]
        public string nts_regravalidacao { get; private set; }
        [DataMember]
        public DateTime nts_datainiciohomologacao { get; private set; }
        [DataMember]
        public DateTime nts_datainicioproducao { get; private set; }

        public NormaTecnicaSefaz()
        {
        }
    }
}
