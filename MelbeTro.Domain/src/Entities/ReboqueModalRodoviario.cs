/*
 * Links one Veiculo to a ModalRodoviarioMdfe by rod_id and vei_id. Both ids are non-nullable with
 * private setters, and neither navigation is serialized.
 */
using MelbeTro.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ReboqueModalRodoviario
    {
        [DataMember]
        public long rmr_id { get; set; }
        [DataMember]
        public long rod_id { get; private set; }
        [DataMember]
        public long vei_id { get; private set; }

        //Virtual
        public virtual ModalRodoviarioMdfe ModalRodoviarioMdfe { get; set; }
        public virtual Veiculo Veiculo { get; set; }

        //Construtor
        protected ReboqueModalRodoviario() { }
    }
}
