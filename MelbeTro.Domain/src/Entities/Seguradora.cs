/*
 * An insurer record owned by an Empresa, holding a CNPJ, a company name and an active flag,
 * together with the SeguroApolice entries that reference it through sgr_id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Seguradora
    {
        #region Propriedades

        [DataMember]
        public long sgr_id { get; set; }

        [DataMember]
        public int emp_id { get; set; }

        [DataMember]
        public string sgr_cnpj { get; set; }

        [DataMember]
        public string sgr_razaosocial { get; set; }

        [DataMember]
        public bool sgr_ativo { get; set; }

        #endregion Propriedades

        #region Navigations

        public virtual Empresa Empresa { get; set; }

        /// <summary>
        /// The collection starts null after the public constructor runs.
        /// </summary>
        public virtual ICollection<SeguroApolice> SeguroApolice { get; set; }

        #endregion Navigations

        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public Seguradora()
        {
        }
        #endregion Construtor
    }
}
