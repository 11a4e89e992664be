/*
 * Defines a company's equipment type with a description, an active flag and a nullable
 * teq_exigeidentificacao integer, and lists the customer equipment of that type. Apart from
 * teq_id, every value is read-only from outside the class.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoEquipamento
    {
        [DataMember]
        public Int64 teq_id { get; set; }

        [DataMember]
        public Int32 emp_id { get; private set; }

        [DataMember]
        public string teq_descricao { get; private set; }

        [DataMember]
        public int? teq_exigeidentificacao { get; private set; }

        [DataMember]
        public bool teq_ativo { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<EquipamentoCliente> EquipamentoCliente { get; set; }

        protected TipoEquipamento() { }
    }
}
