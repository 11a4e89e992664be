/*
 * Holds a description and a percentage per company (emp_id), with its Empresa and
 * CteComponentesFrete links; every property is public-set and no constructor is declared, so any
 * code can create and fill one.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class ComponentesFrete
    {
        [System.Runtime.Serialization.DataMember]
        public long cmf_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Int32 emp_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public String cmf_descricao { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Decimal cmf_percentual { get; set; }
        /// <summary>
        /// cmf_principal has no DataMember attribute, so it is left out when the contract is
        /// serialized, unlike the navigation properties below.
        /// </summary>
        public Boolean? cmf_principal { get; set; }
        [System.Runtime.Serialization.DataMember]
        public virtual Empresa Empresa { get; set; }
        [System.Runtime.Serialization.DataMember]
        public virtual ICollection<CteComponentesFrete> ctecomponentesfrete { get; set; }
    }
}
