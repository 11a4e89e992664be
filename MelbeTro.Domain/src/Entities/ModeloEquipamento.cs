/*
 * Names an equipment model for a company under one equipment type (teq_id) and lists the customer
 * equipment of that model. Only meq_id can be set from outside the class; every other value is
 * read-only here.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ModeloEquipamento
    {
        [DataMember]
        public Int64 meq_id { get; set; }

        [DataMember]
        public Int32 emp_id { get; private set; }

        [DataMember]
        public Int64 teq_id { get; private set; }

        [DataMember]
        public String meq_descricao { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual TipoEquipamento TipoEquipamento { get; set; }
        public virtual ICollection<EquipamentoCliente> EquipamentoCliente { get; set; }

        protected ModeloEquipamento() { }
    }
}
