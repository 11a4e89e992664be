/*
 * Adds five optional decimals to one Produto. The two pdf_peso values have public setters; the
 * other three have private ones and no method here assigns them.
 */
using MelbeTro.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoDetalheFisico
    {
        /// <summary>
        /// ForeignKey names the Produto navigation as the target of this value, and the class has
        /// no other id field.
        /// </summary>
        [DataMember]
        [ForeignKey("Produto")]
        public long pro_id { get; set; }
        [DataMember]
        public decimal? pdf_pesobruto { get; set; }
        [DataMember]
        public decimal? pdf_pesoliquido { get; set; }
        [DataMember]
        public decimal? pdf_largura { get; private set; }
        [DataMember]
        public decimal? pdf_altura { get; private set; }
        [DataMember]
        public decimal? pdf_comprimento { get; private set; }

        //Virtual
        public virtual Produto Produto { get; set; }

        //Construtores
        protected ProdutoDetalheFisico() { }
    }
}
