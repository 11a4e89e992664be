/*
 * Snapshot of a product's stock at a Local on pep_dataposicao, optionally narrowed to an
 * ArmazemEstoque, a SetorEstoque and a ProdutoGrade. It holds the quantity and five optional cost
 * figures on top of EntidadeSincro. Every member, including the constructor, is public.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoEstoquePosicao : EntidadeSincro
    {

        #region Propriedades

        [DataMember]
        public long pep_id { get; set; }

        [DataMember]
        public long loc_id { get; set; }

        /// <summary>
        /// aes_id, ses_id and prg_id are nullable and pair with ArmazemEstoque, SetorEstoque and
        /// ProdutoGrade below. pro_id and loc_id are required.
        /// </summary>
        [DataMember]
        public long? aes_id { get; set; }

        [DataMember]
        public long pro_id { get; set; }

        [DataMember]
        public long? ses_id { get; set; }

        /// <summary>
        /// A plain int whose values are not defined in this class.
        /// </summary>
        [DataMember]
        public int pep_tiporegistro { get; set; }

        [DataMember]
        public decimal pep_qtde { get; set; }

        /// <summary>
        /// Each cost is decimal?, so null is distinct from zero. A missing cost and a cost of 0.00
        /// are different states.
        /// </summary>
        [DataMember]
        public decimal? pep_valorcustomedio { get; set; }

        [DataMember]
        public decimal? pep_custoultimacompra { get; set; }

        [DataMember]
        public decimal? pep_custocomicms { get; set; }

        [DataMember]
        public decimal? pep_custosemicms { get; set; }

        [DataMember]
        public DateTime pep_dataposicao { get; set; }

        [DataMember]
        public long? prg_id { get; set; }
        /// <summary>
        /// Also optional. Nothing in this class chooses which of the five cost fields applies.
        /// </summary>
        [DataMember]
        public decimal? pep_valorcustoinformado { get; set; }
        #endregion Propriedades

        #region Navigations

        public virtual ArmazemEstoque ArmazemEstoque { get; set; }

        public virtual Local Local { get; set; }

        public virtual ProdutoGrade ProdutoGrade { get; set; }

        public virtual Produto Produto { get; set; }

        public virtual SetorEstoque SetorEstoque { get; set; }
        #endregion Navigations

        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public ProdutoEstoquePosicao()
        {
        }
        #endregion Construtor
    }
}
