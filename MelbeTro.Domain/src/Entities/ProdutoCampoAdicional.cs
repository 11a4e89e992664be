/*
 * Links a product to an additional field and stores that field's value for the product. The two
 * ids are checked with Guard.ParaIdValido, while the value is stored as given, null or empty
 * included. pca_id has a public setter and no check.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoCampoAdicional
    {
        [DataMember]
        public long pca_id { get; set; }

        [DataMember]
        public long pro_id { get; private set; }

        [DataMember]
        public long cac_id { get; private set; }

        [DataMember]
        public string pca_valor { get; private set; }

        public virtual Produto Produto { get; set; }

        public virtual CampoAdicional CampoAdicional { get; set; }

        protected ProdutoCampoAdicional()
        {
        }

        public ProdutoCampoAdicional(long idProduto, long idCampoAdicional,
            string valorCampoAdicionado)
        {
            // The product id is checked first, so if that Guard call throws, cac_id and pca_valor
            // stay unset.
            SetPro_id(idProduto);
            SetCac_id(idCampoAdicional);
            SetPca_valor(valorCampoAdicionado);
        }

        public void SetPro_id(long idProduto)
        {
            Guard.ParaIdValido(idProduto, "O código do produto deve ser informado!");
            pro_id = idProduto;
        }

        public void SetCac_id(long idCampoAdicional)
        {
            Guard.ParaIdValido(idCampoAdicional, "O campo adicional deve ser informado!");
            cac_id = idCampoAdicional;
        }

        /// <summary>
        /// The value is stored with no check, so null and empty strings are kept.
        /// </summary>
        public void SetPca_valor(string valorCampoAdicionado)
        {
            pca_valor = valorCampoAdicionado;
        }
    }
}
