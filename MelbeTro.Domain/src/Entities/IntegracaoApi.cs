/*
 * Settings for one external API connection within an Empresa, optionally narrowed to a Local. It
 * holds a base URL, a token, free-form JSON settings, an active flag and two integer type codes. A
 * set of optional ids pairs with navigation properties for ListaPreco, Usuario, Vendedor,
 * OperacaoFiscal and FormaPagamento. Four collections hold the related mapping, synchronization,
 * Pedido and SeguroAverbacao rows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
    public class IntegracaoApi
    {
		#region Propriedades
		[DataMember]
        public long int_id { get; set; }
    
        [DataMember]
        public int emp_id { get; set; }
    
        /// <summary>
        /// loc_id may be null, unlike emp_id, which is a required int.
        /// </summary>
        [DataMember]
        public Nullable<long> loc_id { get; set; }
    
        [DataMember]
        public int int_tipointegracao { get; set; }
    
        [DataMember]
        public string int_urlbase { get; set; }
    
        /// <summary>
        /// The token is a plain string marked DataMember, so it is included whenever this object is
        /// serialized through its data contract.
        /// </summary>
        [DataMember]
        public string int_token { get; set; }
    
        /// <summary>
        /// Kept as raw JSON text. Nothing in this class parses or validates it.
        /// </summary>
        [DataMember]
        public string int_configjson { get; set; }
    
        [DataMember]
        public bool int_ativo { get; set; }
    
        [DataMember]
        public int int_integracao { get; set; }
    
        /// <summary>
        /// ltp_id, usu_id, ven_id, ope_id and fpg_id are all nullable. Each one matches the
        /// navigation property of the same target type below.
        /// </summary>
        [DataMember]
        public Nullable<long> ltp_id { get; set; }
    
        [DataMember]
        public Nullable<long> usu_id { get; set; }
    
        [DataMember]
        public Nullable<long> ven_id { get; set; }
    
		[DataMember]
		public Nullable<long> ope_id { get; set; }
    
        [DataMember]
        public Nullable<long> fpg_id { get; set; }
    
        /// <summary>
        /// Both import options are Nullable&lt;bool&gt;, so null is a third state beside true and
        /// false.
        /// </summary>
        [DataMember]
        public Nullable<bool> int_importarpedidoautomatico { get; set; }
    
        [DataMember]
        public Nullable<bool> int_importarsomentepagos { get; set; }

		#endregion Propriedades

		#region Navigations

		/// <summary>
		/// Empresa is the only navigation marked DataMember, so it alone travels with the
		/// serialized contract. The other references and the collections do not.
		/// </summary>
		[DataMember]
		public virtual Empresa Empresa { get; set; }
        public virtual Local Local { get; set; }
        public virtual ListaPreco ListaPreco { get; set; }
        public virtual Usuario Usuario { get; set; }
		public virtual OperacaoFiscal OperacaoFiscal { get; set; }
        public virtual Vendedor Vendedor { get; set; }
        public virtual FormaPagamento FormaPagamento { get; set; }
    
        /// <summary>
        /// SeguroAverbacao.integracaoapi with int_id is the other side of the SeguroAverbacao
        /// collection below.
        /// </summary>
        public virtual ICollection<IntegracaoApiMapeamento> IntegracaoApiMapeamento { get; set; }
        public virtual ICollection<IntegracaoApiSincronizacao> IntegracaoApiSincronizacao { get; set; }
        public virtual ICollection<Pedido> Pedido { get; set; }
		public virtual ICollection<SeguroAverbacao> SeguroAverbacao { get; set; }

        #endregion Navigations
    
        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        protected IntegracaoApi() { }
        #endregion Construtor
}
}
