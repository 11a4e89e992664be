/*
 * Describes one plan feature as plain properties. Its three collections link it to plans, pages
 * and API accesses, but they are not data members and never travel in the contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Item (recurso) que um plano de assinatura pode conter.
    /// </summary>
    [DataContract]
    public class ItemPlano
    {
        [DataMember]
        public Int32 itp_id { get; set; }
        [DataMember]
        public string itp_descricao { get; set; }
        [DataMember]
        public bool itp_exibir { get; set; }

        public virtual ICollection<PlanoItemPlano> PlanosItensPlano { get; set; }
        public virtual ICollection<PaginaItemPlano> PaginasItemPlano { get; set; }
        public virtual ICollection<AcessoApi> AcessosApi { get; set; }
    }
}
