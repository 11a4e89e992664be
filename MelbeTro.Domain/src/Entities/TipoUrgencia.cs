/*
 * Names an urgency type for a company and links it to the service-order equipment entries that use
 * it. Apart from tpu_id, every value has a private setter.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoUrgencia
    {
        [DataMember]
        public Int64 tpu_id { get; set; }

        [DataMember]
        public Int32 emp_id { get; private set; }

        [DataMember]
        public string tpu_descricao { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<OrdemServicoEquipamento> OrdemServico { get; set; }

        protected TipoUrgencia() { }
    }
}
