/*
 * Holds one reference row for a Cte: a key, a document id string, a model string and optional
 * series, subseries, number, value and date, all with public setters. The Cte back-reference is
 * not serialized.
 */
using MelbeTro.Helpers;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CteInfoSubcontratacao
    {
        [DataMember]
        public long cis_id { get; set; }

        [DataMember]
        public long cte_id { get; set; }

        [DataMember]
        public string cis_chctesubcontratacao { get; set; }

        [DataMember]
        public string cis_cnpjcpf { get; set; }

        /// <summary>
        /// A string here, whereas CteInfoDocumentos keeps its model as an int.
        /// </summary>
        [DataMember]
        public string cis_modelo { get; set; }

        /// <summary>
        /// Series, subseries and number are nullable ints, so a missing value stays null rather
        /// than 0.
        /// </summary>
        [DataMember]
        public int? cis_serie { get; set; }

        [DataMember]
        public int? cis_subserie { get; set; }

        [DataMember]
        public int? cis_numero { get; set; }

        [DataMember]
        public decimal? cis_valor { get; set; }

        [DataMember]
        public DateTime? cis_dataemissao { get; set; }

        // Virtual

        [IgnoreDataMember]
        public virtual Cte cte { get; set; }
        public CteInfoSubcontratacao(){ }
    }
}
