/*
 * Defines a company's service type with a description, an optional tse_validade and an active
 * flag, linked to the service-order equipment entries that use it. Only tse_id can be set
 * publicly, and the protected constructor is the only one.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoServico
    {
        [DataMember]
        public Int64 tse_id { get; set; }

        [DataMember]
        public Int32 emp_id { get; private set; }

        [DataMember]
        public string tse_descricao { get; private set; }

        [DataMember]
        public int? tse_validade { get; private set; }

        [DataMember]
        public bool tse_ativo { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<OrdemServicoEquipamento> OrdemServico { get; set; }

        protected TipoServico() { }
    }
}
