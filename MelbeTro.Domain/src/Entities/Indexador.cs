/*
 * Defines an Indexador that belongs to an Empresa by emp_id, with a description, an active flag
 * and a periodicity type. IndexadorValor is one dated value, keyed back to it by idf_id.
 * ContratoServicoReajuste can reference an Indexador through its nullable idf_id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    // ── Indexador ───────────────────────────────────────────────────────
    [DataContract]
    public class Indexador
    {
        [DataMember]
        public long idf_id { get; set; }
        [DataMember]
        public int emp_id { get; set; }
        [DataMember]
        public string idf_descricao { get; set; } = null!;
        /// <summary>
        /// Private setters and no setter methods here, so outside code cannot toggle idf_ativo or
        /// change idf_tipoperiodicidade.
        /// </summary>
        [DataMember]
        public bool idf_ativo { get; private set; }
        [DataMember]
        public int idf_tipoperiodicidade { get; private set; }

        public virtual Empresa Empresa { get; set; } = null!;
        public virtual ICollection<IndexadorValor>? IndexadorValor { get; set; }
        public virtual ICollection<Produto>? Produto { get; set; }

        protected Indexador() { }
    }

    // ── IndexadorValor ──────────────────────────────────────────────────
    public class IndexadorValor
    {
        [DataMember]
        public long ifv_id { get; private set; }
        [DataMember]
        public long idf_id { get; private set; }
        /// <summary>
        /// Nothing in this class stops two values from sharing an idf_id and a date.
        /// </summary>
        [DataMember]
        public DateTime ifv_datareferencia { get; private set; }
        [DataMember]
        public decimal ifv_valorindexador { get; private set; }

        public virtual Indexador Indexador { get; set; } = null!;

        protected IndexadorValor() { }
    }
}
