/*
 * Models one document header with numeric type codes, three int city ids and child collections.
 * When it is serialized, most children are included, while each child's back-reference to Cte
 * carries IgnoreDataMember; this keeps the Cte-to-child-to-Cte cycle out of the serialized graph.
 * cte_tipofretamento, cte_datahoraviagem, eventoscte, ctepercurso and cteseguro lack DataMember
 * and are left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Cte
    {
        [DataMember]
        public long cte_id { get; set; }
        [DataMember]
        public long ntf_id { get; set; }
        [DataMember]
        public int cte_tipocte { get; set; }
        [DataMember]
        public int cte_modal { get; set; }
        [DataMember]
        public int cte_tiposervico { get; set; }
        [DataMember]
        public int cte_indglobalizado { get; set; }
        [DataMember]
        public int cid_id_munenvio { get; set; }
        [DataMember]
        public int cid_id_muninicial { get; set; }
        [DataMember]
        public int cid_id_munfinal { get; set; }
        [DataMember]
        public int cte_tomador { get; set; }
        [DataMember]
        public string cte_prodpredominante { get; set; }
        /// <summary>
        /// The only serialized scalar with a private setter; no method here assigns it.
        /// </summary>
        [DataMember]
        public string cte_ciot { get; private set; }
        /// <summary>
        /// No DataMember, so this and the next property are dropped when serialized; both are
        /// nullable, so null means unset.
        /// </summary>
        public int? cte_tipofretamento { get; private set; }
        public DateTime? cte_datahoraviagem { get; private set; }

        //Virtual
        [DataMember]
        public virtual NotaFiscal notafiscal { get; set; }
        [DataMember]
        public virtual ICollection<CteAutores> cteautores { get; set; }
        [DataMember]
        public virtual ICollection<CteComponentesFrete> ctecomponentesfrete { get; set; }
        [DataMember]
        public virtual ICollection<CteInfoCarga> cteinfocarga { get; set; }
        [DataMember]
        public virtual ICollection<CteInfoDocumentos> cteinfodocumentos { get; set; }
        [DataMember]
        public virtual ICollection<CteInfoSubcontratacao> cteinfosubcontratacao { get; set; }
        /// <summary>
        /// Without DataMember, events are not included when a Cte is serialized.
        /// </summary>
        public virtual ICollection<EventosCte> eventoscte { get; set; }
        [DataMember]
        public virtual Cidade cidadeEnvio { get; set; }
        [DataMember]
        public virtual Cidade cidadeInicial { get; set; }
        [DataMember]
        public virtual Cidade cidadeFinal { get; set; }
        /// <summary>
        /// Like eventoscte, these two collections have no DataMember and are skipped by the
        /// serializer.
        /// </summary>
        public virtual  ICollection<CtePercurso> ctepercurso { get; set; }
        public virtual  ICollection<CteSeguro> cteseguro { get; set; }

        /// <summary>
        /// Public and empty, so every collection and navigation starts null; code adding children
        /// must assign the collection first.
        /// </summary>
        public Cte()
        {
        }
    }
}
