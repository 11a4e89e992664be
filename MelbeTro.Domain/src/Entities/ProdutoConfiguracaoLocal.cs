/*
 * Stores per-Local settings for one Produto: a pcl_localizacao string and optional
 * pcl_estoqueminimo and pcl_estoquemaximo decimals. Produto is serialized with it; Local is not.
 */
using MelbeTro.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoConfiguracaoLocal
    {
        [DataMember]
        public long pcl_id { get; set; }
        [DataMember]
        public long pro_id { get; private set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public string pcl_localizacao { get; private set; }
        /// <summary>
        /// Nullable, so null (nothing set) stays distinct from 0; the same holds for the maximum
        /// below.
        /// </summary>
        [DataMember]
        public decimal? pcl_estoqueminimo { get; private set; }
        [DataMember]
        public decimal? pcl_estoquemaximo { get; private set; }

        //Virtual
        [DataMember]
        public virtual Produto Produto { get; set; }
        public virtual Local Local { get; set; }
        protected ProdutoConfiguracaoLocal() { }
    }
}
