/*
 * Stores the value a product has for one custom field. The constructor sets the product id, then
 * the field id, then the value. Both ids are checked by Guard.ParaIdValido, while the value may be
 * null or empty.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
	public class ProdutoCampoPersonalizado : EntidadeSincro
	{
		/// <summary>
		/// Not set by the constructor; it keeps its default until assigned.
		/// </summary>
		[DataMember]
		public long pcp_id { get; set; }

		[DataMember]
		public long pro_id { get; private set; }

		[DataMember]
		public long cap_id { get; private set; }

		[DataMember]
		public string pcp_valor { get; private set; }

		/// <summary>
		/// Navigations that match pro_id and cap_id.
		/// </summary>
		public virtual Produto Produto { get; set; }
		public virtual CamposPersonalizados CamposPersonalizados { get; set; }

		protected ProdutoCampoPersonalizado() {}

		public ProdutoCampoPersonalizado(long idProduto, long idCampoPersonalizado, string valorCampoAdicionado)
		{
			this.SetPro_id(idProduto);
			this.SetCap_id(idCampoPersonalizado);
			this.SetPcp_valor(valorCampoAdicionado);
		}

		public void SetPro_id(long idProduto)
		{
            Guard.ParaIdValido(idProduto, "O código do produto deve ser informado!");
			this.pro_id = idProduto;
		}

		public void SetCap_id(long idCampoPersonalizado)
		{
            Guard.ParaIdValido(idCampoPersonalizado, "O campo adicional deve ser informado!");
			this.cap_id = idCampoPersonalizado;
		}

		public void SetPcp_valor(string valorCampoAdicionado)
		{
			// No check runs, so a null or empty value is stored as given.
			this.pcp_valor = valorCampoAdicionado;
		}
	}
}
