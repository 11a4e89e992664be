/*
 * Holds a PreVenda header: the Local and Usuario it belongs to, an optional Pessoa and ven_id, a
 * status, the dest fields (name, address parts, country, phone, CEP and registration), and its
 * PreVendaItem and PreVendaFormaPgto collections. No constructor or Set method is declared, and
 * every field but pre_id and pre_status has a private setter, so the others are filled only by
 * code that can reach private setters, such as a serializer.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class PreVenda : EntidadeSincro
    {
        [System.Runtime.Serialization.DataMember]
        public long pre_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long loc_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public long usu_id { get; private set; }

        /// <summary>
        /// ven_id and pes_id are nullable (Nullable&lt;long&gt; is long?), so a row can exist
        /// without either; loc_id and usu_id cannot be null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Nullable<long> ven_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public Nullable<long> pes_id { get; private set; }

        /// <summary>
        /// Typed as the StatusPreVenda enum and, unlike the other data fields, publicly settable,
        /// so status changes need no method on this class.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public StatusPreVenda pre_status { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime pre_datainclusao { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_numero { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_cnpjcpfdest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_nomedest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_logradourodest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_numeroenderecodest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_complementodest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_bairrodest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_municipiodest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_ufdest { get; private set; }

        /// <summary>
        /// pre_cepdest and pre_iedest use value-object types, while the other dest fields are plain
        /// strings.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CEP pre_cepdest { get; private set; }

        /// <summary>
        /// pre_bacenpaisdest is an int next to the text pre_paisdest; being non-nullable, it reads
        /// 0 when unset.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int pre_bacenpaisdest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_paisdest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string pre_telefonedest { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public InscricaoEstadual pre_iedest { get; private set; }

        
        public virtual Local Local { get; set; }

        public virtual Usuario Usuario { get; set; }

        public virtual Vendedor Vendedor { get; set; }

        public virtual Pessoa Pessoa { get; set; }

        public virtual ICollection<PreVendaItem> PreVendaItem { get; set; }

        public virtual ICollection<PreVendaFormaPgto> PreVendaFormaPgto { get; set; }
    }
}
