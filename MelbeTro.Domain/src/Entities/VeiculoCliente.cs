/*
 * Holds a customer's vehicle for a company: plate, color, model, years, chassis, registration
 * date, starting mileage and active flag, linked to the company, brand and customer. Apart from
 * vec_id, setters are private and the only constructor is protected and empty.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
	public class VeiculoCliente 
	{
		#region Propriedades

		[DataMember]
		public long vec_id { get; set; }

		[DataMember]
		public int emp_id { get; private set; }

		[DataMember]
		public long cli_id { get; private set; }

		[DataMember]
		public long? mav_id { get; private set; }

		[DataMember]
		public string vec_descricao { get; private set; }

		[DataMember]
		public string vec_placa { get; private set; }

		[DataMember]
		public string vec_cor { get; private set; }

		[DataMember]
		public string vec_modelo { get; private set; }

		[DataMember]
		public string vec_anofabricacao { get; private set; }

		[DataMember]
		public string vec_anomodelo { get; private set; }

		[DataMember]
		public bool vec_ativo { get; private set; }

		[DataMember]
		public string vec_chassi { get; private set; }

		[DataMember]
		public string vec_renavam { get; private set; }

		[DataMember]
		public DateTime vec_datacadastro { get; private set; }
		
		/// <summary>
		/// Nullable, so an unknown starting mileage is null instead of 0, whereas vec_datacadastro
		/// is a non-nullable DateTime.
		/// </summary>
		[DataMember]
		public long? vec_kminicial { get; private set; }

		#endregion

		#region Propriedades de Navegação

		public virtual Empresa Empresa { get; set; }
		public virtual MarcaVeiculo MarcaVeiculo { get; set; }
		public virtual Cliente Cliente { get; set; }

		#endregion

		#region Construtor

		/// <summary>
		/// Sets nothing and cannot be called with new from outside the class hierarchy.
		/// </summary>
		protected VeiculoCliente() { }

		#endregion

	}
}
