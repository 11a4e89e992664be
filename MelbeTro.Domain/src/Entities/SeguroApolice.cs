/*
 * Policy under a Seguradora (sgr_id), optionally tied to a Local. It holds a number, optional
 * validity dates, default and active flags and an optional int code apl_ramo. SeguroAverbacao and
 * SeguroAverbacaoSeguro reference it through apl_id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class SeguroApolice
    {

        #region Propriedades

        [DataMember]
        public long apl_id { get; set; }

        [DataMember]
        public long? loc_id { get; set; }

        [DataMember]
        public long sgr_id { get; set; }

        [DataMember]
        public string apl_numero { get; set; }

        /// <summary>
        /// Either date may be null, and no ordering between them is enforced here.
        /// </summary>
        [DataMember]
        public DateTime? apl_iniciovigencia { get; set; }

        [DataMember]
        public DateTime? apl_fimvigencia { get; set; }

        /// <summary>
        /// A plain bool. Nothing in this class keeps only one policy marked as the default.
        /// </summary>
        [DataMember]
        public bool apl_padrao { get; set; }

        [DataMember]
        public bool apl_ativo { get; set; }

        [DataMember]
        public int? apl_ramo { get; set; }

        #endregion Propriedades

        #region Navigations

        public virtual Local Local { get; set; }
        public virtual Seguradora Seguradora { get; set; }
        public virtual ICollection<SeguroAverbacao> SeguroAverbacao { get; set; }

        public virtual ICollection<SeguroAverbacaoSeguro> SeguroAverbacaoSeguro { get; set; }
        #endregion Navigations

        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public SeguroApolice()
        {
        }
        #endregion Construtor
    }
}
