/*
 * Holds a company vehicle record: plate, model and years, purchase and sale dates, type codes,
 * weights and capacities, owner and transporter data. It also links to the company, brand, city
 * and transport documents. Every scalar property except vei_id has a private setter, and the only
 * constructor is protected and empty. Code outside the class therefore cannot fill these values
 * through it. The class does not derive from EntidadeSincro.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
	public class Veiculo
	{
		#region Propriedades

		[DataMember]
		public long vei_id { get; set; }

		[DataMember]
		public int emp_id { get; private set; }

		[DataMember]
		public int cid_id { get; private set; }

		[DataMember]
		public long? mav_id { get; private set; }

		[DataMember]
		public string vei_descricao { get; private set; }

		/// <summary>
		/// vei_placa has no [DataMember], so data-contract serialization leaves the plate out while
		/// including the other scalar fields.
		/// </summary>
		public string vei_placa { get; private set; }

		[DataMember]
		public string vei_modelo { get; private set; }

		[DataMember]
		public string vei_anofabricacao { get; private set; }

		[DataMember]
		public string vei_anomodelo { get; private set; }

		[DataMember]
		public DateTime? vei_dataaquisicao { get; private set; }

		[DataMember]
		public DateTime? vei_datavenda { get; private set; }

		[DataMember]
		public bool vei_ativo { get; private set; }

		[DataMember]
		public bool vei_terceiros { get; private set; }

		[DataMember]
		public bool vei_reboque { get; private set; }

		[DataMember]
		public int vei_tiporodado { get; private set; }

		[DataMember]
		public int vei_tipocarroceria { get; private set; }

		/// <summary>
		/// Tare and capacities are nullable ints, so a missing value is null rather than 0; the
		/// type codes above are plain ints and default to 0.
		/// </summary>
		[DataMember]
		public int? vei_tara { get; private set; }

		[DataMember]
		public int? vei_capacidadekg { get; private set; }

		[DataMember]
		public int? vei_capacidadem3 { get; private set; }

		[DataMember]
		public string vei_renavan { get; private set; }

		[DataMember]
		public int vei_tipoproprietario { get; private set; }

		[DataMember]
		public int? vei_tipotransportador { get; private set; }

		[DataMember]
		public string vei_cpfcnpj { get; private set; }

		[DataMember]
		public string vei_codigoantt { get; private set; }

		[DataMember]
		public string vei_nomeproprietario { get; private set; }

		/// <summary>
		/// Typed as the InscricaoEstadual value object rather than a string.
		/// </summary>
		[DataMember]
		public InscricaoEstadual vei_inscricaoestadual { get; private set; }

		[DataMember]
		public string vei_uf { get; private set; }

		[DataMember]
		public string vei_taf { get; private set; }

		[DataMember]
		public string vei_nroregestadual { get; private set; }

		#endregion

		#region Propriedades de Navegação

		public virtual Empresa Empresa { get; set; }
		public virtual MarcaVeiculo MarcaVeiculo { get; set; }
		public virtual Cidade Cidade { get; set; }
		public virtual ICollection<ModalRodoviarioMdfe> ModalRodoviarioMdfe { get; set; }
		public virtual ICollection<ReboqueModalRodoviario> ReboqueModalRodoviario { get; set; }
		public virtual ICollection<CteContratacaoFrete> CteContratacaoFrete { get; set; }		

		#endregion

		#region Construtor


		/// <summary>
		/// Being protected, this constructor cannot be called with new from outside the class
		/// hierarchy; it sets nothing.
		/// </summary>
		protected Veiculo() 
		{
			
		}


        #endregion

    }
}
