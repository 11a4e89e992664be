/*
 * Relates a product (pro_id) to a base product (pro_idbase) through a decimal conversion factor.
 * Produto and ProdutoBase are two navigations to the same Produto type.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoConversaoEstoque
    {

        #region Propriedades

        [DataMember]
        public long pce_id { get; set; }

        [DataMember]
        public long pro_id { get; set; }

        [DataMember]
        public long pro_idbase { get; set; }

        /// <summary>
        /// Nothing here checks the factor, so zero or negative values are accepted as they are.
        /// </summary>
        [DataMember]
        public decimal pce_fatorconversao { get; set; }

        #endregion Propriedades

        #region Navigations

        public virtual Produto Produto { get; set; }

        public virtual Produto ProdutoBase { get; set; }
        #endregion Navigations

        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public ProdutoConversaoEstoque()
        {
        }
        #endregion Construtor
    }
}
