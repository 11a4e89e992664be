/*
 * Holds one location's parameters: discount and stock-warning controls, document numbering
 * counters, the default fiscal operation and series, report choices, and payment-terminal login
 * values. The constructor sets only the location, operation, maximum discount, document message
 * and insufficient-stock warning; every other value stays null until assigned. No setter runs a
 * Guard.
 */
namespace MelbeTro.Domain.Entities
{
    using System.Runtime.Serialization;

    using MelbeTro.Domain.Enuns;
    using MelbeTro.Helpers;

    /// <summary>
    /// With DataContract, only the members marked DataMember are serialized by the data-contract
    /// serializer.
    /// </summary>
    [DataContract]
	public class ParametrosLocal : EntidadeSincro
	{
		[DataMember]
		public int par_id { get; set; }

		[DataMember]
		public long loc_id { get; private set; }

		[DataMember]
		public long? ope_id { get; private set; }

		/// <summary>
		/// This property and the other control values without DataMember have public setters and
		/// are left out of data-contract serialization.
		/// </summary>
		public int? par_controledesconto { get; set; }

        public int? par_controlevendaabaixocusto { get; set; }

        public int? par_avisaproduto { get; set; }

        [DataMember]
		public decimal? par_maximodesconto { get; private set; }

		[DataMember]
		public string par_mensagemdocumentos { get; private set; }

        public int? par_avisoestoqueminimo { get; set; }

		[DataMember]
		public int? par_avisoestoqueinsuficiente { get; private set; }

        public int? par_modelocarne { get; set; }

        /// <summary>
        /// Last issued number counters; nothing here assigns them, because they have private
        /// setters and no setter methods.
        /// </summary>
        [DataMember]
        public long? par_nroultimadav { get; private set; }

        [DataMember]
        public decimal? par_markupproduto { get; private set; }

        [DataMember]
        public int? par_tipotef { get; private set; }

        [DataMember]
        public long? par_nroultimorecibo { get; private set; }

        /// <summary>
        /// Login and id values for the payment terminal, stored as plain strings with private
        /// setters.
        /// </summary>
        [DataMember]
        public string par_payeruser { get; private set; }

        [DataMember]
        public string par_payersenha { get; private set; }

        [DataMember]
        public string par_payeridempresa { get; private set; }

        [DataMember]
        public string par_payeridloja { get; private set; }

        [DataMember]
        public string par_payeridterminal { get; private set; }

        [DataMember]
        public string par_numerowhatsapp { get; private set; }

        [DataMember]
        public int? par_relatoriopedido { get; private set; }

        [DataMember]
        public int? par_relatorioos { get; private set; }

        /// <summary>
        /// Series key that SerieFiscal navigates to; no setter method assigns it.
        /// </summary>
        [DataMember]
        public long? ser_id { get; private set; }

        public virtual Local Local { get; set; }

        /// <summary>
        /// Navigation for ope_id, the default fiscal operation.
        /// </summary>
        public virtual OperacaoFiscal OperacaoFiscal { get; set; }

        public virtual SerieFiscal SerieFiscal { get; set; }

        protected ParametrosLocal() { }

		/// <summary>
		/// Only these five values are set; par_id keeps its default until assigned.
		/// </summary>
		public ParametrosLocal(long codigoLocal, 
								long? operacaoId,
								decimal? percentualMaximoDesconto,
								string mensagemDocumentos,
								int? avisoSaldoEstoqueInsuficiente)
		{
			this.SetLoc_Id(codigoLocal);
			this.SetPar_OperacaoId(operacaoId);
			this.SetPar_MaximoDesconto(percentualMaximoDesconto);
			this.SetPar_MensagemDocumentos(mensagemDocumentos);
			this.SetPar_AvisoEstoqueInsuficiente(avisoSaldoEstoqueInsuficiente);

		}

		public void SetLoc_Id(long codigoLocal)
		{
			// No Guard runs here, so location id 0 is stored as given.
			this.loc_id = codigoLocal;
		}

		public void SetPar_OperacaoId(long? operacaoId)
		{
			this.ope_id = operacaoId;
		}

		public void SetPar_MaximoDesconto(decimal? percentualMaximoDesconto)
		{
			// Any decimal or null is accepted; no range check limits the percentage.
			this.par_maximodesconto = percentualMaximoDesconto;
		}

		public void SetPar_MensagemDocumentos(string mensagemDocumentos)
		{
			this.par_mensagemdocumentos = mensagemDocumentos;
		}

		public void SetPar_AvisoEstoqueInsuficiente(int? avisoSaldoEstoqueInsuficiente)
		{
			this.par_avisoestoqueinsuficiente = avisoSaldoEstoqueInsuficiente;
		}
	}
}
