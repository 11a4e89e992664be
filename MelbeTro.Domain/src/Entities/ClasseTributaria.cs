/*
 * Describes one classification row keyed by cct_id and cct_codigo, tied through cst_id to a
 * CstIbsCbs and referenced by a collection of TributacaoIbsCbs. Its reduction percentages, flags,
 * type codes and dates are nullable with private setters, so outside code can only assign cct_id,
 * cct_codigo and the two navigation properties.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class ClasseTributaria : EntidadeSincro
    {
        [System.Runtime.Serialization.DataMember]
        public long cct_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int cst_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string cct_codigo { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string cct_nome { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string cct_descricao { get; private set; }

        /// <summary>
        /// Being decimal?, an absent value stays null rather than 0, so arithmetic on these needs a
        /// null check or a default first.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal? cct_percreducaoibs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? cct_percreducaocbs { get; private set; }

        /// <summary>
        /// These bool? flags have three states; null is not false, so tests written as == true or
        /// == false each leave null rows out.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool? cct_gtribregular { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool? cct_gcredpresoper { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool? cct_gmonopadrao { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool? cct_gmonoreten { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool? cct_gmonoret { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool? cct_gbiodiferenca { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool? cct_gestornocred { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public int? cct_tprbsn { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public int? cct_tpdoacao { get; private set; }

        /// <summary>
        /// Both date bounds are nullable, so any date-range filter on them has to handle a missing
        /// start or end.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime? cct_datainicialvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? cct_datafinalvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? cct_dataatualizacao { get; private set; }


        [System.Runtime.Serialization.DataMember]
        public string cct_tiposdfe { get; private set; }

        public virtual CstIbsCbs CstIbsCbs { get; set; }

        public virtual ICollection<TributacaoIbsCbs> TributacaoIbsCbs { get; set; }

        /// <summary>
        /// Protected, so code outside the class hierarchy cannot create instances with new.
        /// </summary>
        protected ClasseTributaria()
        {
            
        }
    }
}
