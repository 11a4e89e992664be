/*
 * Describes a CBENEF code for one state, with a validity period and one boolean per CST value
 * named in its properties. It links to fiscal operations, product associations and invoice items.
 * With only a protected constructor and private setters, code outside the class can neither create
 * it nor change its values.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TabelaCbenef : EntidadeSincro
    {
        [DataMember]
        public long cbf_id { get; set; }
        [DataMember]
        public string cbf_codigo { get; private set; }
        /// <summary>
        /// Fifteen flags, one per CST number from 00 to 90, each stored as its own column rather
        /// than as a list.
        /// </summary>
        [DataMember]
        public bool cbf_cst00 { get; private set; }
        [DataMember]
        public bool cbf_cst02 { get; private set; }
        [DataMember]
        public bool cbf_cst10 { get; private set; }
        [DataMember]
        public bool cbf_cst15 { get; private set; }
        [DataMember]
        public bool cbf_cst20 { get; private set; }
        [DataMember]
        public bool cbf_cst30 { get; private set; }
        [DataMember]
        public bool cbf_cst40 { get; private set; }
        [DataMember]
        public bool cbf_cst41 { get; private set; }
        [DataMember]
        public bool cbf_cst50 { get; private set; }
        [DataMember]
        public bool cbf_cst51 { get; private set; }
        [DataMember]
        public bool cbf_cst53 { get; private set; }
        [DataMember]
        public bool cbf_cst60 { get; private set; }
        [DataMember]
        public bool cbf_cst61 { get; private set; }
        [DataMember]
        public bool cbf_cst70 { get; private set; }
        [DataMember]
        public bool cbf_cst90 { get; private set; }
        [DataMember]
        public string cbf_descricao { get; private set; }
        /// <summary>
        /// A second description alongside cbf_descricao; neither string has a length or blank rule
        /// in this class.
        /// </summary>
        [DataMember]
        public string cbf_descricaonfae { get; private set; }
        [DataMember]
        public DateTime cbf_datainicial { get; private set; }
        /// <summary>
        /// The end date is nullable while the start date is required.
        /// </summary>
        [DataMember]
        public DateTime? cbf_datafinal { get; private set; }
        [DataMember]
        public string cbf_uf { get; private set; }
        public virtual ICollection<OperacaoFiscal> OperacaoesFiscais { get; set; }
        public virtual ICollection<ProdutoTabelaCbenef> ProdutoTabelaCbenef { get; set; }
        public virtual ICollection<NotaFiscalItem> NotaFiscalItem { get; set; }

        protected TabelaCbenef(){}
    }
}
