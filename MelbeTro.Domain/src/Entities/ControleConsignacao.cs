/*
 * Header record that ties a Pessoa, a Local and a NotaFiscal together with a TipoStatusConsignacao
 * status, and owns a list of ControleConsignacaoItem rows. Every setter and the constructor are
 * public, so callers can build and edit instances with new and plain property assignment.
 */
using MelbeTro.Domain.Enuns;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class ControleConsignacao
    {
		#region Propriedades
		[DataMember]
        public long cns_id { get; set; }
    
        [DataMember]
        public long pes_id { get; set; }
    
        [DataMember]
        public long loc_id { get; set; }
    
        [DataMember]
        public long ntf_id { get; set; }
    
        [DataMember]
        public TipoStatusConsignacao cns_status { get; set; }

        #endregion Propriedades

        #region Navigations
        public virtual Local Local { get; set; }
        public virtual NotaFiscal NotaFiscal { get; set; }
        public virtual Pessoa Pessoa { get; set; }
        /// <summary>
        /// Items whose cns_id matches this record's cns_id. After the public constructor runs this
        /// property is null until something assigns it.
        /// </summary>
        public ICollection<ControleConsignacaoItem> ControleConsignacaoItem { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public ControleConsignacao() { }
        #endregion Construtor
}
}
