using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	/// <summary>
	/// Batch that groups the payable or receivable entries made from one document.
	/// </summary>
	[DataContract]
    public class ContaPagarReceberLote
    {
		#region Propriedades
		[DataMember]
        public long lpr_id { get; set; }
    
        /// <summary>
        /// Setters are private, so the batch values are only filled by the mapper; lpr_estornado
        /// and lpr_valordocumento stay publicly settable.
        /// </summary>
        [DataMember]
        public long loc_id { get; private set; }

		/// <summary>
		/// Usuário que criou a conta e efetuou o pagamento.
		/// </summary>
		[DataMember]
        public long usu_id { get; private set; }

		/// <summary>
		/// Data da inclusão do lote de conta pagar ou receber.
		/// </summary>
		[DataMember]
        public DateTime lpr_datainclusao { get; private set; }
    
        [DataMember]
        public string lpr_numerodocumento { get; private set; }
    
        /// <summary>
        /// Whether the batch is payable or receivable, kept as a raw int.
        /// </summary>
        [DataMember]
        public int lpr_pagarreceber { get; private set; }
    
        /// <summary>
        /// Descrição da conta.
        /// </summary>
        [DataMember]
        public string lpr_descricao { get; private set; }
    
        /// <summary>
        /// Observações do lote de contas.
        /// </summary>
        [DataMember]
        public string lpr_observacao { get; private set; }
    
        /// <summary>
        /// Publicly settable so a batch can be marked reversed after it was created.
        /// </summary>
        [DataMember]
        public bool lpr_estornado { get; set; }
    
        /// <summary>
        /// Number of installments generated; ContaPagarReceber holds the entries themselves.
        /// </summary>
        [DataMember]
        public int lpr_numeroparcelas { get; private set; }
    
        /// <summary>
        /// Total of the document; a 300.00 batch in 3 installments gives entries that add up to
        /// 300.00 if they are split evenly.
        /// </summary>
        [DataMember]
        public decimal lpr_valordocumento { get; set; }

		/// <summary>
		/// Data da primeira parcela
		/// </summary>
		[DataMember]
        public DateTime lpr_dataprimeiropagamento { get; private set; }

		#endregion Propriedades

		#region Navigations

		public virtual Local Local { get; set; }
        public virtual Usuario Usuario { get; set; }

		/// <summary>
		/// Entries created from this batch; virtual so NHibernate can lazy-load them.
		/// </summary>
		public virtual ICollection<ContaPagarReceber> ContaPagarReceber { get; set; }

		#endregion Navigations

		#region Construtor
		/// <summary>
		/// Construtor para uso do NHibernate.
		/// </summary>
		protected ContaPagarReceberLote() { }
        #endregion Construtor
}
}
