/*
 * Models a product type used for SPED, keyed by a string id instead of a numeric one, and
 * referenced by Produto.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoProdutoSped : EntidadeSincro
    {
        [DataMember]
        public string tpi_id { get; set; }
        [DataMember]
        public string tpi_descricao { get; private set; }

        public virtual ICollection<Produto> Produtos { get; set; }

        protected TipoProdutoSped() { }

        /// <summary>
        /// Only the description is set here; the string id tpi_id has to be assigned through its
        /// public setter after construction.
        /// </summary>
        public TipoProdutoSped(string descricao)
        {
            SetTpi_Descricao(descricao);
        }

        public void SetTpi_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do tipo de produto para o SPED não foi informada!");
            tpi_descricao = descricao;
        }
    }
}
