/*
 * Lists one document referenced by a Cte, with model, series, number, key, two dates and optional
 * amounts. Only the Cte back-reference is excluded from serialization.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CteInfoDocumentos
    {
        /// <summary>
        /// Shares the cid_id name used for cities in CidadeConfigNfse, yet this class has no Cidade
        /// navigation; here it is an int next to the long cte_id.
        /// </summary>
        [DataMember]
        public int cid_id { get; set; }
        [DataMember]
        public long cte_id { get; set; }
        [DataMember]
        public int cid_modelo { get; set; }
        [DataMember]
        public string cid_serie { get; set; }
        /// <summary>
        /// Nullable dates and decimals let a missing value stay null instead of reading
        /// DateTime.MinValue or 0.
        /// </summary>
        [DataMember]
        public DateTime? cid_dataemissao { get; set; }
        [DataMember]
        public string cid_numero { get; set; }
        [DataMember]
        public string cid_chave { get; set; }
        [DataMember]
        public decimal? cid_valorbcicms { get; set; }
        [DataMember]
        public decimal? cid_valoricms { get; set; }
        [DataMember]
        public decimal? cid_valorbcicmsst { get; set; }
        [DataMember]
        public decimal? cid_valoricmsst { get; set; }
        [DataMember]
        public decimal? cid_valorprodutos { get; set; }
        [DataMember]
        public decimal? cid_valornf { get; set; }
        /// <summary>
        /// Not nullable, unlike the amounts around it, so an unset value reads 0.
        /// </summary>
        [DataMember]
        public int cid_cfoppred { get; set; }
        [DataMember]
        public decimal? cid_peso { get; set; }
        [DataMember]
        public string cid_pinsuframa { get; set; }
        [DataMember]
        public DateTime? cid_datapreventrega { get; set; }

        //Virtual

        [IgnoreDataMember]
        public virtual Cte cte { get; set; }

        // Construtores
        public CteInfoDocumentos()
        {
        }
    }
}
