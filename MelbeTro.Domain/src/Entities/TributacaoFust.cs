/*
 * Stores a named trf_percfust percentage for a company (emp_id) with a trf_ativo flag, referenced
 * by ProdutoComunicacao rows; all scalars are public-set, but the protected constructor blocks new
 * from outside.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class TributacaoFust
    {
        [System.Runtime.Serialization.DataMember]
        public long trf_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Int32 emp_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public String trf_descricao { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Decimal trf_percfust { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Boolean trf_ativo { get; set; }
        /// <summary>
        /// Empresa and ProdutoComunicacao lack DataMember, so they are not serialized.
        /// </summary>
        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<ProdutoComunicacao> ProdutoComunicacao { get; set; }

        protected TributacaoFust()
        { }
    }
}
