/*
 * Links the entry with key mtx_id to a ControleCaixa through ctx_id, with two optional references,
 * ntf_id and mcc_id. It has no DataContract attribute, and every field except the key has a
 * private setter.
 */
using System;

namespace MelbeTro.Domain.Entities
{
    public class MovimentoControleCaixa
    {
		#region Propriedades
		public long mtx_id { get; set; }
    
        public long ctx_id { get; private set; }
    
        public Nullable<long> ntf_id { get; private set; }
    
        public Nullable<long> mcc_id { get; private set; }

		#endregion Propriedades

		#region Navigations

		public virtual ControleCaixa ControleCaixa { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected MovimentoControleCaixa() { }
        #endregion Construtor
}
}
