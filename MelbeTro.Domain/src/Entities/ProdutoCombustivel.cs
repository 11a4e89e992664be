/*
 * Holds fuel data for a product: gas and LPG percentages, a starting value and a temperature
 * quantity. It has only a protected parameterless constructor and private setters, so the class
 * itself never assigns these values.
 */
namespace MelbeTro.Domain.Entities
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    using MelbeTro.Helpers;

    [DataContract]
    public class ProdutoCombustivel
    {
        /// <summary>
        /// ForeignKey("Produto") names the Produto navigation as the relationship that pro_id holds
        /// the key of.
        /// </summary>
        [DataMember]
        [ForeignKey("Produto")]
        public long pro_id { get; set; }

        /// <summary>
        /// Nullable percentages; nothing in this class checks their ranges.
        /// </summary>
        [DataMember]
        public decimal? prc_percgasnatural { get; private set; }

        [DataMember]
        public decimal? prc_percglp { get; private set; }

        [DataMember]
        public decimal? prc_percglpnacional { get; private set; }

        [DataMember]
        public decimal? prc_percglpimportado { get; private set; }

        [DataMember]
        public decimal? prc_valorpartida { get; private set; }

        [DataMember]
        public decimal? prc_qtdetemperatura { get; private set; }

        public virtual Produto Produto { get; set; }

        protected ProdutoCombustivel() { }
    }
}
