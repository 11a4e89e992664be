/*
 * Attaches a Produto, by pro_id, to a ClasseItemCom, and optionally to a TributacaoFust through
 * trf_id and a TributacaoFunttel through trt_id.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoComunicacao
    {
        [DataMember]
        public long pro_id { set; get; }
        [DataMember]
        public long cic_id { set; get; }
        /// <summary>
        /// Nullable, so a product may have neither tax link; the matching navigation properties are
        /// nullable too.
        /// </summary>
        [DataMember]
        public long? trf_id { set; get; }
        [DataMember]
        public long? trt_id { set; get; }
        public virtual Produto Produto { get; set; } = null!;
        public virtual ClasseItemCom ClasseItemCom { get; set; } = null!;
        public virtual TributacaoFust? TributacaoFust { get; set; }
        public virtual TributacaoFunttel? TributacaoFunttel { get; set; }

        protected ProdutoComunicacao() { }
    }
}
